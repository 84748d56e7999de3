// Stand-in for the Prime31 Facebook Android plugin: there is no Facebook here, so init does nothing.
namespace Prime31
{
	public static class FacebookAndroid
	{
		public static void init(bool printKeyHash)
		{
		}
	}
}
