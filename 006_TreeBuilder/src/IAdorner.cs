namespace TreeBuilder
{
    /// <summary>
    /// An element placed beside a node that follows it when it moves.
    /// </summary>
    public interface IAdorner
    {
        void RefreshPoints();
    }
}
