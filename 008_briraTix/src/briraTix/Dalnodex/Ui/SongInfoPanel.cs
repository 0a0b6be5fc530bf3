/*
 * A BasePanel with no members beyond a constructor that calls base.
 */
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Provision;

namespace briraTix.Dalnodex.Ui
{
    public class SongInfoPanel : BasePanel
    {
        public SongInfoPanel() : base()
        {
        }
    }
}
