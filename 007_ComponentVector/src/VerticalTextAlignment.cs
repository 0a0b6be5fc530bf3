/*
 * Vertical placement choices for VectorText, where Center is an alias that shares Middle's value.
 */
namespace Component_Vector
{
    public enum VerticalTextAlignment
    {
        Top = 0,
        Middle = 1,
        Bottom = 2,
        /// <summary>
        /// This is the same value as Middle, so comparisons cannot tell the two apart.
        /// </summary>
        Center = Middle,
        /// <summary>
        /// VectorText has no branch for this value, so it places text like Top.
        /// </summary>
        Auto = 3,
    }
}
