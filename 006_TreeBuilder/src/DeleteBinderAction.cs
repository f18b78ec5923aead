/*
 * Undoable removal of a binder: it is detached from the Links of both end nodes and taken off the
 * canvas, with an optional callback run on the canvas in between. Undo reattaches it to both ends
 * and adds it back.
 */
using System;
using System.Windows;

namespace TreeBuilder
{
    public class DeleteBinderAction : TreeOperationAction
    {
        private readonly IBinder _binder;
        private readonly Action<DottedCanvas> _removeAction;
        private readonly Action<DottedCanvas> _addAction;

        public DeleteBinderAction(DottedCanvas canvas, IBinder binder, Action<DottedCanvas> removeAction = null, Action<DottedCanvas> addAction = null) : base(canvas)
        {
            _binder = binder;
            _removeAction = removeAction;
            _addAction = addAction;
        }

        public override void Execute()
        {
            _binder.From.Links.Remove(_binder);
            _binder.To.Links.Remove(_binder);
            // Either callback may be null and is then skipped; each receives the canvas as its
            // argument.
            if (_removeAction != null)
            {
                _removeAction(Canvas);
            }
            RemoveFromTree((UIElement)_binder);
        }

        public override void Undo()
        {
            _binder.From.Links.Add(_binder);
            _binder.To.Links.Add(_binder);
            if (_addAction != null)
            {
                _addAction(Canvas);
            }
            AddToTree((UIElement)_binder);
        }
    }
}
