// Stand-in for the Unity engine: TouchScreenKeyboard (no on-screen keyboard; the host types into the last one opened).
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		// The keyboard opened last; the host sets its text and done/wasCanceled.
		public static TouchScreenKeyboard last;

		public string text { get; set; }
		public bool done { get; set; }
		public bool wasCanceled { get; set; }
		public bool active { get; set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
		{
			TouchScreenKeyboard k = new TouchScreenKeyboard();
			k.text = text;
			last = k;
			return k;
		}
	}
}
