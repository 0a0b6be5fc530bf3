/*
 * Splits a bar style into left and right weights of 0, 1 or 2: LightHeavy gives 1 and 2,
 * HeavyLight gives 2 and 1, Regular gives 1 and 0, and None gives 0 and 0.
 */
namespace Component_MusicXml
{
    public static class BarStyleExtensions
    {
        public static void GetLeftRight(this BarStyle barStyle, out int left, out int right)
        {
            left = barStyle == BarStyle.None ? 0 : barStyle == BarStyle.Heavy || barStyle == BarStyle.HeavyLight || barStyle == BarStyle.HeavyHeavy ? 2 : 1;
            right = barStyle == BarStyle.LightLight || barStyle == BarStyle.HeavyLight ? 1 : barStyle == BarStyle.LightHeavy || barStyle == BarStyle.HeavyHeavy ? 2 : 0;
        }
    }
}
