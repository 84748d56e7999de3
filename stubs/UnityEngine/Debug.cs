// Stand-in for the Unity engine: UnityEngine.Debug (the log goes to standard output).
using System;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(Text(message));
		}

		public static void LogError(object message)
		{
			string s = Text(message);
			Engine.Errors.Add(s);
			Console.Out.WriteLine("ERROR: " + s);
		}

		public static void LogException(Exception exception)
		{
			LogError(exception.GetType().FullName + ": " + exception.Message + "\n" + exception.StackTrace);
		}

		static string Text(object message)
		{
			if (message == null) return "Null";
			return message.ToString();
		}
	}
}
