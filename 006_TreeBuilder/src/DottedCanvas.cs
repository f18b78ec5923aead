/*
 * Canvas that adds a bindable Boolean DottedEnabled dependency property and looks up its own
 * default style by its type, so templates and triggers can react to the flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TreeBuilder
{
    public class DottedCanvas : Canvas
    {
        public static readonly DependencyProperty DottedEnabledProperty;

        static DottedCanvas()
        {
            // Defaults to true when nothing sets it.
            DottedEnabledProperty = DependencyProperty.Register("DottedEnabled", typeof(Boolean), typeof(DottedCanvas), new UIPropertyMetadata(true));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DottedCanvas), new FrameworkPropertyMetadata(typeof(DottedCanvas)));
        }

        public Boolean DottedEnabled
        {
            get { return (Boolean)GetValue(DottedEnabledProperty); }
            set { SetValue(DottedEnabledProperty, value); }
        }
    }
}
