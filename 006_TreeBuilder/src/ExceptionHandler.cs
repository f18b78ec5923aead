/*
 * Runs an action and turns any exception into a modal message box showing the full exception text,
 * reporting success through a Boolean result.
 */
using System;
using Drarenor.Dialogs;

namespace TreeBuilder
{
    public class ExceptionHandler
    {
        public bool Attempt(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                MsgBox.Show("An exception occured:" + Environment.NewLine + ex, "Exception", null, MsgBoxButtons.Ok, MsgBoxImages.Stop, null);
                return false;
            }
        }
    }
}
