/*
 * Event data that pairs a binder with optional callbacks that take a DottedCanvas, one for
 * removing and one for adding.
 */
using System;

namespace TreeBuilder
{
	public class DeleteBinderEventArgs
	{
		public IBinder Binder { get; private set; }
		public Action<DottedCanvas> RemoveAction { get; private set; }
		public Action<DottedCanvas> AddAction { get; private set; }

		/// <summary>
		/// Both callbacks default to null, so a handler must check them before calling them.
		/// </summary>
		public DeleteBinderEventArgs(IBinder binder, Action<DottedCanvas> removeAction = null, Action<DottedCanvas> addAction = null)
		{
			Binder = binder;
			RemoveAction = removeAction;
			AddAction = addAction;
		}
	}
}
