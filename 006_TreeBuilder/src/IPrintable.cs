namespace TreeBuilder
{
    /// <summary>
    /// An element that draws itself without its editing marks while the tree becomes an image.
    /// </summary>
    public interface IPrintable
    {
        bool IsBeingPrinted { get; set; }
    }
}
