/*
 * Undoable font change on a tree node's text box: Execute applies the chosen font and Undo applies
 * the font the box had before.
 */
using System.Windows.Controls;
using FontDialogSample;
namespace TreeBuilder
{
    public class ChangeFontAction : UndoableAction
    {
        private readonly TreeNode _node;
        private readonly Font _font;
        private readonly Font _oldFont;

        public ChangeFontAction(TreeNode node, Font font)
        {
            _node = node;
            // The previous font is read here rather than in Execute, so Undo restores the font as
            // it was when the action was built.
            _oldFont = Font.ExtractFont(node.TextBox);
            _font = font;
        }

        public override void Execute()
        {
            Font.ApplyFont(_node.TextBox, _font);
        }

        public override void Undo()
        {
            Font.ApplyFont(_node.TextBox, _oldFont);
        }
    }
}
