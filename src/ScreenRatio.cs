/// <summary>
/// Screen aspect bucket that Device.RefreshAspectRatio picks; RatioUnset until it has run.
/// </summary>
public enum ScreenRatio
{
	RatioUnset,
	Ratio43,
	Ratio32,
	Ratio1610,
	Ratio169
}
