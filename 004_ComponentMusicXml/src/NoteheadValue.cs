/*
 * Lists notehead shapes, matched to their XML words by Text attributes; lowercase x is given the
 * value of X, so both hold the number 2.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum NoteheadValue
    {
        [Text("normal")] Normal,
        [Text("none")] None,
        [Text("x")] X,
        [Text("circle-x")] XCircle,
        [Text("circled")] CircleX,
        [Text("circle dot")] CircleDot,
        [Text("diamond")] Diamond,
        [Text("square")] Square,
        [Text("triangle")] TriangleInverted,
        [Text("inverted triangle")] Inverted_Triangle,
        [Text("arrow down")] Arrow_Down,
        /// <summary>
        /// Down_Arrow and Up_Arrow carry no Text attribute, unlike their neighbours.
        /// </summary>
        Down_Arrow,
        [Text("arrow up")] Arrow_Up,
        Up_Arrow,
        [Text("slashed")] Slashed1,
        [Text("back slashed")] Slashed2,
        [Text("slash")] Slash,
        [Text("x")] x = X,
    }
}
