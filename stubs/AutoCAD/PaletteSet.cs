// Stand-in for AutoCAD's palette set (Autodesk.AutoCAD.Windows.PaletteSet): a plain window that
// holds the added visuals, one tab each.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.AutoCAD.Windows
{
    public class PaletteSet
    {
        private readonly Window _window;
        private readonly TabControl _palettes = new TabControl();

        public PaletteSet(string name)
        {
            _window = new Window { Title = name, Width = 300, Height = 400, Content = _palettes };
        }

        public void AddVisual(string name, Visual control)
        {
            _palettes.Items.Add(new TabItem { Header = name, Content = control });
        }

        public bool Visible
        {
            get { return _window.IsVisible; }
            set
            {
                if (value)
                    _window.Show();
                else
                    _window.Hide();
            }
        }
    }
}
