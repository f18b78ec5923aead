/*
 * Carries the clicked node to selection handlers, set once in the constructor.
 */
namespace TreeBuilder
{
    using System;

    public class SelectionEventArgs : EventArgs
    {
        public INode ClickedNode { get; private set; }

        public SelectionEventArgs(INode clickedNode)
        {
            this.ClickedNode = clickedNode;
        }
    }
}
