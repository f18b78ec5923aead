/*
 * Links two nodes in two steps. RegisterBinding stores a source node and binder and flags the
 * source as being linked. CompleteBinding then sets the target, adds the binder to the source's
 * parent canvas, records it in both nodes' link lists and clears the pending state. The
 * Synchronization attribute on this ContextBoundObject serializes calls across threads.
 */
using System;
using System.Diagnostics.Contracts;
using System.Runtime.Remoting.Contexts;
using System.Windows;
using System.Windows.Controls;

namespace TreeBuilder
{

    [Synchronization]
    public class BindingDispatcher : ContextBoundObject
    {
        private INode _sourceNode;
        private IBinder _binder;

        /// <summary>
        /// True between RegisterBinding and ResetBinding, when both the source and the binder are
        /// set.
        /// </summary>
        public bool HasActiveBinder
        {
            get { return this._sourceNode != null && this._binder != null; }
        }

        public void RegisterBinding(INode source, IBinder binder)
        {
            this._sourceNode = source;
            this._binder = binder;

            this._binder.From = this._sourceNode;

            // Signal that current node is being linked
            this._sourceNode.IsBeingLinked = true;
        }

        public void ResetBinding()
        {
            this._sourceNode.IsBeingLinked = false;
            this._sourceNode = null;
            this._binder = null;
        }

        public void CompleteBinding(INode target)
        {
            Contract.Requires<InvalidOperationException>(this.HasActiveBinder, "Cannot complete empty binding.");

            target.OnExecutingAction();
            this._sourceNode.OnExecutingAction();

            this._binder.To = target;
            // The cast means the source node must sit directly inside a Canvas, or this throws.
            Canvas parent = (Canvas)this._sourceNode.Parent;
            parent.Children.Add((UIElement)this._binder);

            this._binder.RefreshPoints();

            this._binder.From.Links.Add(this._binder);
            this._binder.To.Links.Add(this._binder);

            // Signal changes
            this._sourceNode.OnExecutingAction();
            target.OnExecutingAction();
            this._binder.OnExecutingAction();

            this.ResetBinding();
        }
    }
}
