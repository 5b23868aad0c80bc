// Stand-in for the map library's layer and its symbols: the records of one shape file, read and
// written back through NetTopologySuite, with a spatial index, a selection and an edit session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MapSuite.Geometry;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.Index.Strtree;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using XrossOne.Drawing;

namespace MapSuite
{
    public enum MapLengthUnits { DecimalDegree }

    public enum ThresholdUnits { MapUnit }

    public class Layer
    {
        private readonly string path;
        private readonly ShapefileWriterOptions options;
        private List<IFeature> recordsAtBeginEdit;
        private STRtree<int> index;

        // Record number n is Records[n - 1], in file order.
        internal List<IFeature> Records { get; private set; }
        internal List<int> Selection { get; private set; } = new List<int>();

        public ThresholdUnits ThresholdUnit { get; set; }
        public List<Threshold> Thresholds { get; } = new List<Threshold>();
        public bool Editing { get; private set; }

        public Layer(string shapeFile)
        {
            // The form passes its exe's CodeBase folder with backslashes: file:/.../net48\SampleData\...
            path = (shapeFile.StartsWith("file:") ? shapeFile.Substring(5) : shapeFile).Replace('\\', Path.DirectorySeparatorChar);
            using (var reader = Shapefile.OpenRead(path))
            {
                options = new ShapefileWriterOptions(reader);
                Records = new List<IFeature>(reader);
            }
        }

        public void BuildIndex(bool rebuild)
        {
            if (index != null && !rebuild) return;
            index = new STRtree<int>();
            for (int i = 0; i < Records.Count; i++) index.Insert(Records[i].Geometry.EnvelopeInternal, i + 1);
            index.Build();
        }

        // Selects the records whose shape holds the point; without an index nothing is found.
        internal FeatureInfo[] Select(Coordinate point)
        {
            var target = new Point(point);
            Selection = index == null ? new List<int>() : index.Query(new Envelope(point))
                .Where(n => Records[n - 1].Geometry.Covers(target)).OrderBy(n => n).ToList();
            return Selection.Select(n => new FeatureInfo(n, Records[n - 1].Geometry is IPolygonal
                ? new BaseAreaShape(Records[n - 1].Geometry) : new BaseShape(Records[n - 1].Geometry))).ToArray();
        }

        public void Deselects() { Selection.Clear(); }

        public void BeginEdit()
        {
            if (Editing) throw new InvalidOperationException("The layer is already being edited.");
            recordsAtBeginEdit = new List<IFeature>(Records);
            Editing = true;
        }

        public void AddShape(BaseShape shape)
        {
            CheckEditing();
            Records.Add(new Feature(shape.Geometry, new AttributesTable()));
            BuildIndex(true);
        }

        public void UpdateShape(int recordNumber, BaseShape shape)
        {
            CheckEditing();
            if (recordNumber < 1 || recordNumber > Records.Count) throw new ArgumentException("The layer has no record " + recordNumber + ".");
            Records[recordNumber - 1] = new Feature(shape.Geometry, Records[recordNumber - 1].Attributes);
            BuildIndex(true);
        }

        public void CommitEdit()
        {
            CheckEditing();
            using (var writer = Shapefile.OpenWrite(path, options)) writer.Write(Records);
            Editing = false;
        }

        public void RollbackEdit()
        {
            CheckEditing();
            Records = recordsAtBeginEdit;
            Editing = false;
            BuildIndex(true);
        }

        private void CheckEditing()
        {
            if (!Editing) throw new InvalidOperationException("The layer is not being edited; click BeginEdit first.");
        }
    }

    public class Threshold
    {
        public double Max { get; }
        public double Min { get; }
        public List<SymbolRenderer> SymbolRenderers { get; } = new List<SymbolRenderer>();

        public Threshold(double max, double min) { Max = max; Min = min; }
    }

    public class SymbolRenderer
    {
        public AreaSymbol Symbol { get; }

        public SymbolRenderer(AreaSymbol symbol) { Symbol = symbol; }
    }

    public class AreaSymbol
    {
        public PenX Pen { get; }
        public SolidBrushX Brush { get; }

        public AreaSymbol(PenX pen, SolidBrushX brush) { Pen = pen; Brush = brush; }
    }

    public class FeatureInfo
    {
        public int RecordNumber { get; }
        public BaseShape Shape { get; }

        public FeatureInfo(int recordNumber, BaseShape shape) { RecordNumber = recordNumber; Shape = shape; }
    }

    public class AreaMapShape
    {
        public BaseAreaShape Shape { get; }
        public AreaSymbol Symbol { get; }

        public AreaMapShape(BaseAreaShape shape, AreaSymbol symbol) { Shape = shape; Symbol = symbol; }
    }
}
