/*
 * Undoable move of a node by setting its TopCenter to a destination, and back to an earlier
 * position on Undo.
 */
using System;
using System.Windows;

namespace TreeBuilder
{
    public class MoveNodeAction : UndoableAction
    {
        private readonly INode _node;
        private readonly Point _destination;
        private Point? _oldPosition;

        public MoveNodeAction(INode node, Point destination, Point? oldPosition = null)
        {
            _node = node;
            _destination = destination;
            _oldPosition = oldPosition;
        }

        public override void Execute()
        {
            MoveNode(_destination);
        }

        public override void Undo()
        {
            // The old position is optional in the constructor; an action built without one can be
            // executed, but Undo throws InvalidOperationException.
            if (_oldPosition == null)
            {
                throw new InvalidOperationException("No point to move the node");
            }
            MoveNode(_oldPosition.Value);
        }

        private void MoveNode(Point pos)
        {
            _node.TopCenter = pos;
        }
    }
}
