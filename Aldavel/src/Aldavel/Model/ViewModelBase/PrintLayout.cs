using System.Windows;

namespace Aldavel.Model.ViewModelBase
{
    /// <summary>
    /// A printed page: its size, margins and the width of its one column, in device-independent units (1/96 inch).
    /// </summary>
    public class PrintLayout
    {
        /// <summary>A4 (210 x 297 mm) with one-inch margins.</summary>
        public static readonly PrintLayout A4 = new PrintLayout(new Size(793.7, 1122.5), new Thickness(96));

        public PrintLayout(Size size, Thickness margin)
        {
            Size = size;
            Margin = margin;
        }

        public Size Size { get; }

        public Thickness Margin { get; }

        /// <summary>The width between the margins, so the table fills the page.</summary>
        public double ColumnWidth => Size.Width - Margin.Left - Margin.Right;
    }
}
