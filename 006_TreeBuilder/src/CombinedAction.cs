/*
 * Groups several undoable actions into one step: Execute runs them in list order and Undo undoes
 * them in reverse, so each action is undone only after every action that ran later.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TreeBuilder
{
    public class CombinedAction : UndoableAction
    {
        private readonly List<UndoableAction> _actions;

        public CombinedAction(IEnumerable<UndoableAction> actions)
        {
            // ToList makes a new list, so later changes to the passed sequence don't alter the
            // group; an empty group does nothing.
            _actions = actions.ToList();
        }

        public CombinedAction(params UndoableAction[] actions) : this(actions.ToList())
        {

        }

        public override void Execute()
        {
            foreach (var undoableAction in _actions)
            {
                undoableAction.Execute();
            }
            
        }

        public override void Undo()
        {
            foreach (var undoableAction in _actions.AsEnumerable().Reverse())
            {
                undoableAction.Undo();
            }
        }
    }
}
