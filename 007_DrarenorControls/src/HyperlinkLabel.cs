using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Drarenor.Controls
{
    /// <summary>
    /// A link to a page: a click runs NavigationCommands.GoToPage with Uri, and the link of the
    /// page now shown is active and bold.
    /// </summary>
    public class HyperlinkLabel : Label
    {
        private bool _isActive;

        public HyperlinkLabel()
        {
            Cursor = Cursors.Hand;
        }

        public Uri Uri { get; set; }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                FontWeight = value ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            NavigationCommands.GoToPage.Execute(Uri, this);
            e.Handled = true;
        }
    }
}
