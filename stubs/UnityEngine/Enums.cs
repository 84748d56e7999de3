// Stand-in for the Unity engine: small enums.
namespace UnityEngine
{
	public enum TextAlignment
	{
		Left = 0,
		Center = 1
	}

	public enum WrapMode
	{
		Once = 1
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0
	}
}
