using System;

namespace MIVEFEN.Rater.Controller
{
	/// <summary>
	/// A condition on a current value against a target, both read through getters each time the
	/// condition is checked: value op target, e.g. sessions GEqualThan 3 holds from the third
	/// session on.
	/// </summary>
	public class Condition<T> : ICondition where T : IComparable<T>
	{
		Func<T> targetValueGetter;
		Func<T> valueGetter;
		ConditionOperator comparisonOperator;

		public Condition( Func<T> targetValueGetter, Func<T> valueGetter, ConditionOperator comparisonOperator )
		{
			this.targetValueGetter = targetValueGetter;
			this.valueGetter = valueGetter;
			this.comparisonOperator = comparisonOperator;
		}

		public bool IsSatisfied()
		{
			int comparison = valueGetter().CompareTo( targetValueGetter() );

			switch( comparisonOperator )
			{
				case ConditionOperator.Equal:
					return comparison == 0;
				case ConditionOperator.NotEqual:
					return comparison != 0;
				case ConditionOperator.LessThan:
					return comparison < 0;
				case ConditionOperator.LEqualThan:
					return comparison <= 0;
				case ConditionOperator.GreaterThan:
					return comparison > 0;
				default:
					return comparison >= 0;
			}
		}

		public string GetDebugString()
		{
			return valueGetter() + " " + comparisonOperator + " " + targetValueGetter() + " : " + IsSatisfied();
		}
	}
}
