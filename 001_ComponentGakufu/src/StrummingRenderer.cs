/*
 * Offers Add, Clear and Render entry points for strumming marks; only Clear has an effect,
 * emptying the strumming list, while Add and Render do nothing.
 */
using System.Collections.Generic;
using Component_MusicXml;

namespace Component_Gakufu
{
    public class StrummingRenderer
    {
        private List<StrummingData> strummingList = new List<StrummingData>();

        public void Add(NoteheadView noteheadView, EmptyPlacement strummingBow)
        {
        }

        public void Clear()
        {
            this.strummingList.Clear();
        }

        public void Render(MusicFont musicFont)
        {
        }
    }

    internal class StrummingData
    {
    }
}
