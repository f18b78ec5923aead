/*
 * Event data carrying a chosen Font, which stays settable after construction.
 */
using FontDialogSample;
namespace TreeBuilder
{
    public class FontChangedEventArgs
    {
        public Font Font { get; set; }
        public FontChangedEventArgs(Font font)
        {
            Font = font;
        }
    }
}
