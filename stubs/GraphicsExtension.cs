// Stand-in for the outside drawing helpers of the Microsoft.Drawing namespace (gradient fills and
// the imaging factory), built on System.Drawing.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Microsoft.Drawing
{
    /// <summary>
    /// Only TopToBottom is defined here, whereas the library's FillDirection also has LeftToRight;
    /// FillGradientRectangle below ignores its direction argument and always fills vertically.
    /// </summary>
    public enum FillDirection
    {
        TopToBottom
    }

    public static class GraphicsExtension
    {
        public static void FillGradientRectangle(Graphics graphics, Rectangle rect, Color startColor, Color endColor, FillDirection direction)
        {
            using (LinearGradientBrush brush = new LinearGradientBrush(rect, startColor, endColor, LinearGradientMode.Vertical))
                graphics.FillRectangle(brush, rect);
        }

        public static void DrawGradientRoundedRectangle(Graphics graphics, Rectangle rect, Color startColor, Color endColor, Color borderColor, Size corner)
        {
            using (GraphicsPath path = new GraphicsPath())
            using (LinearGradientBrush brush = new LinearGradientBrush(rect, startColor, endColor, LinearGradientMode.Vertical))
            using (Pen pen = new Pen(borderColor))
            {
                path.AddArc(rect.Left, rect.Top, corner.Width, corner.Height, 180, 90);
                path.AddArc(rect.Right - corner.Width, rect.Top, corner.Width, corner.Height, 270, 90);
                path.AddArc(rect.Right - corner.Width, rect.Bottom - corner.Height, corner.Width, corner.Height, 0, 90);
                path.AddArc(rect.Left, rect.Bottom - corner.Height, corner.Width, corner.Height, 90, 90);
                path.CloseFigure();
                graphics.FillPath(brush, path);
                graphics.DrawPath(pen, path);
            }
        }
    }

    public interface IImage
    {
    }

    public interface IImagingFactory
    {
        void CreateImageFromFile(string fileName, out IImage image);
    }

    public class ImagingFactory : IImagingFactory
    {
        class FileImage : IImage
        {
            public Image Image;
        }

        public static IImagingFactory GetImaging()
        {
            return new ImagingFactory();
        }

        public void CreateImageFromFile(string fileName, out IImage image)
        {
            image = new FileImage { Image = new Bitmap(fileName) };
        }
    }
}
