// Stand-in for Unity's UnityEngine.Assertions.Assert (the app only aliases it).
using System;

namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition) { IsTrue(condition, null); }
		public static void IsTrue(bool condition, string message) { if (!condition) throw new AssertionException("Assertion failed. Value was False", message); }
		public static void IsFalse(bool condition) { IsTrue(!condition, null); }
		public static void IsNotNull(object value) { IsTrue(value != null, null); }
		public static void IsNull(object value) { IsTrue(value == null, null); }
	}

	public class AssertionException : Exception
	{
		public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
	}
}
