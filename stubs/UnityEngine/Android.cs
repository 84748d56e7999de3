// Stand-in for the Unity engine: AndroidJavaObject / AndroidJavaClass. There is no Android here: each call is logged
// as one line and answers what a device without that Java class gives; only the platform's own java.util.Locale is there.
using System;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		public T Call<T>(string methodName, params object[] args)
		{
			Log(methodName, args);
			// a Locale object's language is the machine culture's two-letter code
			if (className == "java.util.Locale" && methodName == "getLanguage" && typeof(T) == typeof(string))
				return (T)(object)CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
			return default(T);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Log(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			Log(methodName, args);
			// the platform's own Locale class: getDefault gives the current locale object
			if (className == "java.util.Locale" && methodName == "getDefault" && typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject("java.util.Locale");
			return default(T);
		}

		void Log(string methodName, object[] args)
		{
			string list = "";
			for (int i = 0; i < args.Length; i++)
				list += (i > 0 ? ", " : "") + Convert.ToString(args[i], CultureInfo.InvariantCulture);
			Console.WriteLine("[android] " + className + "." + methodName + "(" + list + ")");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
