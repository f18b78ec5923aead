using System;
using System.Collections.Generic;
using System.Windows;

namespace TreeBuilder
{
    /// <summary>
    /// A box on the tree canvas that links join: a node or a frame.
    /// </summary>
    public interface INode
    {
        DependencyObject Parent { get; }
        event DragEventHandler DragOver;

        /// <summary>
        /// The middle of the box's top edge; setting it moves the box.
        /// </summary>
        Point TopCenter { get; set; }
        Point Center { get; }
        Point BottomCenter { get; }
        Point LeftCenter { get; }
        Point RightCenter { get; }

        List<IBinder> Links { get; }
        Guid Guid { get; set; }
        bool IsSelected { get; set; }
        bool IsBeingDragged { get; set; }
        /// <summary>
        /// TopCenter less the mouse point while the box is dragged.
        /// </summary>
        Point? Offset { get; set; }

        event Action<object, EventArgs> Delete;
        event Action<object, SelectionEventArgs> Selected;
        event Action<object, DragInitEventArgs> DragInit;
    }
}
