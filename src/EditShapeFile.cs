/*
 * Shows the Texas counties shapefile on a Pocket PC map and lets the user edit its records. The
 * toolbar switches the map between shape-tracking modes and selection. Selecting a feature stores
 * its record number in a label and highlights it with a red overlay. When a tracked shape
 * finishes, it is either appended as a new record (checkbox ticked) or replaces the record whose
 * number the label holds. Begin, commit and rollback go through the layer, and every handler works
 * on Layers[0], which LoadTexasLayer fills at form load.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MapSuite.PocketPCEdition;
using MapSuite;
using MapSuite.Geometry;

namespace SampleApps
{
    public class EditShapeFile : System.Windows.Forms.Form
    {
        #region Fields

        /// <summary>
        /// Relative to AppPath, which already ends in a backslash, so the joined path becomes
        /// ...\SampleData\USA\Texas\texascounties.shp.
        /// </summary>
        private const string STR_POLY = @"USA\Texas\texascounties.shp";

        private System.ComponentModel.IContainer components;
        private MapSuite.PocketPCEdition.Map map1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.ToolBarButton toolBarButton3;
        private System.Windows.Forms.ToolBarButton toolBarButton4;
        private System.Windows.Forms.ToolBarButton toolBarButton5;
        private System.Windows.Forms.ToolBarButton toolBarButton6;
        private System.Windows.Forms.Button btnBeginEdit;
        private System.Windows.Forms.Button btnCommitEdit;
        private System.Windows.Forms.Button btnRollbackEdit;
        private System.Windows.Forms.Label lblEdit;
        private System.Windows.Forms.ToolBarButton toolBarButton7;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblRecordNumber;
        private System.Windows.Forms.CheckBox chkBoxNewRecord;

        /// <summary>
        /// Corners of the starting view in decimal degrees, with x as longitude and y as latitude:
        /// upper-left (-101.3085, 30.6432), lower-right (-95.9229, 25.741).
        /// </summary>
        private PointR ulPoint;
        private PointR lrPoint;
        /// <summary>
        /// Built in the constructor and applied as the map's CurrentExtent when the form loads.
        /// </summary>
        private RectangleR mFullExtent;
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        #region Windows Form Designer generated code
        /// <summary>
        /// Wires the toolbar, the three edit buttons, the map's FinishedTrackShape and
        /// SelectFeatures events, and Load. The ToolTipText strings set here are matched literally
        /// in toolBar1_ButtonClick, so renaming a tooltip silently breaks its mode switch.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditShapeFile));
            this.imageList1 = new System.Windows.Forms.ImageList();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton5 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton6 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton7 = new System.Windows.Forms.ToolBarButton();
            this.btnBeginEdit = new System.Windows.Forms.Button();
            this.btnCommitEdit = new System.Windows.Forms.Button();
            this.btnRollbackEdit = new System.Windows.Forms.Button();
            this.lblEdit = new System.Windows.Forms.Label();
            this.map1 = new MapSuite.PocketPCEdition.Map();
            this.label1 = new System.Windows.Forms.Label();
            this.lblRecordNumber = new System.Windows.Forms.Label();
            this.chkBoxNewRecord = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.Images.Clear();
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            this.imageList1.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource4"))));
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.Add(this.toolBarButton3);
            this.toolBar1.Buttons.Add(this.toolBarButton4);
            this.toolBar1.Buttons.Add(this.toolBarButton5);
            this.toolBar1.Buttons.Add(this.toolBarButton6);
            this.toolBar1.Buttons.Add(this.toolBarButton7);
            this.toolBar1.ImageList = this.imageList1;
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // toolBarButton3
            // 
            this.toolBarButton3.ImageIndex = 0;
            this.toolBarButton3.ToolTipText = "Draw Circle";
            // 
            // toolBarButton4
            // 
            this.toolBarButton4.ImageIndex = 1;
            this.toolBarButton4.ToolTipText = "Draw Ellipse";
            // 
            // toolBarButton5
            // 
            this.toolBarButton5.ImageIndex = 2;
            this.toolBarButton5.ToolTipText = "Draw Rectangle";
            // 
            // toolBarButton6
            // 
            this.toolBarButton6.ImageIndex = 3;
            this.toolBarButton6.ToolTipText = "Draw Polygon";
            // 
            // toolBarButton7
            // 
            this.toolBarButton7.ImageIndex = 4;
            this.toolBarButton7.ToolTipText = "Selection";
            // 
            // btnBeginEdit
            // 
            this.btnBeginEdit.Location = new System.Drawing.Point(3, 171);
            this.btnBeginEdit.Name = "btnBeginEdit";
            this.btnBeginEdit.Size = new System.Drawing.Size(92, 20);
            this.btnBeginEdit.TabIndex = 2;
            this.btnBeginEdit.Text = "BeginEdit";
            this.btnBeginEdit.Click += new System.EventHandler(this.btnBeginEdit_Click);
            // 
            // btnCommitEdit
            // 
            this.btnCommitEdit.Location = new System.Drawing.Point(137, 171);
            this.btnCommitEdit.Name = "btnCommitEdit";
            this.btnCommitEdit.Size = new System.Drawing.Size(92, 20);
            this.btnCommitEdit.TabIndex = 3;
            this.btnCommitEdit.Text = "CommitEdit";
            this.btnCommitEdit.Click += new System.EventHandler(this.btnCommitEdit_Click);
            // 
            // btnRollbackEdit
            // 
            this.btnRollbackEdit.Location = new System.Drawing.Point(137, 205);
            this.btnRollbackEdit.Name = "btnRollbackEdit";
            this.btnRollbackEdit.Size = new System.Drawing.Size(96, 20);
            this.btnRollbackEdit.TabIndex = 4;
            this.btnRollbackEdit.Text = "RollBackEdit";
            this.btnRollbackEdit.Click += new System.EventHandler(this.btnRollbackEdit_Click);
            // 
            // lblEdit
            // 
            this.lblEdit.Font = new System.Drawing.Font("Tahoma", 13F, System.Drawing.FontStyle.Regular);
            this.lblEdit.ForeColor = System.Drawing.Color.Red;
            this.lblEdit.Location = new System.Drawing.Point(137, 242);
            this.lblEdit.Name = "lblEdit";
            this.lblEdit.Size = new System.Drawing.Size(100, 20);
            this.lblEdit.Text = "Editing";
            this.lblEdit.Visible = false;
            // 
            // map1
            // 
            this.map1.Location = new System.Drawing.Point(0, 0);
            this.map1.Name = "map1";
            this.map1.Size = new System.Drawing.Size(240, 165);
            this.map1.TabIndex = 0;
            this.map1.FinishedTrackShape += new MapSuite.PocketPCEdition.Map.FinishedTrackShapeEventHandler(this.map1_FinishedTrackShape);
            this.map1.SelectFeatures += new MapSuite.PocketPCEdition.Map.SelectFeaturesEventHandler(this.map1_SelectFeatures);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 205);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 20);
            this.label1.Text = "RecordNumber:";
            // 
            // lblRecordNumber
            // 
            this.lblRecordNumber.Location = new System.Drawing.Point(3, 225);
            this.lblRecordNumber.Name = "lblRecordNumber";
            this.lblRecordNumber.Size = new System.Drawing.Size(92, 17);
			// 
			// chkBoxNewRecord
			// 
			this.chkBoxNewRecord.Location = new System.Drawing.Point(0, 242);
			this.chkBoxNewRecord.Name = "chkBoxNewRecord";
			this.chkBoxNewRecord.Size = new System.Drawing.Size(131, 20);
			this.chkBoxNewRecord.TabIndex = 6;
			this.chkBoxNewRecord.Text = "AddNewRecord";

            // 
            // EditShapeFile
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.chkBoxNewRecord);
            this.Controls.Add(this.lblRecordNumber);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblEdit);
            this.Controls.Add(this.btnRollbackEdit);
            this.Controls.Add(this.btnCommitEdit);
            this.Controls.Add(this.btnBeginEdit);
            this.Controls.Add(this.toolBar1);
            this.Controls.Add(this.map1);
            this.Name = "EditShapeFile";
            this.Text = "EditShapeFileApp";
            this.Load += new System.EventHandler(this.EditShapeFile_Load);

            this.ResumeLayout(false);
        }		
		#endregion

        #region public Method
        /// <summary>
        /// constructor
        /// </summary>
        public EditShapeFile()
        {
            // required function : create form element
            InitializeComponent();
            //initialize value of pointR, rectangleR
            ulPoint = new PointR(-101.3085, 30.6432);
            lrPoint = new PointR(-95.9229, 25.741);
            // Built before Load fires, so EditShapeFile_Load can assign it to the map.
            mFullExtent = new RectangleR(ulPoint, lrPoint);
        }
        #endregion

        #region Implementation
        /// <summary>
        /// initialize control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditShapeFile_Load(object sender, System.EventArgs e)
        {
            // set cursor type
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            //Set MapUnit
            map1.MapUnit = MapLengthUnits.DecimalDegree;

            // add a spacial layer to layers collection
            LoadTexasLayer();

            //Set FullExtent
            map1.CurrentExtent = mFullExtent;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// CodeBase gives the assembly's location and GetDirectoryName strips the file name, so the
        /// result is the application folder plus "\SampleData\".
        /// </summary>
        public string AppPath
        {
            get
            {
                // get startup path of this appilcation
                string tmpPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
                tmpPath += "\\SampleData\\";
                return tmpPath;
            }
        }

        private void btnBeginEdit_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Any failure is shown in a message box. The finally block sets the label from the
                // layer's actual Editing flag, so it stays correct whether or not the call
                // succeeded.
                map1.Layers[0].BeginEdit();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                //Check Edit Mode
                lblEdit.Visible = map1.Layers[0].Editing;
            }
        }

        private void btnCommitEdit_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The wait cursor is restored in the finally block, even if the commit throws.
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                
                map1.Layers[0].CommitEdit();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                //Check Edit Mode
                lblEdit.Visible = map1.Layers[0].Editing;

                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
        }

        private void btnRollbackEdit_Click(object sender, System.EventArgs e)
        {
            try
            {
                map1.Layers[0].RollbackEdit();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Redraws the map so any discarded edits disappear from view.
                map1.Refresh();
                
                //Check Edit Mode
                lblEdit.Visible = map1.Layers[0].Editing;
            }
        }
        
        /// <summary>
        /// Load TX layer with gray border and light fillpattern
        /// </summary>
        private void LoadTexasLayer()
        {
            Layer layer = new Layer((AppPath + STR_POLY));
            // Makes the threshold range below be measured in map units, which are decimal degrees
            // here.
            layer.ThresholdUnit = ThresholdUnits.MapUnit;

            //create threshold
            Threshold threshold = new Threshold(Double.MaxValue, 0.0);
            //set symbol of thershold
            XrossOne.Drawing.PenX pen = new XrossOne.Drawing.PenX(System.Drawing.Color.Gray);
            // Light pink fill with a gray outline for every county.
            System.Drawing.Color color = Color.FromArgb(224, 201, 208);
            XrossOne.Drawing.SolidBrushX brush = new XrossOne.Drawing.SolidBrushX(color);
            AreaSymbol symbol = new AreaSymbol(pen, brush);
            SymbolRenderer symbolRenderer = new SymbolRenderer(symbol);
            threshold.SymbolRenderers.Add(symbolRenderer);

            layer.Thresholds.Add(threshold);

            // build spacial index
            layer.BuildIndex(true);

            // add the layer to layers collection
            map1.Layers.Add(layer);
        }

        private void map1_FinishedTrackShape(MapSuite.Geometry.BaseShape baseShp)
        {
            // A null shape is ignored, so nothing is added, updated or refreshed.
            if (baseShp == null) return;
            
            try
            {
                Layer layer = map1.Layers[0];

                // When the box is ticked the shape becomes a new record. Otherwise it replaces the
                // record last selected.
                if (chkBoxNewRecord.Checked)
                {
                    //AddShape;
                    layer.AddShape(baseShp);
                }
                else
                {
                    //Select text of recordnumber
                    if (lblRecordNumber.Text != "")
                    {
                        // The label is filled only by map1_SelectFeatures from a RecordNumber. A
                        // non-numeric value would throw here and be reported by the catch below.
                        // The label is not cleared afterward, so the next finished shape updates
                        // the same record again.
                        int num = Convert.ToInt32(lblRecordNumber.Text);

                        //Update Shape
                        layer.UpdateShape(num, baseShp);
                    
                        //Delete selected Shape
                        map1.MapShapes.Clear();
                    }
                }

                //Refresh Map
                map1.Refresh();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Clears any earlier highlight first, so at most one overlay is shown. When several
        /// features are selected, only the first one is used.
        /// </summary>
        private void map1_SelectFeatures(FeatureInfo[] FeatureInfos)
        {
            Layer layer = map1.Layers[0];

            //select existing feature
            //Check mapshape collection
            if (map1.MapShapes.Count > 0)
            {                
                //Delete selected Shape
                map1.MapShapes.Clear();
            }
            
            //selected feature cintains selected items.
            if (FeatureInfos != null)
            {
                //set RecordNumber
                lblRecordNumber.Text = FeatureInfos[0].RecordNumber.ToString();

                //Add selected Feature to MapShapes
                AddAreaMapShp(FeatureInfos[0]);
                
            }
            else
            {
                //selected feature is null
                lblRecordNumber.Text = "";
                // A null result means nothing was hit. Clearing the label stops the next finished
                // shape from updating a stale record.
                layer.Deselects();
            }

            //Refresh Map
            map1.Refresh();

        }

        private void AddAreaMapShp(FeatureInfo featureInfo)
        {
            // Treats the feature's shape as an area shape, which matches the polygon layer loaded
            // here.
            BaseAreaShape tmpshp = (BaseAreaShape)featureInfo.Shape;
            XrossOne.Drawing.PenX pen = new XrossOne.Drawing.PenX(System.Drawing.Color.Black);
            XrossOne.Drawing.SolidBrushX brush = new XrossOne.Drawing.SolidBrushX(System.Drawing.Color.Red);
            AreaSymbol symbol = new AreaSymbol(pen, brush);
            // A black-outlined red overlay drawn over the layer, marking the current selection.
            AreaMapShape areampshp = new AreaMapShape(tmpshp, symbol);

            map1.MapShapes.Add(areampshp);
        }

        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Unpushes every button first, so only the one chosen below shows as pushed.
            foreach (ToolBarButton button in toolBar1.Buttons)
            {
                button.Pushed = false;
            }

            // Buttons[0..4] follow the order they were added in InitializeComponent. If a tooltip
            // matches no case, every button stays unpushed and the map mode is left unchanged.
            switch (e.Button.ToolTipText)
            {
                case "Draw Circle":
                    toolBar1.Buttons[0].Pushed = true;
                    map1.Mode = ModeType.TrackCircle;
                    break;
                case "Draw Ellipse":
                    toolBar1.Buttons[1].Pushed = true;
                    map1.Mode = ModeType.TrackEllipse;
                    break;
                case "Draw Rectangle":
                    toolBar1.Buttons[2].Pushed = true;
                    map1.Mode = ModeType.TrackRectangle;
                    break;
                case "Draw Polygon":
                    toolBar1.Buttons[3].Pushed = true;
                    map1.Mode = ModeType.TrackPolygon;
                    break;
                case "Selection":
                    toolBar1.Buttons[4].Pushed = true;
                    map1.Mode = ModeType.Select;
                    break;
            }
        }
        #endregion Implementation
    }
}
