/*
 * Drives the EditShapeFile form end to end. It reads the form's private map, toolbar, buttons,
 * labels and checkbox through reflection, and calls the map's protected mouse handlers and the
 * toolbar's protected click handler with made-up events. Longitude and latitude are turned into
 * client pixels from the map's current extent, so each gesture lands where a user's would. Every
 * file in the sample folder is saved before the form opens the layer. Dispose then deletes files
 * that appeared and rewrites the saved bytes, so a commit cannot leak into the next test. Parallel
 * runs are disabled because all tests share that folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MapSuite;
using MapSuite.PocketPCEdition;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using SampleApps;
using Xunit;
using Point = System.Drawing.Point;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EditShapeFileTests
{
    // Drives the form as a user does; each test puts the sample files in the output folder back.
    public class EditShapeFileTests : IDisposable
    {
        private static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleData", "USA", "Texas");
        private static readonly string ShapeFile = Path.Combine(Folder, "texascounties.shp");
        /// <summary>
        /// Field initializers run in textual order, so this snapshot is read before the form on the
        /// next line is constructed.
        /// </summary>
        private readonly Dictionary<string, byte[]> files = Directory.GetFiles(Folder).ToDictionary(f => f, File.ReadAllBytes);
        private readonly EditShapeFile form = new EditShapeFile();
        private readonly Map map;
        private readonly ToolBar toolBar;

        public EditShapeFileTests()
        {
            // The tests read the map's layer and extent right after this, so the form is shown
            // before any field is fetched.
            form.Show();
            map = Field<Map>("map1");
            toolBar = Field<ToolBar>("toolBar1");
        }

        public void Dispose()
        {
            form.Dispose();
            // Files written during the test that were not in the snapshot are removed first, then
            // every snapshotted file is restored byte for byte.
            foreach (string file in Directory.GetFiles(Folder).Where(f => !files.ContainsKey(f))) File.Delete(file);
            foreach (var file in files) File.WriteAllBytes(file.Key, file.Value);
        }

        /// <summary>
        /// GetField gives null for a misspelt name, which then fails here as a
        /// NullReferenceException rather than a clear message.
        /// </summary>
        private T Field<T>(string name) =>
            (T)typeof(EditShapeFile).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>
        /// The lookup uses the target's runtime type, so protected handlers inherited from Control
        /// and ToolBar are found and invoked as if the framework had raised them.
        /// </summary>
        private static void Call(object target, string method, EventArgs e) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { e });

        /// <summary>
        /// Inverse of the map's pixel-to-map conversion. For example, with an extent starting at X
        /// -101, 4 units wide, and a client 400 pixels wide, longitude -100 gives pixel 100.
        /// Rounding shifts a point by up to half a pixel, which AssertRectangle's tolerance
        /// absorbs.
        /// </summary>
        private Point At(double longitude, double latitude) => new Point(
            (int)Math.Round((longitude - map.CurrentExtent.UpperLeftPoint.X) / map.CurrentExtent.Width * map.ClientSize.Width),
            (int)Math.Round((map.CurrentExtent.UpperLeftPoint.Y - latitude) / map.CurrentExtent.Height * map.ClientSize.Height));

        /// <summary>
        /// Clicks of 2 stands for a double-click, which the map takes as the end of a tracked
        /// polygon.
        /// </summary>
        private void Mouse(string method, Point at, int clicks = 1) =>
            Call(map, method, new MouseEventArgs(MouseButtons.Left, clicks, at.X, at.Y, 0));

        /// <summary>
        /// A press and release at the same point is a plain click; at different points it is a drag
        /// that spans a shape.
        /// </summary>
        private void Drag(Point from, Point to)
        {
            Mouse("OnMouseDown", from);
            Mouse("OnMouseUp", to);
        }

        /// <summary>
        /// First throws if no button has this tooltip, so a renamed button fails the test here.
        /// </summary>
        private void Tool(string toolTipText) => Call(toolBar, "OnButtonClick", new ToolBarButtonClickEventArgs(
            toolBar.Buttons.Cast<ToolBarButton>().First(button => button.ToolTipText == toolTipText)));

        private void Click(string button) => Field<Button>(button).PerformClick();

        private void Select(double longitude, double latitude)
        {
            Tool("Selection");
            Drag(At(longitude, latitude), At(longitude, latitude));
        }

        private Layer Layer => map.Layers[0];

        [Fact]
        public void LoadShowsTheSampleCounties()
        {
            Assert.Single(map.Layers);
            // The layer must hold exactly the records a direct read of the file gives, six in the
            // sample data.
            Assert.Equal(Shapefile.ReadAllFeatures(ShapeFile).Length, Layer.Records.Count);
            Assert.Equal(6, Layer.Records.Count);
        }

        [Fact]
        public void EachToolButtonPushesOnlyItselfAndSetsItsMode()
        {
            // Order matches the toolbar's button indexes 0 to 4; after each click only button i
            // may be pushed.
            var modes = new[] { ModeType.TrackCircle, ModeType.TrackEllipse, ModeType.TrackRectangle, ModeType.TrackPolygon, ModeType.Select };
            for (int i = 0; i < modes.Length; i++)
            {
                Tool(toolBar.Buttons[i].ToolTipText);
                Assert.Equal(modes[i], map.Mode);
                Assert.Equal(new[] { i }, Enumerable.Range(0, 5).Where(b => toolBar.Buttons[b].Pushed));
            }
        }

        [Fact]
        public void SelectionClickShowsTheCountyAndAClickBesideClearsIt()
        {
            // A point inside county record 5 must fill the label and add one red highlight whose
            // geometry is that record's, Records[4] since record n sits at n - 1.
            Select(-98.8, 28.0);
            Assert.Equal("5", Field<Label>("lblRecordNumber").Text);
            Assert.Equal(Color.Red, map.MapShapes.Single().Symbol.Brush.Color);
            Assert.True(map.MapShapes[0].Shape.Geometry.EqualsExact(Layer.Records[4].Geometry));

            // A point outside every county must clear the label, the highlight and the layer's own
            // selection.
            Select(-99.4, 28.0);
            Assert.Equal("", Field<Label>("lblRecordNumber").Text);
            Assert.Empty(map.MapShapes);
            Assert.Empty(Layer.Selection);
        }

        [Fact]
        public void ATrackWithoutAnAreaChangesNothing()
        {
            Click("btnBeginEdit");
            Field<CheckBox>("chkBoxNewRecord").Checked = true;
            // A press and release at one point spans no area, so no record may be added for any of
            // the three tools.
            foreach (string tool in new[] { "Draw Circle", "Draw Ellipse", "Draw Rectangle" })
            {
                Tool(tool);
                Drag(At(-100, 26.5), At(-100, 26.5));
            }
            Tool("Draw Polygon");
            Mouse("OnMouseDown", At(-100, 26.5));
            Mouse("OnMouseDown", At(-99, 26.5));
            // Two vertices plus the closing point make a ring of three coordinates, not more than
            // three, so the map reports no shape.
            Mouse("OnMouseDown", At(-99, 26.5), 2);
            Assert.Equal(6, Layer.Records.Count);
        }

        [Fact]
        public void BeginEditShowsEditing()
        {
            Click("btnBeginEdit");
            Assert.True(Field<Label>("lblEdit").Visible);
        }

        [Fact]
        public void ADrawnRectangleIsCommittedAsANewRecord()
        {
            Click("btnBeginEdit");
            Field<CheckBox>("chkBoxNewRecord").Checked = true;
            Tool("Draw Rectangle");
            // With new-record checked, the drawn rectangle must be appended as the seventh record
            // and survive the commit to disk.
            Drag(At(-100, 27), At(-99, 26.2));
            Click("btnCommitEdit");

            var records = Shapefile.ReadAllFeatures(ShapeFile);
            Assert.Equal(7, records.Length);
            AssertRectangle(records[6].Geometry, -100, 27, -99, 26.2);
            Assert.False(Field<Label>("lblEdit").Visible);
        }

        [Fact]
        public void ADrawingReplacesTheSelectedCounty()
        {
            Click("btnBeginEdit");
            // With new-record unchecked, the selected county's shape is replaced in place. The
            // count stays six, and record 2 keeps its attributes with the new geometry.
            Select(-98.8, 29);
            Tool("Draw Rectangle");
            Drag(At(-99, 27), At(-98, 26.2));
            Click("btnCommitEdit");

            var records = Shapefile.ReadAllFeatures(ShapeFile);
            Assert.Equal(6, records.Length);
            AssertRectangle(records[1].Geometry, -99, 27, -98, 26.2);
            Assert.Equal("Wilson", records[1].Attributes["NAME"]);
            Assert.Empty(map.MapShapes);
        }

        [Fact]
        public void RollbackDropsTheDrawnShape()
        {
            Click("btnBeginEdit");
            Field<CheckBox>("chkBoxNewRecord").Checked = true;
            Tool("Draw Ellipse");
            Drag(At(-100, 27), At(-99, 26.2));
            Click("btnRollbackEdit");

            // Rollback must leave the shape file unchanged on disk, and a click inside the dropped
            // ellipse must find no record.
            Assert.Equal(files[ShapeFile], File.ReadAllBytes(ShapeFile));
            Assert.False(Field<Label>("lblEdit").Visible);
            Select(-99.5, 26.6);
            Assert.Equal("", Field<Label>("lblRecordNumber").Text);
        }

        [Fact]
        public void AnUncheckedDrawingWithNoCountySelectedChangesNothing()
        {
            Click("btnBeginEdit");
            Tool("Draw Circle");
            // Unchecked with nothing selected, the drawing has nothing to replace, so the records
            // in memory must still match the file.
            Drag(At(-100, 27), At(-99, 27));
            Assert.Equal(6, Layer.Records.Count);
            Assert.True(Layer.Records.Zip(Shapefile.ReadAllFeatures(ShapeFile), (a, b) => a.Geometry.EqualsExact(b.Geometry)).All(same => same));
        }

        /// <summary>
        /// The area equals the bounding box's area only when the shape fills it, as an axis-aligned
        /// rectangle does. Each side must then lie within 0.05 degree of the requested edge.
        /// </summary>
        private static void AssertRectangle(NetTopologySuite.Geometries.Geometry geometry, double west, double north, double east, double south)
        {
            Envelope envelope = geometry.EnvelopeInternal;
            Assert.Equal(envelope.Area, geometry.Area, 6);
            foreach (var (actual, expected) in new[] { (envelope.MinX, west), (envelope.MaxY, north), (envelope.MaxX, east), (envelope.MinY, south) })
                Assert.InRange(actual, expected - 0.05, expected + 0.05);
        }
    }
}
