using System;
using System.Collections.Generic;
using System.Linq;
using TreeBuilder;
using Xunit;

namespace Tests
{
    /// <summary>
    /// An action that writes each of its steps into a shared log.
    /// </summary>
    public class LoggedAction : UndoableAction
    {
        private readonly List<string> _log;
        private readonly string _name;

        public LoggedAction(List<string> log, string name)
        {
            _log = log;
            _name = name;
        }

        public override void Execute()
        {
            _log.Add("do " + _name);
        }

        public override void Undo()
        {
            _log.Add("undo " + _name);
        }
    }

    /// <summary>
    /// An object whose look is a set of named values, as a link's or a frame's is.
    /// </summary>
    public class Changeable : IMenuChangeableObject
    {
        public Dictionary<string, object> State = new Dictionary<string, object>();
        public int Restores;

        public Dictionary<string, object> MakeSnapshot()
        {
            return new Dictionary<string, object>(State);
        }

        public void RestoreSnapshop(Dictionary<string, object> snapshot)
        {
            Restores++;
            State = new Dictionary<string, object>(snapshot);
        }

        public bool DetectChanges(Dictionary<string, object> snapshot)
        {
            return snapshot.Any(x => !Equals(State[x.Key], x.Value));
        }

        public event Action<object, MenuChangesEventArgs> MenuOpened { add { } remove { } }
        public event Action<object, MenuChangesEventArgs> MenuClosed { add { } remove { } }
    }

    public class ActionHistoryTests
    {
        private readonly List<string> _log = new List<string>();

        [Fact]
        public void UndoThenRedoReplayActionsInStackOrderAndOnlyNewActionsReport()
        {
            var history = new ActionHistory();
            var reports = 0;
            history.ExecutingAction += () => reports++;

            history.ExecuteAction(new LoggedAction(_log, "a"));
            history.ExecuteAction(new LoggedAction(_log, "b"));
            history.Undo();
            history.Undo();
            history.Redo();

            Assert.Equal(new[] { "do a", "do b", "undo b", "undo a", "do a" }, _log);
            Assert.Equal(2, reports);
            Assert.True(history.CanUndo);
            Assert.True(history.CanRedo);
        }

        [Fact]
        public void NewActionClearsRedoAndEmptyStacksThrow()
        {
            var history = new ActionHistory();
            Assert.Throws<InvalidOperationException>(() => history.Undo());

            history.ExecuteAction(new LoggedAction(_log, "a"));
            history.Undo();
            history.ExecuteAction(new LoggedAction(_log, "b"));

            Assert.False(history.CanRedo);
            Assert.Throws<InvalidOperationException>(() => history.Redo());
            Assert.Equal(new[] { "do a", "undo a", "do b" }, _log);
        }

        [Fact]
        public void CombinedActionUndoesInReverseOrder()
        {
            var action = new CombinedAction(new LoggedAction(_log, "a"), new LoggedAction(_log, "b"));

            action.Execute();
            action.Undo();

            Assert.Equal(new[] { "do a", "do b", "undo b", "undo a" }, _log);
        }

        [Fact]
        public void SnapshotActionAppliesOnlyAChangeAndUndoRestoresTheSnapshot()
        {
            var obj = new Changeable();
            obj.State["Thickness"] = 1.0;
            var snapshot = obj.MakeSnapshot();
            obj.State["Thickness"] = 3.0;
            var action = new SnapshotAction(obj, snapshot, obj.MakeSnapshot());

            action.Execute();
            Assert.Equal(0, obj.Restores);

            action.Undo();
            Assert.Equal(1.0, obj.State["Thickness"]);

            action.Execute();
            Assert.Equal(3.0, obj.State["Thickness"]);
            Assert.Equal(2, obj.Restores);
        }
    }
}
