/*
 * Turns the tap and window sounds into AudioManager effect calls. IsEnabled writes its opposite
 * into AudioManager.Ignore.
 */
namespace Component_DorderiaPlayer
{
	public static class Sounds
	{
		public static bool IsEnabled
		{
			set => AudioManager.Ignore = !value;
		}

		public static void Tap() => AudioManager.PlaySFX(global::Sounds.GenericTap);

		public static void WindowClose() => AudioManager.PlaySFX(global::Sounds.WindowClose);

		public static void WindowOpen() => AudioManager.PlaySFX(global::Sounds.WindowOpen);
	}
}
