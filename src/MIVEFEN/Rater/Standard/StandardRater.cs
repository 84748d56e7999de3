namespace MIVEFEN.Rater.Standard
{
	/// <summary>
	/// The rater with no game-specific counters or window.
	/// </summary>
	public class StandardRater : StandardRaterBase<StandardRater>
	{
	}
}
