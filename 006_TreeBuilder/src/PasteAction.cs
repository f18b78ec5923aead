/*
 * Undoable paste of a copied set of nodes, frames and binders. Execute puts every element on the
 * canvas, gives nodes and frames new Guids, selects them, focuses the top-left one and refreshes
 * the binders' points. Undo deselects and removes them all, then returns focus to the canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TreeBuilder
{
    internal class PasteAction : TreeOperationAction
    {
        private readonly CopyObjectDTO _copy;

        public PasteAction(DottedCanvas canvas, CopyObjectDTO copy) : base(canvas)
        {
            _copy = copy;
        }

        public override void Execute()
        {
            var copy = _copy;

            // Union also drops duplicates, so an element listed twice is added only once.
            var children = copy.Nodes.Cast<object>()
                .Union(copy.Frames)
                .Union(copy.Lines)
                .Union(copy.Arrows)
                .Union(copy.Triangles);

            foreach (var child in children)
            {
                AddToTree((System.Windows.UIElement)child);
            }

            var nodes = copy.Nodes.Cast<TreeBuilder.INode>().Union(copy.Frames).ToList();
            foreach (var node in nodes)
            {
                // A new Guid is made on every Execute, so a redo gives the pasted nodes Guids
                // different from the first paste.
                node.Guid = Guid.NewGuid();
                node.TopCenter = node.TopCenter;
                node.IsSelected = true;
            }
            ((System.Windows.UIElement)nodes.OrderBy(x => x.TopCenter.Y).ThenBy(x => x.LeftCenter.X).First()).Focus();

            IEnumerable<IBinder> binders = copy.Lines.Cast<IBinder>().Union(copy.Arrows).Union(copy.Triangles);

            // Refreshing runs after the nodes above are placed on the canvas.
            foreach (var obj in binders)
            {
                obj.RefreshPoints();
            }
        }

        public override void Undo()
        {
            var copy = _copy;

            foreach (var item in copy.Nodes.Cast<INode>().Union(copy.Frames))
            {
                item.IsSelected = false;
            }

            var children = copy.Nodes.Cast<object>()
                .Union(copy.Frames)
                .Union(copy.Lines)
                .Union(copy.Arrows)
                .Union(copy.Triangles);

            foreach (var child in children)
            {
                RemoveFromTree((System.Windows.UIElement)child);
            }
            Canvas.Focus();
        }
    }
}
