/*
 * Undoable resize of a NodeFrame: Execute sets its Size to the new value and Undo to the old one,
 * both given by the caller rather than read from the frame.
 */
using System.Windows;

namespace TreeBuilder
{
    public class SizeChangedAction : UndoableAction
    {
        public Size OldSize { get; private set; }
        public Size NewSize { get; private set; }
        public NodeFrame Frame { get; private set; }

        public SizeChangedAction(NodeFrame frame, Size oldSize, Size newSize)
        {
            OldSize = oldSize;
            NewSize = newSize;
            Frame = frame;
        }

        public override void Execute()
        {
            Frame.Size = NewSize;
        }

        public override void Undo()
        {
            Frame.Size = OldSize;
        }
    }
}
