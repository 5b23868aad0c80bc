// Stand-in for the map library's geometry: points and rectangles in map units (longitude,
// latitude), and shapes that hold a NetTopologySuite geometry.
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace MapSuite.Geometry
{
    public class PointR
    {
        public double X { get; }
        public double Y { get; }

        public PointR(double x, double y) { X = x; Y = y; }
    }

    public class RectangleR
    {
        public PointR UpperLeftPoint { get; }
        public PointR LowerRightPoint { get; }
        public double Width => LowerRightPoint.X - UpperLeftPoint.X;
        public double Height => UpperLeftPoint.Y - LowerRightPoint.Y;

        public RectangleR(PointR upperLeftPoint, PointR lowerRightPoint)
        {
            UpperLeftPoint = upperLeftPoint;
            LowerRightPoint = lowerRightPoint;
        }
    }

    public class BaseShape
    {
        public NtsGeometry Geometry { get; }

        public BaseShape(NtsGeometry geometry) { Geometry = geometry; }
    }

    public class BaseAreaShape : BaseShape
    {
        public BaseAreaShape(NtsGeometry geometry) : base(geometry) { }
    }
}
