/*
 * Canvas-based undoable actions: TreeOperationAction gives subclasses guarded adding and removing
 * of elements on a DottedCanvas. CreateNodeAction uses it to put a node on the canvas at a
 * destination and make it visible, and to take it off again on Undo.
 */
using System.Windows;

namespace TreeBuilder
{
    public abstract class TreeOperationAction : UndoableAction
    {
        protected DottedCanvas Canvas { get; private set; }

        protected TreeOperationAction(DottedCanvas canvas)
        {
            Canvas = canvas;
        }

        protected void AddToTree(UIElement element)
        {
            // The check means repeated Execute or Undo calls never put an element into Children
            // twice.
            if (!Canvas.Children.Contains(element))
            {
                Canvas.Children.Add(element);
            }
        }

        protected void RemoveFromTree(UIElement element)
        {
            if (Canvas.Children.Contains(element))
            {
                Canvas.Children.Remove(element);
            }
        }
    }

    public class CreateNodeAction : TreeOperationAction
    {
        private readonly INode _node;
        private Point _destination;

        public CreateNodeAction(DottedCanvas canvas, INode node, Point destination) : base(canvas)
        {
            _node = node;
            _destination = destination;
        }

        public override void Execute()
        {
            AddToTree((UIElement)_node);

            // Placement goes through a MoveNodeAction that is never undone itself; Undo below only
            // removes the node and keeps its position and visibility.
            var moveAction = new MoveNodeAction(_node, _destination);
            moveAction.Execute();
            ((UIElement)_node).Visibility = Visibility.Visible;
        }

        public override void Undo()
        {
            RemoveFromTree((UIElement)_node);
        }
    }
}
