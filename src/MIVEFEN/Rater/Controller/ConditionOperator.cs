namespace MIVEFEN.Rater.Controller
{
    /// <summary>
    /// Defines an operator for a <see cref="ICondition"/>.
    /// </summary>
    public enum ConditionOperator
    {
        /// <summary>
        /// Equals to ==
        /// </summary>
        Equal,
        /// <summary>
        /// Not equals to !=
        /// </summary>
        NotEqual,
        /// <summary>
        /// Less than &lt;
        /// </summary>
        LessThan,
        /// <summary>
        /// Less or equal than &lt;=
        /// </summary>
        LEqualThan,
        /// <summary>
        /// Greater than &gt;
        /// </summary>
        GreaterThan,
        /// <summary>
        /// Greater or equal than &gt;=
        /// </summary>
        GEqualThan
    }
}
