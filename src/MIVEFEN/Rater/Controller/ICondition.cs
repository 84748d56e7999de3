namespace MIVEFEN.Rater.Controller
{
    /// <summary>
    /// Defines a condition that must be satisfied.
    /// </summary>
    public interface ICondition
    {
        /// <summary>
        /// Returns <c>true</c> if the condition is satisfied, <c>false</c> otherwise.
        /// </summary>
        /// <returns><c>true</c> if the condition is satisfied, <c>false</c> otherwise</returns>
        bool IsSatisfied();

        /// <summary>
        /// Gets a <see cref="string"/> representation of the instance with debugging purposes.
        /// </summary>
        /// <returns>A string representation of the instance for debugging purposes</returns>
        string GetDebugString();
    }
}
