/*
 * Shows a SerDes lane's eye on three screens that differ only in the title they pass to one shared
 * base. On a device, the base fills the station and lane lists, and Capture reads one 8-bit
 * opening per phase step through AHB. Off-line it hides those controls and loads the eye from the
 * list it was given. CaptureEye and OpenEyeDiagram set the same fields: the ids, station, lane and
 * the opening array. UpdateInfo, the Paint handler and DumpData then read those fields. Each of
 * them treats a null opening as "no eye yet".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

using PdeDeviceLib;
using PdeManager;
using PdeUtilities;

namespace EvriDex
{
    /// <summary>
    /// The "View SerDes Eye Pattern" screen (the SerDes of the Deneb, Altair and other families
    /// that the Sirius and Scout screens do not cover).
    /// </summary>
    public class PecSerDesEyePatternControl : PecEyePatternControlBase
    {
        /// <summary>
        /// Adds nothing to the base; the Sirius and Scout screens below likewise differ only in the
        /// title shown in the header.
        /// </summary>
        public PecSerDesEyePatternControl(PdeDeviceKey deviceKey, PdeDeviceAccessMode mode, List<object> eyeData)
            : base(deviceKey, mode, eyeData, "SerDes Eye Pattern")
        {
        }
    }

    /// <summary>
    /// The "View SerDes Eye Pattern" screen of the Sirius family.
    /// </summary>
    public class PecSiriusSerDesEyePatternControl : PecEyePatternControlBase
    {
        public PecSiriusSerDesEyePatternControl(PdeDeviceKey deviceKey, PdeDeviceAccessMode mode, List<object> eyeData)
            : base(deviceKey, mode, eyeData, "Sirius SerDes Eye Pattern")
        {
        }
    }

    /// <summary>
    /// The "View SerDes Eye Pattern" screen of the Cygnus and Draco 2 (Scout) families.
    /// </summary>
    public class PecScoutSerdesEyeForm : PecEyePatternControlBase
    {
        public PecScoutSerdesEyeForm(PdeDeviceKey deviceKey, PdeDeviceAccessMode mode, List<object> eyeData)
            : base(deviceKey, mode, eyeData, "Scout SerDes Eye Pattern")
        {
        }
    }

    /// <summary>
    /// What the SerDes eye pattern screens share. On a device (REMOTE) the user picks a station
    /// and a lane and Capture reads the lane's eye: the vertical opening at each of the 32 phase
    /// steps, AHB registers 80h..9Fh of the lane's module (quad = lane / 4, module 1 + lane % 4;
    /// module 0 is CMU0) through the AHB access control register of the station. The eye is
    /// drawn as the opening above and below the centre line per phase step. File > Save writes
    /// it to an eye diagram file (.eye, PdeEyeDiagramWriter); opened off-line (the List read by
    /// PdeEyeDiagramReader) the screen draws the eye of the file. Eye data (DumpData):
    /// { device id (int), revision (int), station (int), lane (int), opening per phase step (int[]) }.
    /// </summary>
    public class PecEyePatternControlBase : PecUserFormControl
    {
        /// <summary>
        /// Memory-mapped offset of each station, whose AHB access control register is at +BFCh.
        /// </summary>
        protected static readonly uint[] StationBaseAddresses = new uint[] { 0x000000, 0x008000, 0x010000 };

        /// <summary>
        /// AHB module of lane 0 of a quad, AHB register of the opening at phase step 0, lanes per station.
        /// </summary>
        protected const uint LaneModuleBase = 1;
        /// <summary>
        /// Phase step i is read from register EyeRegister + i, so step 31 is register 9Fh.
        /// </summary>
        protected const uint EyeRegister = 0x80;
        /// <summary>
        /// Lanes 0..15 give quads 0..3, four lanes each.
        /// </summary>
        protected const int LanesPerStation = 16;

        /// <summary>
        /// Phase steps of an eye.
        /// </summary>
        public const int PhaseSteps = 32;

        /// <summary>
        /// Largest opening drawn (the AHB registers are 8 bits).
        /// </summary>
        private const int MaxOpening = 128;

        private IContainer components = null;
        private Label titleLabel;
        private Label stationLabel;
        private ComboBox stationCombo;
        private Label laneLabel;
        private ComboBox laneCombo;
        private Button captureButton;
        private Label infoLabel;
        private EyePanel eyePanel;

        private string title;
        private PdeDeviceKey deviceKey;
        /// <summary>
        /// The list the screen was opened with; only OpenEyeDiagram reads it.
        /// </summary>
        private List<object> eyeData;
        /// <summary>
        /// The eye shown, set together by CaptureEye or OpenEyeDiagram; opening stays null until
        /// one of them succeeds, and the info text and drawing test that.
        /// </summary>
        private int eyeDeviceId;
        private int eyeRevision;
        private int eyeStation;
        private int eyeLane;
        private int[] opening;

        /// <summary>
        /// A panel drawn without flicker, redrawn when resized.
        /// </summary>
        private class EyePanel : Panel
        {
            public EyePanel()
            {
                DoubleBuffered = true;
                ResizeRedraw = true;
            }
        }

        protected PecEyePatternControlBase(PdeDeviceKey deviceKey, PdeDeviceAccessMode mode, List<object> eyeData, string title)
        {
            // Must run first, because every later line uses the controls it creates.
            InitializeComponent();
            this.title = title;
            this.deviceKey = deviceKey;
            this.eyeData = eyeData;
            devMode = mode;
            if (mode != PdeDeviceAccessMode.OFFLINE)
            {
                SetDevice(PdeMgrFactory.GetFactory().DeviceManager.LoadDeviceObject(deviceKey, mode));
                // Capped at the three known station offsets, so the index CaptureEye uses in
                // StationBaseAddresses is always in range; a device reporting four stations offers
                // only 0..2.
                int stations = (int)Math.Min(deviceProxy.GetNumStations(), (uint)StationBaseAddresses.Length);
                for (int i = 0; i < stations; i++)
                {
                    stationCombo.Items.Add(i.ToString());
                }
                for (int i = 0; i < LanesPerStation; i++)
                {
                    laneCombo.Items.Add(i.ToString());
                }
                // With no stations nothing is selected and Capture stays disabled, so CaptureEye
                // is not reached through the button with index -1.
                stationCombo.SelectedIndex = (stations > 0) ? 0 : -1;
                laneCombo.SelectedIndex = 0;
                captureButton.Enabled = stations > 0;
            }
            else
            {
                stationLabel.Visible = stationCombo.Visible = laneLabel.Visible = laneCombo.Visible = captureButton.Visible = false;
                // Moves the info line up into the freed row and stretches the eye panel down to 8
                // pixels above the bottom edge.
                infoLabel.Top = stationCombo.Top;
                eyePanel.Top = infoLabel.Bottom + 6;
                eyePanel.Height = Height - eyePanel.Top - 8;
                // A null or empty list leaves opening null ("No eye in this file."); a non-empty
                // list without an int[] at index 4 makes OpenEyeDiagram throw out of the
                // constructor.
                if (eyeData != null && eyeData.Count > 0)
                {
                    OpenEyeDiagram();
                }
            }
            // Runs in both modes to set the header and the info line.
            UpdateInfo();
        }

        #region Screen
        public override string Status
        {
            get { return titleLabel.Text; }
        }

        public override IEnumerable<PdeDeviceAccessType> AccessTypeList
        {
            get { return new PdeDeviceAccessType[] { PdeDeviceAccessType.EYE_DIAGRAM }; }
        }

        /// <summary>
        /// True once an eye is captured or opened.
        /// </summary>
        public bool IsWaveDrawn()
        {
            return opening != null;
        }

        /// <summary>
        /// The eye shown, as written to an eye diagram file.
        /// </summary>
        public override List<object> DumpData()
        {
            List<object> data = new List<object>();
            data.Add(eyeDeviceId);
            data.Add(eyeRevision);
            data.Add(eyeStation);
            data.Add(eyeLane);
            // A copy, so the caller cannot change the eye being drawn; an empty array when no eye
            // is shown.
            data.Add((opening == null) ? new int[0] : (int[])opening.Clone());
            return data;
        }

        /// <summary>
        /// Draws the eye of the data the screen was opened with (an eye diagram file).
        /// </summary>
        public void OpenEyeDiagram()
        {
            // Only the count and the type of item 4 are checked; items 0..3 go through
            // Convert.ToInt32.
            if (eyeData == null || eyeData.Count < 5 || !(eyeData[4] is int[]))
            {
                throw new Exception("The file holds no eye diagram.");
            }
            eyeDeviceId = Convert.ToInt32(eyeData[0]);
            eyeRevision = Convert.ToInt32(eyeData[1]);
            eyeStation = Convert.ToInt32(eyeData[2]);
            eyeLane = Convert.ToInt32(eyeData[3]);
            // Copied so that later changes to eyeData leave the drawn eye alone.
            opening = (int[])((int[])eyeData[4]).Clone();
            UpdateInfo();
            eyePanel.Invalidate();
        }

        /// <summary>
        /// Reads the eye of the chosen station and lane from the device and draws it.
        /// </summary>
        public void CaptureEye()
        {
            // The combo position is the station number, because the items were added as 0, 1, 2 in
            // order.
            int station = stationCombo.SelectedIndex;
            int lane = laneCombo.SelectedIndex;
            // Lane 6 gives quad 1 and module 1 + 2 = 3; lane 13 gives quad 3 and module 2.
            uint quad = (uint)(lane / 4);
            uint module = LaneModuleBase + (uint)(lane % 4);
            int[] values = new int[PhaseSteps];
            for (int i = 0; i < PhaseSteps; i++)
            {
                uint value = deviceProxy.AHBReadMmapRegister(quad, module, EyeRegister + (uint)i, StationBaseAddresses[station]);
                // The registers are 8 bits, so a larger value is taken as a failed read.
                if (value > 0xFF)
                {
                    throw new Exception("The AHB register of phase step " + i + " could not be read.");
                }
                values[i] = (int)value;
            }
            // The fields are set only after all 32 reads pass, so a failed capture leaves the
            // previous eye on screen.
            eyeDeviceId = deviceKey.PciDeviceId;
            eyeRevision = deviceKey.PciRevision;
            eyeStation = station;
            eyeLane = lane;
            opening = values;
            UpdateInfo();
            eyePanel.Invalidate();
        }

        private void captureButton_Click(object sender, EventArgs e)
        {
            try
            {
                CaptureEye();
            }
            catch (Exception ex)
            {
                // The error is logged rather than escaping the click handler.
                PdeLogHandler.logger.logError("Unable to capture the eye pattern.", ex);
            }
        }

        private void UpdateInfo()
        {
            // Off-line the header shows the file name from the device location, or nothing when
            // there is no key; on a device it shows the device's full name.
            string source = (devMode == PdeDeviceAccessMode.OFFLINE)
                ? ((deviceKey != null) ? Path.GetFileName(deviceKey.DeviceLoacation) : "")
                : deviceKey.FullName;
            titleLabel.Text = title + " (" + source + ")";
            if (opening == null)
            {
                infoLabel.Text = (devMode == PdeDeviceAccessMode.OFFLINE)
                    ? "No eye in this file."
                    : "Choose the station and lane and click Capture.";
                return;
            }
            // Width counts steps with a positive opening, contiguous or not; height is the largest
            // opening. For example, {0,5,12,12,5,0,…} gives width 4 and height 12.
            int width = 0, height = 0;
            foreach (int o in opening)
            {
                if (o > 0)
                {
                    width++;
                }
                height = Math.Max(height, o);
            }
            infoLabel.Text = string.Format("PEX {0}-{1}, station {2}, lane {3}: eye width {4} of {5} phase steps, height {6}",
                eyeDeviceId.ToString("X"), eyeRevision.ToString("X"), eyeStation, eyeLane, width, opening.Length, height);
        }
        #endregion Screen

        #region Drawing
        private void eyePanel_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle area = eyePanel.ClientRectangle;
            // Leaves margins of 30 pixels left and right and 20 pixels top and bottom, where the
            // phase step labels go.
            area.Inflate(-30, -20);
            if (area.Width <= 0 || area.Height <= 0)
            {
                return;
            }
            int centre = area.Top + area.Height / 2;
            using (Pen grid = new Pen(Color.Gainsboro))
            {
                // Nine lines each way cut the area into an 8 by 8 grid.
                for (int i = 0; i <= 8; i++)
                {
                    int x = area.Left + area.Width * i / 8;
                    int y = area.Top + area.Height * i / 8;
                    g.DrawLine(grid, x, area.Top, x, area.Bottom);
                    g.DrawLine(grid, area.Left, y, area.Right, y);
                }
            }
            g.DrawRectangle(Pens.Gray, area);
            g.DrawLine(Pens.Gray, area.Left, centre, area.Right, centre);
            // At least two steps are needed, because x below divides by n - 1.
            if (opening == null || opening.Length < 2)
            {
                return;
            }

            int n = opening.Length;
            // The first n points run along the upper edge from left to right, and the last n run
            // back along the lower edge. Together they close one polygon round the eye.
            PointF[] outline = new PointF[2 * n];
            float half = area.Height / 2f;
            for (int i = 0; i < n; i++)
            {
                // With n = 32, step i sits at Left + Width·i/31, so steps 0 and 31 land on the
                // frame's sides.
                float x = area.Left + area.Width * i / (float)(n - 1);
                // Openings are clamped at 128, which fills half the height: 64 reaches a quarter
                // of the area above and below the centre, and 200 reaches the frame.
                float dy = half * Math.Min(opening[i], MaxOpening) / MaxOpening;
                outline[i] = new PointF(x, centre - dy);
                outline[2 * n - 1 - i] = new PointF(x, centre + dy);
            }
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // An alpha of 160 keeps the grid visible through the fill.
            using (Brush fill = new SolidBrush(Color.FromArgb(160, 120, 200, 120)))
            {
                g.FillPolygon(fill, outline);
            }
            using (Pen edge = new Pen(Color.DarkGreen, 2))
            {
                g.DrawPolygon(edge, outline);
            }
            g.DrawString("phase step 0", Font, Brushes.Gray, area.Left, area.Bottom + 2);
            string last = "phase step " + (n - 1);
            // Right-aligned by measuring the text, so the last step's label ends at the frame's
            // right side.
            g.DrawString(last, Font, Brushes.Gray, area.Right - g.MeasureString(last, Font).Width, area.Bottom + 2);
        }
        #endregion Drawing

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Only eyePanel is anchored on all four sides, so it alone grows with the control. The
        /// Capture click and the panel's Paint handler are hooked up here.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.stationLabel = new System.Windows.Forms.Label();
            this.stationCombo = new System.Windows.Forms.ComboBox();
            this.laneLabel = new System.Windows.Forms.Label();
            this.laneCombo = new System.Windows.Forms.ComboBox();
            this.captureButton = new System.Windows.Forms.Button();
            this.infoLabel = new System.Windows.Forms.Label();
            this.eyePanel = new EyePanel();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.titleLabel.Location = new System.Drawing.Point(8, 8);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(600, 22);
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // stationLabel
            // 
            this.stationLabel.Location = new System.Drawing.Point(8, 38);
            this.stationLabel.Name = "stationLabel";
            this.stationLabel.Size = new System.Drawing.Size(50, 21);
            this.stationLabel.Text = "Station";
            this.stationLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // stationCombo
            // 
            this.stationCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stationCombo.Location = new System.Drawing.Point(60, 38);
            this.stationCombo.Name = "stationCombo";
            this.stationCombo.Size = new System.Drawing.Size(60, 21);
            // 
            // laneLabel
            // 
            this.laneLabel.Location = new System.Drawing.Point(136, 38);
            this.laneLabel.Name = "laneLabel";
            this.laneLabel.Size = new System.Drawing.Size(40, 21);
            this.laneLabel.Text = "Lane";
            this.laneLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // laneCombo
            // 
            this.laneCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.laneCombo.Location = new System.Drawing.Point(178, 38);
            this.laneCombo.Name = "laneCombo";
            this.laneCombo.Size = new System.Drawing.Size(60, 21);
            // 
            // captureButton
            // 
            this.captureButton.Location = new System.Drawing.Point(256, 37);
            this.captureButton.Name = "captureButton";
            this.captureButton.Size = new System.Drawing.Size(90, 24);
            this.captureButton.Text = "Capture";
            this.captureButton.Click += new System.EventHandler(this.captureButton_Click);
            // 
            // infoLabel
            // 
            this.infoLabel.Location = new System.Drawing.Point(8, 66);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(600, 20);
            this.infoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // eyePanel
            // 
            this.eyePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.eyePanel.BackColor = System.Drawing.Color.White;
            this.eyePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.eyePanel.Location = new System.Drawing.Point(8, 92);
            this.eyePanel.Name = "eyePanel";
            this.eyePanel.Size = new System.Drawing.Size(600, 364);
            this.eyePanel.Paint += new System.Windows.Forms.PaintEventHandler(this.eyePanel_Paint);
            // 
            // PecEyePatternControlBase
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.eyePanel);
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.captureButton);
            this.Controls.Add(this.laneCombo);
            this.Controls.Add(this.laneLabel);
            this.Controls.Add(this.stationCombo);
            this.Controls.Add(this.stationLabel);
            this.Controls.Add(this.titleLabel);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "PecEyePatternControlBase";
            this.Size = new System.Drawing.Size(616, 464);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
