// Stand-in for the Unity engine: small enums.
namespace UnityEngine
{
	public enum TextAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2
	}

	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0
	}
}
