using System.Windows;
using System.Windows.Controls;

namespace TreeBuilder {
    /// <summary>
    /// A text box for a tree node that carries IsBeingPrinted and IsBeingLinked as dependency
    /// properties, so styles and triggers can react to printing and linking.
    /// </summary>
    public class TreeNodeBox : TextBox {
        // Using a DependencyProperty as the backing store for IsBeingPrinted.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsBeingPrintedProperty =
            DependencyProperty.Register("IsBeingPrinted", typeof(bool), typeof(TreeNodeBox), new UIPropertyMetadata(false));

        // Using a DependencyProperty as the backing store for IsBeingLinked.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsBeingLinkedProperty =
            DependencyProperty.Register("IsBeingLinked", typeof(bool), typeof(TreeNodeBox));

        public bool IsBeingLinked
        {
            get { return (bool)GetValue(IsBeingLinkedProperty); }
            set { SetValue(IsBeingLinkedProperty, value); }
        }

        public bool IsBeingPrinted
        {
            get { return (bool)GetValue(IsBeingPrintedProperty); }
            set { SetValue(IsBeingPrintedProperty, value); }
        }
    }
}
