/*
 * Undoable change of a tree node's text between an old and a new string.
 */
namespace TreeBuilder
{
    public class NodeTextChangedAction : UndoableAction
    {
        private readonly TreeNode _node;
        private readonly string _oldText;
        private readonly string _newText;

        public NodeTextChangedAction(TreeNode node, string oldText, string newText)
        {
            _node = node;
            _oldText = oldText;
            _newText = newText;
        }

        public override void Execute()
        {
            // Returns early, skipping the reposition below, when the text box already holds the
            // new text.
            if (_node.TextBox.Text == _newText)
            {
                return;
            }
            _node.TextBox.Text = _newText;
            // Assigns TopCenter to itself, so its setter runs again for the changed text.
            _node.TopCenter = _node.TopCenter;
        }

        public override void Undo()
        {
            _node.TextBox.Text = _oldText;
        }
    }
}
