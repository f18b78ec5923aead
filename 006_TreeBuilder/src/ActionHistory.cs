/*
 * Keeps undo/redo history on two stacks: ExecuteAction runs and records an action, Undo reverts
 * the top action and moves it to the redo stack, and Redo re-executes it and moves it back.
 */
using System;
using System.Collections.Generic;

namespace TreeBuilder
{
	public class ActionHistory
	{
		private Action _executingAction;
		public event Action ExecutingAction
		{
			// The accessors lock on this, so subscribing from several threads cannot lose a
			// delegate.
			add { lock (this) { _executingAction += value; } }
			remove { lock (this) { _executingAction -= value; } }
		}
		protected virtual void OnExecutingAction()
		{
			// Copying to a local keeps a concurrent unsubscribe from nulling the handler between
			// the check and the call.
			Action handler = _executingAction;
			if (handler != null)
				handler();
		}

		private readonly Stack<UndoableAction> _undoStack = new Stack<UndoableAction>();
		private readonly Stack<UndoableAction> _redoStack = new Stack<UndoableAction>();

		public void ExecuteAction(UndoableAction action)
		{
			action.Execute();
			_undoStack.Push(action);
			// A new action starts a new branch of history, so earlier redo entries can no longer
			// be reached and are dropped.
			_redoStack.Clear();

			OnExecutingAction();
		}

		public bool CanUndo { get { return _undoStack.Count > 0; } }

		public void Undo()
		{
			if (!this.CanUndo)
				throw new InvalidOperationException("Cannot undo: undo stack is empty");

			UndoableAction action = _undoStack.Pop();
			action.Undo();
			_redoStack.Push(action);
		}

		public bool CanRedo { get { return _redoStack.Count > 0; } }

		public void Redo()
		{
			if (!this.CanRedo)
				throw new InvalidOperationException("Cannot redo: redo stack is empty");

			UndoableAction action = _redoStack.Pop();
			action.Execute();
			_undoStack.Push(action);
		}
	}
}
