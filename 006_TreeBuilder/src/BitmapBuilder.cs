/*
 * Renders a tree's canvas to a bitmap and can write it to disk as BMP, JPEG or PNG. BuildImage
 * first measures the tree's extent from its nodes, index blocks, arrow links and triangle links,
 * scaled from 96-unit canvas space to the configured DPI. It then switches the canvas into print
 * mode, lays it out and renders it, and restores screen mode even if rendering fails. The captured
 * bitmap is cropped to the measured bounds and padded with a filled margin. SaveImage runs this
 * pipeline and passes the result to an encoder chosen by extension.
 */
namespace TreeBuilder
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    public class BitmapBuilder
    {
        /// <summary>
        /// Keys are the exact, case-sensitive extension strings SaveImage accepts, without a dot.
        /// </summary>
        private static readonly Dictionary<string, System.Type> ExtensionMapping = new Dictionary<string, System.Type>
        {
            { "bmp", typeof(BmpBitmapEncoder) },
            { "jpeg", typeof(JpegBitmapEncoder) },
            { "png", typeof(PngBitmapEncoder) },
        };

        /// <summary>
        /// Used both as the RenderTargetBitmap resolution and to scale bounds in
        /// NormalizeCoordinates, so the crop matches the rendered pixels.
        /// </summary>
        private double _dpiX;
        private double _dpiY;

        /// <summary>
        /// Pixels added on each side by AddFrame, truncated to int there.
        /// </summary>
        private Thickness Margin { get; set; }

        /// <summary>
        /// The 220 DPI defaults scale canvas units by 220/96, about 2.29 pixels per unit.
        /// </summary>
        public BitmapBuilder(Thickness margin, double dpiX = 220, double dpiY = 220)
        {
            Margin = margin;
            _dpiX = dpiX;
            _dpiY = dpiY;
        }

        /// <summary>
        /// An extension not in ExtensionMapping throws KeyNotFoundException, but only after the
        /// image has been built.
        /// </summary>
        public void SaveImage(Tree tree, string path, string extension)
        {
            var image = BuildImage(tree);

            var encoderType = ExtensionMapping[extension];
            // Reflection calls the parameterless constructor, so each save gets a new encoder with
            // no frames.
            var encoder = (BitmapEncoder)encoderType.GetConstructor(new System.Type[] { }).Invoke(new object[] { });

            SaveToFile(image, encoder, path);
        }

        private static void SaveToFile(BitmapSource bitmap, BitmapEncoder encoder, string path)
        {
            // File.Create overwrites any existing file, and the using block closes the stream even
            // if encoding throws.
            using (var fs = File.Create(path))
            {
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(fs);
                fs.Flush();
            }
        }

        public BitmapSource BuildImage(Tree tree)
        {
            // Bounds are taken before PrepareTree, so they come from the screen-mode layout. They
            // are already in pixels.
            var bounds = GetTreeBounds(tree);
            var canvas = tree.TreeCanvas;
            PrepareTree(tree);
            // The extra 2 keeps the rounded crop inside the bitmap. CropImage's right edge stays
            // below X+Width+1, while truncating X+Width+2 still leaves more than X+Width+1.
            var renderSize = new Size(bounds.X + bounds.Width + 2, bounds.Y + bounds.Height + 2);
            RedrawCanvas(canvas, renderSize);

            RenderTargetBitmap resultImage;
            try
            {
                // Setting the DPI makes WPF scale the canvas by dpi/96 while rendering, which
                // matches the scaling applied to the bounds.
                resultImage = new RenderTargetBitmap((int)renderSize.Width, (int)renderSize.Height, _dpiX, _dpiY, System.Windows.Media.PixelFormats.Default);
                resultImage.Render(canvas);
            }
            finally
            {
                // Runs even if creating or rendering the bitmap throws, returning the canvas to
                // print-off mode at the tree's on-screen size.
                UnprepareTree(tree);
                var size = new Size(tree.ActualWidth, tree.ActualHeight);
                RedrawCanvas(canvas, size);
            }

            var croppedImage = CropImage(resultImage, bounds);
            var framedImage = AddFrame(croppedImage);
            return framedImage;
        }

        private BitmapSource AddFrame(BitmapSource image)
        {
            // Keeps the DPI, format and palette of the source. For example, a 100x50 image with a
            // margin of 10 on every side becomes 120x70.
            var destinationImage = new WriteableBitmap(
                image.PixelWidth + (int)Margin.Left + (int)Margin.Right,
                image.PixelHeight + (int)Margin.Top + (int)Margin.Bottom,
                image.DpiX,
                image.DpiY,
                image.Format,
                image.Palette);
            // Every byte is set to 0xFF, so the margin holds the maximum value in every channel.
            var emptyImage = new byte[destinationImage.PixelWidth * destinationImage.PixelHeight * destinationImage.Format.BitsPerPixel / 8];
            for (int i = 0; i < emptyImage.Length; i++)
                emptyImage[i] = 0xFF;
            destinationImage.WritePixels(
                new System.Windows.Int32Rect(0, 0, destinationImage.PixelWidth, destinationImage.PixelHeight),
                emptyImage,
                destinationImage.PixelWidth * destinationImage.Format.BitsPerPixel / 8,
                0);

            // The source pixels are written at offset (Margin.Left, Margin.Top), leaving the
            // filled border around them.
            var sourceImage = new byte[image.PixelWidth * image.PixelHeight * image.Format.BitsPerPixel / 8];
            image.CopyPixels(sourceImage, image.PixelWidth * image.Format.BitsPerPixel / 8, 0);
            destinationImage.WritePixels(
                new System.Windows.Int32Rect((int)Margin.Left, (int)Margin.Top, image.PixelWidth, image.PixelHeight),
                sourceImage,
                image.PixelWidth * image.Format.BitsPerPixel / 8,
                0);

            return destinationImage;
        }

        private CroppedBitmap CropImage(BitmapSource image, Rect treeRect)
        {
            // The origin is floored and the size ceiled so the fractional bounds are fully
            // covered. For example, X 12.4 and Width 30.2 give x 12 and width 31.
            var cutRect = new System.Windows.Int32Rect(
                (int)System.Math.Floor(treeRect.X),
                (int)System.Math.Floor(treeRect.Y),
                (int)System.Math.Ceiling(treeRect.Width),
                (int)System.Math.Ceiling(treeRect.Height));
            var croppedImage = new CroppedBitmap(image, cutRect);
            return croppedImage;
        }

        /// <summary>
        /// Reverses PrepareTree's dotted and print flags. It does not undo the focus change.
        /// </summary>
        private void UnprepareTree(Tree tree)
        {
            tree.TreeCanvas.DottedEnabled = true;
            foreach (var printable in tree.TreeCanvas.Children.OfType<IPrintable>())
            {
                printable.IsBeingPrinted = false;
                var size = ((UIElement)printable).RenderSize;
                ((UIElement)printable).Measure(size);
                ((UIElement)printable).Arrange(new Rect(size));
            }
        }

        /// <summary>
        /// After each child's print flag is set, the child is measured and arranged at its current
        /// RenderSize so its layout reflects the flag before rendering.
        /// </summary>
        private void PrepareTree(Tree tree)
        {
            tree.TreeCanvas.Focus();
            tree.TreeCanvas.DottedEnabled = false;
            foreach (var printable in tree.TreeCanvas.Children.OfType<IPrintable>())
            {
                printable.IsBeingPrinted = true;
                var size = ((UIElement)printable).RenderSize;
                ((UIElement)printable).Measure(size);
                ((UIElement)printable).Arrange(new Rect(size));
            }
        }

        /// <summary>
        /// Measure must come before Arrange in WPF layout.
        /// </summary>
        private static void RedrawCanvas(Canvas canvas, Size size)
        {
            canvas.Measure(size);
            canvas.Arrange(new Rect(size));
        }

        /// <summary>
        /// Returns the tree's extent in pixels. Nodes and index blocks set it first, links can only
        /// widen it, and a negative width or height throws.
        /// </summary>
        public Rect GetTreeBounds(Tree tree)
        {
            double minX;
            double minY;
            double maxX;
            double maxY;
            // With no nodes, all four values start at 0, so the origin lies inside the bounds.
            GetNodeCoordinates(tree, out minX, out minY, out maxX, out maxY);
            GetBinderBounds(tree, ref maxY, ref minX, ref maxX);

            maxY = NormalizeCoordinates(maxY, ref minX, ref maxX, ref minY);

            var width = maxX - minX;
            var height = maxY - minY;
            // This happens when content lies wholly at negative coordinates, since maxX or maxY
            // then falls below the minimum that was clamped to 0.
            if (width < 0 || height < 0)
                throw new System.Exception("Invalid width or height.");

            return new Rect(minX, minY, width, height);
        }

        /// <summary>
        /// Only the sides and the bottom are widened here, never the top. Each link kind is skipped
        /// when absent because Min and Max throw on an empty sequence.
        /// </summary>
        private void GetBinderBounds(Tree tree, ref double maxY, ref double minX, ref double maxX)
        {
            var arrows = tree.TreeCanvas.Children.OfType<ArrowLink>();
            if (arrows.Count() > 0)
            {
                var arrowBottom = arrows.Max(x => GetBottomCoordinate(x));
                maxY = System.Math.Max(maxY, arrowBottom);
                var arrowLeft = arrows.Min(x => GetLeftCoordinate(x));
                minX = System.Math.Min(minX, arrowLeft);
                var arrowRight = arrows.Max(x => GetRightCoordinate(x));
                maxX = System.Math.Max(maxX, arrowRight);
            }

            var triangles = tree.TreeCanvas.Children.OfType<TriangleLink>();
            if (triangles.Count() > 0)
            {
                // Triangles extend past their endpoints' outer LeftCenter and RightCenter by the
                // line's stroke thickness.
                var triangleLeft = triangles.Min(x => System.Math.Min(x.To.LeftCenter.X, x.From.LeftCenter.X) - x.Line.StrokeThickness);
                var triangleRight = triangles.Max(x => System.Math.Max(x.To.RightCenter.X, x.From.RightCenter.X) + x.Line.StrokeThickness);
                maxX = System.Math.Max(maxX, triangleRight);
                minX = System.Math.Min(minX, triangleLeft);
            }
        }

        /// <summary>
        /// Only the minimums are clamped at 0 before all four values are scaled. At 220 DPI, a
        /// coordinate of 96 becomes 220. maxY is returned and the others change by reference.
        /// </summary>
        private double NormalizeCoordinates(double maxY, ref double minX, ref double maxX, ref double minY)
        {
            minX = System.Math.Max(0, minX);
            minY = System.Math.Max(0, minY);

            minX = minX * _dpiX / 96;
            minY = minY * _dpiY / 96;
            maxX = maxX * _dpiX / 96;
            maxY = maxY * _dpiY / 96;
            return maxY;
        }

        /// <summary>
        /// Node tops use Center.Y, bottoms BottomCenter.Y and sides the LeftCenter and RightCenter
        /// X values. Each IndexBlock then contributes its Canvas.GetLeft/GetTop position plus its
        /// actual size.
        /// </summary>
        private void GetNodeCoordinates(Tree tree, out double minX, out double minY, out double maxX, out double maxY)
        {
            var nodes = tree.TreeCanvas.Children.OfType<object>()
                .Where(x => x is INode).Select(x => (INode)x).ToArray();
            if (nodes.Length > 0)
            {
                minX = nodes.Min(x => x.LeftCenter.X);
                minY = nodes.Min(x => x.Center.Y);
                maxY = nodes.Max(x => x.BottomCenter.Y);
                maxX = nodes.Max(x => x.RightCenter.X);
            }
            else
            {
                minX = minY = maxX = maxY = 0;
            }

            var indexes = tree.TreeCanvas.Children.OfType<IndexBlock>().ToList();
            if (indexes.Count <= 0)
                return;

            var leftIndex = indexes.Min(x => Canvas.GetLeft(x));
            var topIndex = indexes.Min(x => Canvas.GetTop(x));
            var rightIndex = indexes.Max(x => Canvas.GetLeft(x) + x.ActualWidth);
            var bottomIndex = indexes.Max(x => Canvas.GetTop(x) + x.ActualHeight);

            minX = System.Math.Min(minX, leftIndex);
            minY = System.Math.Min(minY, topIndex);
            maxX = System.Math.Max(maxX, rightIndex);
            maxY = System.Math.Max(maxY, bottomIndex);
        }

        private double GetLeftCoordinate(ArrowLink arrow)
        {
            var leftOfHead = Canvas.GetLeft(arrow.Head);
            var leftOfArrow = System.Math.Min(arrow.From.BottomCenter.X, arrow.To.BottomCenter.X);
            return System.Math.Min(leftOfHead, leftOfArrow);
        }

        private double GetRightCoordinate(ArrowLink arrow)
        {
            var rightOfHead = Canvas.GetLeft(arrow.Head) + arrow.Head.ActualWidth;
            var rightOfArrow = System.Math.Max(arrow.From.BottomCenter.X, arrow.To.BottomCenter.X);
            return System.Math.Max(rightOfHead, rightOfArrow);
        }

        /// <summary>
        /// The arrow element's rendered height is used directly as its bottom Y on the canvas.
        /// </summary>
        private static double GetBottomCoordinate(ArrowLink arrow)
        {
            return arrow.RenderSize.Height;
        }
    }
}
