/// <summary>
/// Mutable width and height pair. The constructor takes width first and height second, and both
/// properties only read and write their backing fields.
/// </summary>
public class ItemInfo
{
    private int height;
    private int width;

    public ItemInfo(int width, int height)
    {
        this.width = width;
        this.height = height;
    }

    public int Height
    {
        get
        {
            return height;
        }

        set
        {
            height = value;
        }
    }

    public int Width
    {
        get
        {
            return width;
        }

        set
        {
            width = value;
        }
    }
}
