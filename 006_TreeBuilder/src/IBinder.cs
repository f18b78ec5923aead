using System;

namespace TreeBuilder
{
    /// <summary>
    /// A link drawn from one box to another: a line, an arrow or a triangle.
    /// </summary>
    public interface IBinder
    {
        INode From { get; set; }
        INode To { get; set; }

        /// <summary>
        /// Redraws the link between the current positions of its ends.
        /// </summary>
        void RefreshPoints();

        event Action<object, DeleteBinderEventArgs> Delete;
    }
}
