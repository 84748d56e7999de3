using MIVEFEN.Rater.Controller;
using UnityEngine;

namespace MIVEFEN.Rater
{
    /// <summary>
    /// Result of a Rater it has been shown.
    /// </summary>
    public enum RaterResult
    {
        /// <summary>
        /// The Rater has not shown or Rater is not initialised yet.
        /// </summary>
        NotShown,
        /// <summary>
        /// The user press the Remind later button.
        /// </summary>
        Later,
        /// <summary>
        /// Score 1 or 2.
        /// </summary>
        Low,
        /// <summary>
        /// Score 3, 4 or 5.
        /// </summary>
        High,

        /// <summary>
        /// The user score with high score and score again with a low one.
        /// </summary>
        CameBackAfterHigh
    }

    /// <summary>
    /// Outcome of a show request. Members are numbered by position, so adding one anywhere but the
    /// end renumbers the rest.
    /// </summary>
    public enum RaterShowResult
    {
        /// <summary>
        /// Ok is zero, so an unset result reads as Ok.
        /// </summary>
        Ok,
        AlreadyShown,
        InactiveTrigger,
        AlreadyRated,
        IsNotEnabled,
        ConditionsNotSatisfied,
        ConfigBeingDownloaded,
        WindowNotReady
    }
}
