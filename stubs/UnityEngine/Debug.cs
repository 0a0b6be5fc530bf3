// Stand-in for Unity's UnityEngine.Debug: messages to standard output, warnings and errors to standard error.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(string kind, object message)
		{
			var text = message == null ? "Null" : message.ToString();
			if (kind == null) Console.Out.WriteLine(text);
			else Console.Error.WriteLine(kind + ": " + text);
		}
		public static void Log(object message) { Write(null, message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogException(Exception exception) { Write("Exception", exception); }
	}
}
