/*
 * Event data for the start of a drag: the node where it begins and the mouse position.
 */
using System.Windows;

namespace TreeBuilder
{
    public class DragInitEventArgs
    {
        public INode InitNode { get; private set; }
        public Point MousePosition { get; private set; }

        public DragInitEventArgs(INode initNode, Point mousePosition)
        {
            InitNode = initNode;
            MousePosition = mousePosition;
        }
    }
}
