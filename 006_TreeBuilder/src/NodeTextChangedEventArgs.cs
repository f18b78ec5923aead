/*
 * Carries the node whose text changed, with its text before and after the change. All three values
 * are set once in the constructor.
 */
namespace TreeBuilder
{
    using System;

    public class NodeTextChangedEventArgs : EventArgs
    {
        public TreeNode Node { get; private set; }

        public string OldText { get; private set; }

        public string NewText { get; private set; }

        public NodeTextChangedEventArgs(TreeNode node, string oldText, string newText)
        {
            this.Node = node;
            this.OldText = oldText;
            this.NewText = newText;
        }
    }
}
