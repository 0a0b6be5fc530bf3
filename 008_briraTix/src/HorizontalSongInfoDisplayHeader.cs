/*
 * Song header that returns itself to the large or the small horizontal header pool, depending on
 * its group's size, and then clears its data.
 */
using briraTix.Dalnodex.Models;

public class HorizontalSongInfoDisplayHeader : HorizontalDisplayHeader
{
    public override void Recycle()
    {
        // The group is read before ClearData runs, while Data still refers to it.
        HeaderDisplayGroup headerGroup = (HeaderDisplayGroup)Data.ObjectData;
        // Only LARGE goes to the large pool; any other size goes to the small one.
        PoolManager.PoolType poolType = headerGroup.DisplaySizeType == HeaderDisplayGroup.SizeType.LARGE ? PoolManager.PoolType.HORIZONTAL_HEADER_DISPLAY_LARGE : PoolManager.PoolType.HORIZONTAL_HEADER_DISPLAY;
        PoolManager.instance.Recycle(poolType, gameObject);
        ClearData();
    }
}
