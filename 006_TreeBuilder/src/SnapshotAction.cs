/*
 * Undoable state change of an IMenuChangeableObject, using dictionaries of state captured before
 * and after the change.
 */
using System.Collections.Generic;

namespace TreeBuilder
{
    public class SnapshotAction : UndoableAction
    {
        private readonly IMenuChangeableObject _obj;
        private readonly Dictionary<string, object> _snapshot;
        private readonly Dictionary<string, object> _newState;

        public SnapshotAction(IMenuChangeableObject obj, Dictionary<string, object> snapshot, Dictionary<string, object> newState)
        {
            _obj = obj;
            _snapshot = snapshot;
            _newState = newState;
        }

        public override void Execute()
        {
            // The new state is restored only when DetectChanges reports a difference for it; Undo
            // restores the earlier snapshot unconditionally.
            if (_obj.DetectChanges(_newState))
            {
                _obj.RestoreSnapshop(_newState);
            }
        }

        public override void Undo()
        {
            _obj.RestoreSnapshop(_snapshot);
        }
    }
}
