/*
 * Draws a small circle on each of the four corners of the element it adorns, as a marker that can
 * be turned on or off. Fill, outline and radius are dependency properties, so they can be set or
 * bound from outside. OnRender reads them on each pass and draws nothing while IsActive is false.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace TreeBuilder
{
    // Classe simple dessinant des cercles aux coins de l'élément sur lequel on pose l'adorner
    public class EllipseAdorner : Adorner
    {
        /// <summary>
        /// Fill for every corner circle. It defaults to light green when not set.
        /// </summary>
        public static readonly DependencyProperty EllipseBrushProperty = DependencyProperty.Register("EllipseBrush", typeof (Brush), typeof (EllipseAdorner),
                                                                                                      new PropertyMetadata(Brushes.LightGreen));

        /// <summary>
        /// Outline for every corner circle. It defaults to a light green pen one unit wide.
        /// </summary>
        public static readonly DependencyProperty EllipsePenProperty = DependencyProperty.Register("EllipsePen", typeof (Pen), typeof (EllipseAdorner),
                                                                                                   new PropertyMetadata(
                                                                                                       new Pen(Brushes.LightGreen, 1)));

        /// <summary>
        /// Passed as both radii, so the default of 4.0 gives circles 8 units across.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof (double), typeof (EllipseAdorner),
                                                                                             new PropertyMetadata(4.0));

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof (bool), typeof (EllipseAdorner),
                                                                                                 new PropertyMetadata(false));

        public EllipseAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        public Brush EllipseBrush
        {
            get { return (Brush) GetValue(EllipseBrushProperty); }
            set { SetValue(EllipseBrushProperty, value); }
        }

        public Pen EllipsePen
        {
            get { return (Pen) GetValue(EllipsePenProperty); }
            set { SetValue(EllipsePenProperty, value); }
        }

        public double Size
        {
            get { return (double) GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool) GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // With IsActive at its default of false, only the base rendering happens.
            if (!IsActive)
                return;

            // Get the bounds of the adorned element
            Rect r = new Rect(AdornedElement.DesiredSize);

            // Read once before drawing so that all four circles use the same brush and pen values.
            Brush brush = EllipseBrush;
            Pen pen = EllipsePen;


            // Draw indicators
            drawingContext.DrawEllipse(brush, pen, r.TopLeft, Size, Size);
            // Each circle is centred on a corner of the element's desired size, taken from (0,0),
            // so half of it lies outside the element. A 100 by 50 element gets centres at (0,0),
            // (100,0), (0,50) and (100,50).
            drawingContext.DrawEllipse(brush, pen, r.TopRight, Size, Size);
            drawingContext.DrawEllipse(brush, pen, r.BottomLeft, Size, Size);
            drawingContext.DrawEllipse(brush, pen, r.BottomRight, Size, Size);
        }
    }
}
