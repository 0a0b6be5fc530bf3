/// <summary>
/// Genre header that clears its data, then returns to its own pool.
/// </summary>
public class HorizontalGenreDisplayHeader : HorizontalDisplayHeader
{
    public override void Recycle()
    {
        ClearData();

        PoolManager.instance.Recycle(PoolManager.PoolType.GENRE_HORIZONTAL_HEADER_DISPLAY, gameObject);
    }
}
