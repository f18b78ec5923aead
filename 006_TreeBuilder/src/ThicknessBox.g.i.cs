#pragma warning disable 1591
namespace TreeBuilder {
    public partial class NodeFrame : System.Windows.Controls.UserControl
    {
        System.Windows.DependencyObject INode.Parent
        {
            get
            {
                return this.Parent;
            }
        }

        event System.Windows.DragEventHandler INode.DragOver
        {
            add
            {
                this.DragOver += value;
            }
            remove
            {
                this.DragOver -= value;
            }
        }
        
        public static readonly System.Windows.DependencyProperty IsBeingPrintedProperty = System.Windows.DependencyProperty.Register(
            "IsBeingPrinted",
            typeof(bool), typeof(NodeFrame),
            new System.Windows.UIPropertyMetadata(false));

        public static readonly System.Windows.DependencyProperty IsBeingLinkedProperty = System.Windows.DependencyProperty.Register(
            "IsBeingLinked",
            typeof(bool), typeof(NodeFrame),
            new System.Windows.UIPropertyMetadata(false));

        public static readonly System.Windows.DependencyProperty IsSelectedProperty = System.Windows.DependencyProperty.Register(
            "IsSelected",
            typeof(bool), typeof(NodeFrame),
            new System.Windows.PropertyMetadata(false));		

        public static readonly System.Windows.DependencyProperty IsCreatedProperty = System.Windows.DependencyProperty.Register(
            "IsCreated",
            typeof(bool), typeof(NodeFrame),
            new System.Windows.UIPropertyMetadata(false)); 

        public static readonly System.Windows.DependencyProperty DesiredThicknessProperty = System.Windows.DependencyProperty.Register(
            "DesiredThickness",
            typeof(double), typeof(NodeFrame),
            new System.Windows.UIPropertyMetadata(TreeBuilder.Settings.FrameSettings.Default.Thickness)); 

        public static readonly System.Windows.DependencyProperty SizeProperty = System.Windows.DependencyProperty.Register(
            "Size",
            typeof(System.Windows.Size), typeof(NodeFrame),
            new System.Windows.UIPropertyMetadata(default(System.Windows.Size))); 

        public static readonly System.Windows.DependencyProperty TopCenterProperty = System.Windows.DependencyProperty.Register(
            "TopCenter",
            typeof(System.Windows.Point), typeof(NodeFrame),
            new System.Windows.UIPropertyMetadata(default(System.Windows.Point))); 

        public static readonly System.Windows.DependencyProperty IsBeingDraggedProperty = System.Windows.DependencyProperty.Register(
            "IsBeingDragged",
            typeof(bool), typeof(NodeFrame),
            new System.Windows.UIPropertyMetadata(false));
    }
}
#pragma warning restore 1591
