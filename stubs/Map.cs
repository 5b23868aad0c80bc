// Stand-in for the map library's map control: draws its layers and map shapes through the current
// extent, and with the mouse tracks shapes or selects records as its Mode says.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MapSuite.Geometry;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.Utilities;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace MapSuite.PocketPCEdition
{
    public enum ModeType { Select, TrackCircle, TrackEllipse, TrackRectangle, TrackPolygon }

    public class Map : Control
    {
        private Coordinate pressed;
        private readonly List<Coordinate> polygon = new List<Coordinate>();

        public delegate void FinishedTrackShapeEventHandler(BaseShape baseShp);
        public delegate void SelectFeaturesEventHandler(FeatureInfo[] featureInfos);

        public event FinishedTrackShapeEventHandler FinishedTrackShape;
        public event SelectFeaturesEventHandler SelectFeatures;

        public MapLengthUnits MapUnit { get; set; }
        public RectangleR CurrentExtent { get; set; }
        public ModeType Mode { get; set; }
        public List<Layer> Layers { get; } = new List<Layer>();
        public List<AreaMapShape> MapShapes { get; } = new List<AreaMapShape>();

        private Coordinate ToMap(System.Drawing.Point p) => new Coordinate(
            CurrentExtent.UpperLeftPoint.X + p.X * CurrentExtent.Width / ClientSize.Width,
            CurrentExtent.UpperLeftPoint.Y - p.Y * CurrentExtent.Height / ClientSize.Height);

        private PointF ToScreen(Coordinate c) => new PointF(
            (float)((c.X - CurrentExtent.UpperLeftPoint.X) * ClientSize.Width / CurrentExtent.Width),
            (float)((CurrentExtent.UpperLeftPoint.Y - c.Y) * ClientSize.Height / CurrentExtent.Height));

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (CurrentExtent == null) return;
            // A threshold is in force when its min..max holds the extent's width in the map's unit.
            double width = CurrentExtent.Width;
            foreach (Layer layer in Layers)
                foreach (Threshold threshold in layer.Thresholds.Where(t => t.Min <= width && width <= t.Max))
                    foreach (SymbolRenderer renderer in threshold.SymbolRenderers)
                        foreach (IFeature record in layer.Records)
                            Draw(e.Graphics, record.Geometry, renderer.Symbol);
            foreach (AreaMapShape shape in MapShapes) Draw(e.Graphics, shape.Shape.Geometry, shape.Symbol);
            if (polygon.Count > 1) e.Graphics.DrawLines(Pens.Black, polygon.Select(ToScreen).ToArray());
        }

        private void Draw(Graphics graphics, NtsGeometry geometry, AreaSymbol symbol)
        {
            using (var brush = new SolidBrush(symbol.Brush.Color))
            using (var pen = new Pen(symbol.Pen.Color))
                for (int i = 0; i < geometry.NumGeometries; i++)
                {
                    PointF[] ring = ((Polygon)geometry.GetGeometryN(i)).ExteriorRing.Coordinates.Select(ToScreen).ToArray();
                    graphics.FillPolygon(brush, ring);
                    graphics.DrawPolygon(pen, ring);
                }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            pressed = ToMap(e.Location);
            if (Mode != ModeType.TrackPolygon) return;
            if (e.Clicks < 2)
            {
                polygon.Add(pressed);
                Invalidate();
                return;
            }
            // A double-click ends the polygon; its first click has added the last vertex.
            Coordinate[] ring = polygon.Concat(polygon.Take(1)).ToArray();
            polygon.Clear();
            FinishedTrackShape?.Invoke(ring.Length > 3 ? new BaseAreaShape(new GeometryFactory().CreatePolygon(ring)) : null);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (pressed == null || Mode == ModeType.TrackPolygon) return;
            Coordinate released = ToMap(e.Location);
            if (Mode == ModeType.Select)
            {
                FeatureInfo[] found = Layers.SelectMany(layer => layer.Select(released)).ToArray();
                SelectFeatures?.Invoke(found.Length > 0 ? found : null);
                return;
            }
            if (released.Equals2D(pressed))
            {
                FinishedTrackShape?.Invoke(null);
                return;
            }
            var shapes = new GeometricShapeFactory();
            if (Mode == ModeType.TrackCircle)
            {
                shapes.Centre = pressed;
                shapes.Size = 2 * pressed.Distance(released);
            }
            else shapes.Envelope = new Envelope(pressed, released);
            Polygon shape = Mode == ModeType.TrackCircle ? shapes.CreateCircle()
                : Mode == ModeType.TrackEllipse ? shapes.CreateEllipse() : shapes.CreateRectangle();
            FinishedTrackShape?.Invoke(new BaseAreaShape(shape));
        }
    }
}
