namespace TreeBuilder
{
    /// <summary>
    /// Saved to files as its integer, so the order stays.
    /// </summary>
    public enum IndexTypes
    {
        Upper,
        Lower
    }
}
