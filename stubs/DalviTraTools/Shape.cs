// Stands in for the host editor: its shapes and their style, as far as the plug-in uses them.
using System.Threading;

namespace DalviTra
{
    public enum ShapeType
    {
        MusicKeyboard
    }

    /// <summary>The toolbar button that asks a shape manager for a new shape.</summary>
    public class ShapeButton
    {
    }

    public class ShapeStyle
    {
        public double x, y, width, height;
        public bool IsLock;
        public string Background;

        public void SetRect(double x, double y, double width, double height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class Shape
    {
        static int lastId;
        public int id;
        public object extensionStyle;
        public ShapeStyle shapeStyle = new ShapeStyle();

        public static Shape BlankShape(ShapeType shapeType)
        {
            return new Shape { id = Interlocked.Increment(ref lastId) };
        }
    }
}
