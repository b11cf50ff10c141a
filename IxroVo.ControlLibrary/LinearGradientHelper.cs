namespace IxroVo.ControlLibrary {
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Computes normalized StartPoint/EndPoint for a linear gradient brush. Both methods work in
    /// pixel coordinates measured from the top-left corner, then mirror the result to the requested
    /// corner.
    /// </summary>
    internal static class LinearGradientHelper
    {
        /// <summary>
        /// Calculates the coordinates of the two points that make the arc or 
        /// circumference of the gradient ellipse.
        /// </summary>
        /// <param name="controlWidth">The width of the control.</param>
        /// <param name="controlHeight">The height of the control.</param>
        /// <param name="x">The x of the point, (x, y), where the circumference
        /// of the gradient ellipse meets the side of the control.</param>
        /// <param name="y">The y of the point, (x, y), where the circumference
        /// of the gradient ellipse meets the side of the control.</param>
        /// <param name="r1">Half of the radius "Radius" of the gradient 
        /// ellpise, e.g., Radius/2 = (r1 + r2)/2.</param>
        /// <param name="r2">Half of the radius "Radius" of the gradient 
        /// ellpise, e.g., Radius/2 = (r1 + r2)/2.</param>
        /// <param name="fromCorner">The corner of the control from which the
        /// gradient start.</param>
        /// <param name="startPoint">The start point of the two that computes
        /// by the system "System.Windows.Media.GradientBrush.StartPoint".</param>
        /// <param name="endPoint">The end point of the two that computes
        /// by the system "System.Windows.Media.GradientBrush.EndPoint".</param>
        public static void ComputePoints(double controlWidth, double controlHeight, double x, double y,
            double r1, double r2, CornerOrigin fromCorner,
            out Point startPoint, out Point endPoint)
        {
            // This is the slope of the line through (x, 0) and (0, y). x and y must be nonzero; a
            // zero gives infinity or NaN, never an exception.
            var m = -x / y;
            var xb = -m;
            
            // (x1, y1) is the foot of the perpendicular from the corner onto that line, and r is
            // its distance. Example: x=3, y=4 gives m=-0.75, x1=1.92, y1=1.44, r=2.4.
            var x1 = (x) / (1-m*xb);
            var y1 = xb * x1;
            var r = Math.Sqrt(x1 * x1 + y1 * y1);
            double x2, y2;
            // The end point lies on the same ray, moved outward by r1 + r2. Example: with r1 + r2
            // = 1.2, the end point is (2.88, 2.16).
            x2 = x1*(r1 + r2)/r + x1;
            y2 = y1*(r1 + r2)/r + y1;

            // Mirroring subtracts from the control size, so the same geometry can start at any
            // corner.
            switch (fromCorner )
            {
                case CornerOrigin.TopRight:
                    {
                        x1 = controlWidth - x1;
                        x2 = controlWidth - x2;
                    }
                    break;
                case CornerOrigin.BottomLeft:
                    {
                        y1 = controlHeight - y1;
                        y2 = controlHeight - y2;
                    }
                    break;
                case CornerOrigin.BottomRight:
                    {
                        x1 = controlWidth - x1;
                        x2 = controlWidth - x2;
                        y1 = controlHeight - y1;
                        y2 = controlHeight - y2;
                    }
                    break;
                // Any other corner value keeps the top-left coordinates unchanged.
                default:
                    {
                        break;
                    }
            }

            // Dividing by the control size gives the 0..1 relative units of the brush's default
            // mapping. A zero width or height yields infinity or NaN.
            startPoint = new Point(x1 / controlWidth, y1 / controlHeight);
            endPoint = new Point(x2 / controlWidth, y2 / controlHeight);
        }

        /// <summary>
        /// Calculates the coordinates of the two points that make the arc or 
        /// circumference of the gradient ellipse.
        /// </summary>
        /// <param name="controlWidth">The width of the control.</param>
        /// <param name="controlHeight">The height of the control.</param>
        /// <param name="x">The x of the point, (x, y), where the circumference
        /// of the gradient ellipse meets the side of the control.</param>
        /// <param name="y">The y of the point, (x, y), where the circumference
        /// of the gradient ellipse meets the side of the control.</param>
        /// <param name="r1">Half of the radius "Radius" of the gradient 
        /// ellpise, e.g., Radius/2 = (r1 + r2)/2.</param>
        /// <param name="r2">Half of the radius "Radius" of the gradient 
        /// ellpise, e.g., Radius/2 = (r1 + r2)/2.</param>
        /// <param name="fromCorner">The corner of the control from which the
        /// gradient start.</param>
        /// <param name="startPoint">The start point of the two that computes
        /// by the system "System.Windows.Media.GradientBrush.StartPoint".</param>
        /// <param name="endPoint">The end point of the two that computes
        /// by the system "System.Windows.Media.GradientBrush.EndPoint".</param>
        public static void ComputePointsFromTop(double controlWidth, double controlHeight, double x, double y,
            double r1, double r2, CornerOrigin fromCorner,
            out Point startPoint, out Point endPoint)
        {
            var m = -x / y;
            var xb = -m;

            var x1 = (x) / (1 - m * xb);
            var y1 = xb * x1;
            var r = Math.Sqrt(x1 * x1 + y1 * y1);
            double x2, y2;
            // Unlike ComputePoints, the end point moves inward toward the corner by r1 + r2. With
            // the same numbers it is (0.96, 0.72).
            x2 = x1 - x1 * (r1 + r2) / r;
            y2 = y1 - y1 * (r1 + r2) / r;

            switch (fromCorner)
            {
                case CornerOrigin.TopRight:
                    {
                        x1 = controlWidth - x1;
                        x2 = controlWidth - x2;
                    }
                    break;
                case CornerOrigin.BottomLeft:
                    {
                        y1 = controlHeight - y1;
                        y2 = controlHeight - y2;
                    }
                    break;
                case CornerOrigin.BottomRight:
                    {
                        x1 = controlWidth - x1;
                        x2 = controlWidth - x2;
                        y1 = controlHeight - y1;
                        y2 = controlHeight - y2;
                    }
                    break;
                default:
                    {
                        break;
                    }
            }

            startPoint = new Point(x1 / controlWidth, y1 / controlHeight);
            endPoint = new Point(x2 / controlWidth, y2 / controlHeight);
        }
    }
}
