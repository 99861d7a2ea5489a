using System.Drawing;

namespace PELRIMEX
{
    /// <summary>
    /// Extensions for the Rectangle() class
    /// </summary>
    public static class Rect
    {
        /// <summary>
        /// Returns center point of target rectangle
        /// </summary>
        /// <param name="rect">Rectangle to get the center of</param>
        public static Point GetCenterPoint(Rectangle rect)
        {
            // The cast truncates, so odd widths round down: X 10, Width 5 gives 12.
            int x = rect.X + (int)(rect.Width * 0.5);
            int y = rect.Y + (int)(rect.Height * 0.5);
            return new Point(x, y);
        }

        /// <summary>
        /// Returns center point of target rectangle
        /// </summary>
        /// <param name="center">Returns center</param>
        public static void GetCenterPoint(Rectangle rect, out Point center)
        {
            int x = rect.X + (int)(rect.Width * 0.5);
            int y = rect.Y + (int)(rect.Height * 0.5);
            center = new Point(x, y);
        }

        /// <summary>
        /// Sets target rectangles LOCATION around a target POINT (This changes the value of target rectangle)
        /// </summary>
        /// <param name="rect">The reference rectangle to set in point in around</param>
        /// <param name="p">The point to place the target rectangle inside the target rectangles reference</param>
        public static void CenterToPoint(ref Rectangle rect, Point p)
        {
            // Truncation puts odd sizes half a pixel left/up: point 10, width 5 gives X 8.
            int x = p.X - (int)(rect.Width * 0.5);
            int y = p.Y - (int)(rect.Height * 0.5);
            rect.Location = new Point(x, y);
        }

        /// <summary>
        /// Returns target rectangles LOCATION around a target POINT (This does not change the target rectangle)
        /// </summary>
        /// <param name="rect">The reference rectangle to set in point in around</param>
        /// <param name="p">The point to place the target rectangle inside the target rectangles reference</param>
        public static Rectangle CenterToPoint(Rectangle rect, Point p)
        {
            int x = p.X - (int)(rect.Width * 0.5);
            int y = p.Y - (int)(rect.Height * 0.5);
            // Size is kept; only the location changes.
            return new Rectangle(new Point(x, y), rect.Size);
        }
    }//Static class end
}
