/*
 * Lists the three display modes of a score view.
 */
namespace Component_Gakufu
{
	public enum ScoreViewMode
	{
		Normal,
		Western,
		Indian
	}
}
