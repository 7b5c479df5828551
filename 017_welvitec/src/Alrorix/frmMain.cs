/*
 * Shows contact rows from source data files in a grid and lets the user map source columns to
 * target fields, hide or rename columns, and preview the mapped output in a companion result form.
 * The constructor fills `ds` from persisted recordsets, keeps only rows that belong to the list's
 * original category, applies default mappings and then any saved mapping. `mappedFields`,
 * `renamedFields` and `FieldsVisibility` are the shared state. Edits go through
 * `AddMapping`/`DeleteMapping`/`ChangeVisibility`, then `MakeResult` rebuilds the output and
 * `SetTree` restyles the mapping tree. `StartCalcStatus` arms `tmLoad`, whose tick refreshes the
 * status bar, and mappings are saved and reloaded as XML through `emailStorage`.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using Infragistics.Win.UltraWinStatusBar;
using Microsoft.Win32;
using Infragistics.Win.Misc;
using System.Configuration;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Xml;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinToolTip;
using welvitec;
using AgentEmailStorage;
using welvitec.Logging;
using Util;
using ColumnHeader = Infragistics.Win.UltraWinGrid.ColumnHeader;

namespace Alrorix
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Width modes that `btExpand_Click` cycles through in the order Header, Expand, Collapse,
		/// then back to Header.
		/// </summary>
		public enum ColumnExpand { Header, Expand, Collapse }

        /// <summary>
        /// The Win32 `CS_NOCLOSE` class style, which disables the window's Close command.
        /// </summary>
        private const int CP_NOCLOSE_BUTTON = 0x200;



        /// <summary>
        /// Adds the no-close class style when the window is created.
        /// </summary>
        protected override System.Windows.Forms.CreateParams CreateParams
        {
               get
                     {
                         System.Windows.Forms.CreateParams cp = base.CreateParams;
                         // The bit is OR'ed in so the class styles set by the base class are kept.
                         cp.ClassStyle = cp.ClassStyle | CP_NOCLOSE_BUTTON;
                         return cp;
                     }
        }

		private Infragistics.Win.UltraWinGrid.UltraGrid ugEPS;

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Folder holding the reference files: `AlroRixFields.txt`, `ListMCL.xml`, `SourceMCL.xml`
		/// and `CountryCodes.xml`.
		/// </summary>
		public string Path = null;
		public frmMapping mapping = null;
		public frmResult fResult = null;
		/// <summary>
		/// The first `ShowResult` call places the result form under this form; later calls leave
		/// its position alone.
		/// </summary>
		private bool isFirstShowResult = true;
		private System.Windows.Forms.ImageList ilImages;
		private MyUltraGridCreationFilter _MyUltraGridCreationFilter = null;
		// Key - AlroRixField
		// Value - FiledInDataBase
		public Dictionary<string, string> mappedFields = new Dictionary<string, string>();
		// Key - OriginalDataBaseField
		// Value - cahnged name
		public Dictionary<string, string> renamedFields = new Dictionary<string, string>();
		/// <summary>
		/// Holds the tables `ListMCL`, `SourceMCL` and `SourceMCL2`; `SourceMCL2` is the filtered,
		/// renamed copy bound to the grid.
		/// </summary>
		public DataSet ds = null;
		/// <summary>
		/// When true, the tree groups fields under section headers; when false, it is a flat list.
		/// </summary>
		public bool isTreeView = true;
		private welvitec.frmWizard3 mainForm = null;
		/// <summary>
		/// Set by mapping, visibility and rename edits, cleared by save and load;
		/// `frmMain_FormClosing` checks it to offer saving.
		/// </summary>
		public bool isChanged = false;
		private System.Windows.Forms.ContextMenuStrip cmsHide;
		private System.Windows.Forms.ToolStripMenuItem miHide;
		private System.Windows.Forms.ToolStripMenuItem miRenameColumn;
		public Infragistics.Win.UltraWinToolTip.UltraToolTipManager ultraToolTipManager1;
		public System.Windows.Forms.Timer tmToolTip;
		private welvitec.frmLoadMapping fLoadMapping = null;
		private EmailStorage emailStorage = EmailStorage.GetInstance();
		/// <summary>
		/// Told through `FormIsClosed` once this form has closed.
		/// </summary>
		public IWaitForCloseForm waitForCloseForm = null;
        public Infragistics.Win.Misc.UltraButton btExpand;
		private System.Windows.Forms.ImageList ilButtonsMain;
		public Infragistics.Win.Misc.UltraButton btShowHidden;
		public Infragistics.Win.Misc.UltraButton btShowMapping;
		public Infragistics.Win.Misc.UltraButton btHideEmpty;
		public Infragistics.Win.Misc.UltraButton btShowResult;
        private Infragistics.Win.Misc.UltraButton btRestoreDefault;
        private Infragistics.Win.Misc.UltraButton btClear;
        private System.Windows.Forms.PictureBox pbSplitter1;
        private System.Windows.Forms.PictureBox pbSplitter2;
		public System.Windows.Forms.Timer tmDrag;
		private Infragistics.Win.UltraWinStatusBar.UltraStatusBar usbStatus;
		public System.Windows.Forms.Timer tmLoad;
		/// <summary>
		/// When true, every grid column is shown whatever `FieldsVisibility` says.
		/// </summary>
		private bool isShowHidden = false;
		/// <summary>
		/// Toggled by the "Hide empty" button; false means columns with no values are hidden.
		/// </summary>
		private bool isShowEmpty = true;
		private ColumnExpand isExpand = ColumnExpand.Header;
		/// <summary>
		/// Dial-code data read from `CountryCodes.xml`; its `Country` table is searched by
		/// `CountryName` in `MakeResult`.
		/// </summary>
		private DataSet _DS_DIAL_CODE = null;
		/// <summary>
		/// Passed unchanged to the phone number parser, together with `_DefaultCountryCode`.
		/// </summary>
		private bool _IsAmericaPhoneNumbers = true;
		private int _DefaultCountryCode = -1;
		/// <summary>
		/// Set by a left press in the grid and cleared by the first move that follows, so only one
		/// drag starts per press.
		/// </summary>
		private bool c_blnGrid1LeftMouseDown = false;
		/// <summary>
		/// Small floating window that follows the cursor during a column drag.
		/// </summary>
		private frmDrag fDrag = null;
		public Panel pnControl;
		public welvitec.TelephoneBroadcastListEx tbl;

		/// <summary>
		/// Keyed by source column name. False means the user or a mapping hid the column; the grid
		/// applies this only while `isShowHidden` is false.
		/// </summary>
		public Dictionary<string, bool> FieldsVisibility = new Dictionary<string, bool>();
		public Point lastToolTipPos = new Point(0, 0);
		/// <summary>
		/// Chooses whether `tmToolTip_Tick` shows the tooltip over the grid or over the mapping
		/// tree.
		/// </summary>
		public bool isGridToolTip = true;
		/// <summary>
		/// Count of columns with no value in any row; -1 until the first `tmLoad` tick computes it.
		/// </summary>
		private int emptyColumns = -1;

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
		/// Designer-built layout: the grid fills the space between the top button panel and the
		/// bottom status bar. The timers `tmToolTip` (1500 ms) and `tmLoad` (500 ms) drive delayed
		/// tooltips and status updates.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
			this.ugEPS = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.ilImages = new System.Windows.Forms.ImageList(this.components);
			this.cmsHide = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.miHide = new System.Windows.Forms.ToolStripMenuItem();
			this.miRenameColumn = new System.Windows.Forms.ToolStripMenuItem();
			this.ultraToolTipManager1 = new Infragistics.Win.UltraWinToolTip.UltraToolTipManager(this.components);
			this.tmToolTip = new System.Windows.Forms.Timer(this.components);
			this.btExpand = new Infragistics.Win.Misc.UltraButton();
			this.ilButtonsMain = new System.Windows.Forms.ImageList(this.components);
			this.btShowHidden = new Infragistics.Win.Misc.UltraButton();
			this.btHideEmpty = new Infragistics.Win.Misc.UltraButton();
			this.btShowMapping = new Infragistics.Win.Misc.UltraButton();
			this.btShowResult = new Infragistics.Win.Misc.UltraButton();
			this.btRestoreDefault = new Infragistics.Win.Misc.UltraButton();
			this.btClear = new Infragistics.Win.Misc.UltraButton();
			this.tmDrag = new System.Windows.Forms.Timer(this.components);
			this.usbStatus = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
			this.tmLoad = new System.Windows.Forms.Timer(this.components);
			this.pnControl = new System.Windows.Forms.Panel();
			this.pbSplitter2 = new System.Windows.Forms.PictureBox();
			this.pbSplitter1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.ugEPS)).BeginInit();
			this.cmsHide.SuspendLayout();
			this.pnControl.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbSplitter2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbSplitter1)).BeginInit();
			this.SuspendLayout();
			// 
			// ugEPS
			// 
			appearance1.BackColor = System.Drawing.SystemColors.Window;
			appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
			this.ugEPS.DisplayLayout.Appearance = appearance1;
			this.ugEPS.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ugEPS.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
			appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
			appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
			appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
			appearance2.BorderColor = System.Drawing.SystemColors.Window;
			this.ugEPS.DisplayLayout.GroupByBox.Appearance = appearance2;
			appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
			this.ugEPS.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
			this.ugEPS.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
			appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
			appearance4.BackColor2 = System.Drawing.SystemColors.Control;
			appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
			appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
			this.ugEPS.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
			this.ugEPS.DisplayLayout.MaxColScrollRegions = 1;
			this.ugEPS.DisplayLayout.MaxRowScrollRegions = 1;
			appearance5.BackColor = System.Drawing.SystemColors.Window;
			appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ugEPS.DisplayLayout.Override.ActiveCellAppearance = appearance5;
			appearance6.BackColor = System.Drawing.SystemColors.Highlight;
			appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.ugEPS.DisplayLayout.Override.ActiveRowAppearance = appearance6;
			this.ugEPS.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
			this.ugEPS.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
			appearance7.BackColor = System.Drawing.SystemColors.Window;
			this.ugEPS.DisplayLayout.Override.CardAreaAppearance = appearance7;
			appearance8.BorderColor = System.Drawing.Color.Silver;
			appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
			this.ugEPS.DisplayLayout.Override.CellAppearance = appearance8;
			this.ugEPS.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
			this.ugEPS.DisplayLayout.Override.CellPadding = 0;
			appearance9.BackColor = System.Drawing.SystemColors.Control;
			appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
			appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
			appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
			appearance9.BorderColor = System.Drawing.SystemColors.Window;
			this.ugEPS.DisplayLayout.Override.GroupByRowAppearance = appearance9;
			appearance10.TextHAlignAsString = "Left";
			this.ugEPS.DisplayLayout.Override.HeaderAppearance = appearance10;
			this.ugEPS.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
			this.ugEPS.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
			appearance11.BackColor = System.Drawing.SystemColors.Window;
			appearance11.BorderColor = System.Drawing.Color.Silver;
			this.ugEPS.DisplayLayout.Override.RowAppearance = appearance11;
			this.ugEPS.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
			appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
			this.ugEPS.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
			this.ugEPS.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
			this.ugEPS.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
			this.ugEPS.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
			this.ugEPS.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ugEPS.Location = new System.Drawing.Point(0, 61);
			this.ugEPS.Name = "ugEPS";
			this.ugEPS.Size = new System.Drawing.Size(968, 324);
			this.ugEPS.TabIndex = 5;
			this.ugEPS.Text = "ultraGrid1";
			this.ugEPS.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ugEPS_MouseDown);
			this.ugEPS.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ugEPS_MouseUp);
			this.ugEPS.MouseEnterElement += new Infragistics.Win.UIElementEventHandler(this.ugEPS_MouseEnterElement);
			this.ugEPS.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ugEPS_MouseMove);
			// 
			// ilImages
			// 
			this.ilImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilImages.ImageStream")));
			this.ilImages.TransparentColor = System.Drawing.Color.Transparent;
			this.ilImages.Images.SetKeyName(0, "deleted.gif");
			// 
			// cmsHide
			// 
			this.cmsHide.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.miHide,
			this.miRenameColumn});
			this.cmsHide.Name = "cmsHide";
			this.cmsHide.Size = new System.Drawing.Size(163, 48);
			this.cmsHide.Opening += new System.ComponentModel.CancelEventHandler(this.cmsHide_Opening);
			// 
			// miHide
			// 
			this.miHide.Name = "miHide";
			this.miHide.Size = new System.Drawing.Size(162, 22);
			this.miHide.Text = "Hide";
			this.miHide.Click += new System.EventHandler(this.miHide_Click);
			// 
			// miRenameColumn
			// 
			this.miRenameColumn.Name = "miRenameColumn";
			this.miRenameColumn.Size = new System.Drawing.Size(162, 22);
			this.miRenameColumn.Text = "Rename Column";
			this.miRenameColumn.Click += new System.EventHandler(this.miRenameColumn_Click);
			// 
			// ultraToolTipManager1
			// 
			this.ultraToolTipManager1.ContainingControl = this;
			// 
			// tmToolTip
			// 
			this.tmToolTip.Interval = 1500;
			this.tmToolTip.Tick += new System.EventHandler(this.tmToolTip_Tick);
			// 
			// btExpand
			// 
			this.btExpand.AcceptsFocus = false;
			appearance13.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance13.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance13.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
			appearance13.Image = "collapse_rows.gif";
			appearance13.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
			appearance13.ImageHAlign = Infragistics.Win.HAlign.Center;
			appearance13.ImageVAlign = Infragistics.Win.VAlign.Top;
			appearance13.TextHAlignAsString = "Center";
			appearance13.TextVAlignAsString = "Bottom";
			this.btExpand.Appearance = appearance13;
			this.btExpand.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
			appearance14.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance14.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance14.BorderColor2 = System.Drawing.Color.Gray;
			appearance14.BorderColor3DBase = System.Drawing.Color.White;
			this.btExpand.HotTrackAppearance = appearance14;
			this.btExpand.ImageList = this.ilButtonsMain;
			this.btExpand.ImageSize = new System.Drawing.Size(31, 27);
			this.btExpand.Location = new System.Drawing.Point(12, 6);
			this.btExpand.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.btExpand.Name = "btExpand";
			appearance15.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance15.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance15.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance15.BorderColor3DBase = System.Drawing.Color.White;
			this.btExpand.PressedAppearance = appearance15;
			this.btExpand.ShowFocusRect = false;
			this.btExpand.ShowOutline = false;
			this.btExpand.Size = new System.Drawing.Size(98, 45);
			this.btExpand.TabIndex = 16;
			this.btExpand.TabStop = false;
			this.btExpand.Tag = "Main";
			this.btExpand.Text = "Expand columns";
			this.btExpand.UseAppStyling = false;
			this.btExpand.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			this.btExpand.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			this.btExpand.Click += new System.EventHandler(this.btExpand_Click);
			// 
			// ilButtonsMain
			// 
			this.ilButtonsMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilButtonsMain.ImageStream")));
			this.ilButtonsMain.TransparentColor = System.Drawing.Color.Transparent;
			this.ilButtonsMain.Images.SetKeyName(0, "save_mappings.gif");
			this.ilButtonsMain.Images.SetKeyName(1, "load_mappings.gif");
			this.ilButtonsMain.Images.SetKeyName(2, "collapse_rows.gif");
			this.ilButtonsMain.Images.SetKeyName(3, "show_hidden.gif");
			this.ilButtonsMain.Images.SetKeyName(4, "show_empty.gif");
			this.ilButtonsMain.Images.SetKeyName(5, "clear_all.gif");
			this.ilButtonsMain.Images.SetKeyName(6, "restore_defaults.gif");
			this.ilButtonsMain.Images.SetKeyName(7, "target_field.gif");
			this.ilButtonsMain.Images.SetKeyName(8, "mapping_results.gif");
			this.ilButtonsMain.Images.SetKeyName(9, "properties.gif");
			// 
			// btShowHidden
			// 
			this.btShowHidden.AcceptsFocus = false;
			appearance16.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance16.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance16.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
			appearance16.Image = "show_hidden.gif";
			appearance16.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
			appearance16.ImageHAlign = Infragistics.Win.HAlign.Center;
			appearance16.ImageVAlign = Infragistics.Win.VAlign.Top;
			appearance16.TextHAlignAsString = "Center";
			appearance16.TextVAlignAsString = "Bottom";
			this.btShowHidden.Appearance = appearance16;
			this.btShowHidden.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
			appearance17.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance17.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance17.BorderColor2 = System.Drawing.Color.Gray;
			appearance17.BorderColor3DBase = System.Drawing.Color.White;
			this.btShowHidden.HotTrackAppearance = appearance17;
			this.btShowHidden.ImageList = this.ilButtonsMain;
			this.btShowHidden.ImageSize = new System.Drawing.Size(31, 27);
			this.btShowHidden.Location = new System.Drawing.Point(116, 6);
			this.btShowHidden.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.btShowHidden.Name = "btShowHidden";
			appearance18.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance18.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance18.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance18.BorderColor3DBase = System.Drawing.Color.White;
			this.btShowHidden.PressedAppearance = appearance18;
			this.btShowHidden.ShowFocusRect = false;
			this.btShowHidden.ShowOutline = false;
			this.btShowHidden.Size = new System.Drawing.Size(74, 45);
			this.btShowHidden.TabIndex = 17;
			this.btShowHidden.TabStop = false;
			this.btShowHidden.Tag = "Main";
			this.btShowHidden.Text = "Show hidden";
			this.btShowHidden.UseAppStyling = false;
			this.btShowHidden.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			this.btShowHidden.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			this.btShowHidden.Click += new System.EventHandler(this.btShowHidden_Click);
			// 
			// btHideEmpty
			// 
			this.btHideEmpty.AcceptsFocus = false;
			appearance19.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance19.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance19.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
			appearance19.Image = "show_empty.gif";
			appearance19.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
			appearance19.ImageHAlign = Infragistics.Win.HAlign.Center;
			appearance19.ImageVAlign = Infragistics.Win.VAlign.Top;
			appearance19.TextHAlignAsString = "Center";
			appearance19.TextVAlignAsString = "Bottom";
			this.btHideEmpty.Appearance = appearance19;
			this.btHideEmpty.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
			appearance20.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance20.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance20.BorderColor2 = System.Drawing.Color.Gray;
			appearance20.BorderColor3DBase = System.Drawing.Color.White;
			this.btHideEmpty.HotTrackAppearance = appearance20;
			this.btHideEmpty.ImageList = this.ilButtonsMain;
			this.btHideEmpty.ImageSize = new System.Drawing.Size(31, 27);
			this.btHideEmpty.Location = new System.Drawing.Point(196, 6);
			this.btHideEmpty.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.btHideEmpty.Name = "btHideEmpty";
			appearance21.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance21.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance21.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance21.BorderColor3DBase = System.Drawing.Color.White;
			this.btHideEmpty.PressedAppearance = appearance21;
			this.btHideEmpty.ShowFocusRect = false;
			this.btHideEmpty.ShowOutline = false;
			this.btHideEmpty.Size = new System.Drawing.Size(71, 45);
			this.btHideEmpty.TabIndex = 18;
			this.btHideEmpty.TabStop = false;
			this.btHideEmpty.Tag = "Main";
			this.btHideEmpty.Text = "Hide empty";
			this.btHideEmpty.UseAppStyling = false;
			this.btHideEmpty.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			this.btHideEmpty.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			this.btHideEmpty.Click += new System.EventHandler(this.btHideEmpty_Click);
			// 
			// btShowMapping
			// 
			this.btShowMapping.AcceptsFocus = false;
			this.btShowMapping.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			appearance22.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance22.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance22.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
			appearance22.Image = "target_field.gif";
			appearance22.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
			appearance22.ImageHAlign = Infragistics.Win.HAlign.Center;
			appearance22.ImageVAlign = Infragistics.Win.VAlign.Top;
			appearance22.TextHAlignAsString = "Center";
			appearance22.TextVAlignAsString = "Bottom";
			this.btShowMapping.Appearance = appearance22;
			this.btShowMapping.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
			appearance23.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance23.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance23.BorderColor2 = System.Drawing.Color.Gray;
			appearance23.BorderColor3DBase = System.Drawing.Color.White;
			this.btShowMapping.HotTrackAppearance = appearance23;
			this.btShowMapping.ImageList = this.ilButtonsMain;
			this.btShowMapping.ImageSize = new System.Drawing.Size(31, 27);
			this.btShowMapping.Location = new System.Drawing.Point(784, 6);
			this.btShowMapping.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.btShowMapping.Name = "btShowMapping";
			appearance24.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance24.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance24.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance24.BorderColor3DBase = System.Drawing.Color.White;
			this.btShowMapping.PressedAppearance = appearance24;
			this.btShowMapping.ShowFocusRect = false;
			this.btShowMapping.ShowOutline = false;
			this.btShowMapping.Size = new System.Drawing.Size(76, 45);
			this.btShowMapping.TabIndex = 19;
			this.btShowMapping.TabStop = false;
			this.btShowMapping.Tag = "Main";
			this.btShowMapping.Text = "Target fields";
			this.btShowMapping.UseAppStyling = false;
			this.btShowMapping.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			this.btShowMapping.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			this.btShowMapping.Click += new System.EventHandler(this.btShowMapping_Click);
			// 
			// btShowResult
			// 
			this.btShowResult.AcceptsFocus = false;
			this.btShowResult.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			appearance25.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance25.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance25.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
			appearance25.Image = "mapping_results.gif";
			appearance25.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
			appearance25.ImageHAlign = Infragistics.Win.HAlign.Center;
			appearance25.ImageVAlign = Infragistics.Win.VAlign.Top;
			appearance25.TextHAlignAsString = "Center";
			appearance25.TextVAlignAsString = "Bottom";
			this.btShowResult.Appearance = appearance25;
			this.btShowResult.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
			appearance26.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance26.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance26.BorderColor2 = System.Drawing.Color.Gray;
			appearance26.BorderColor3DBase = System.Drawing.Color.White;
			this.btShowResult.HotTrackAppearance = appearance26;
			this.btShowResult.ImageList = this.ilButtonsMain;
			this.btShowResult.ImageSize = new System.Drawing.Size(31, 27);
			this.btShowResult.Location = new System.Drawing.Point(866, 6);
			this.btShowResult.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.btShowResult.Name = "btShowResult";
			appearance27.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance27.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance27.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance27.BorderColor3DBase = System.Drawing.Color.White;
			this.btShowResult.PressedAppearance = appearance27;
			this.btShowResult.ShowFocusRect = false;
			this.btShowResult.ShowOutline = false;
			this.btShowResult.Size = new System.Drawing.Size(90, 45);
			this.btShowResult.TabIndex = 20;
			this.btShowResult.TabStop = false;
			this.btShowResult.Tag = "Main";
			this.btShowResult.Text = "Mapping results";
			this.btShowResult.UseAppStyling = false;
			this.btShowResult.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			this.btShowResult.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			this.btShowResult.Click += new System.EventHandler(this.btShowResult_Click);
			// 
			// btRestoreDefault
			// 
			this.btRestoreDefault.AcceptsFocus = false;
			appearance28.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance28.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance28.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
			appearance28.Image = "restore_defaults.gif";
			appearance28.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
			appearance28.ImageHAlign = Infragistics.Win.HAlign.Center;
			appearance28.ImageVAlign = Infragistics.Win.VAlign.Top;
			appearance28.TextHAlignAsString = "Center";
			appearance28.TextVAlignAsString = "Bottom";
			this.btRestoreDefault.Appearance = appearance28;
			this.btRestoreDefault.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
			appearance29.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance29.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance29.BorderColor2 = System.Drawing.Color.Gray;
			appearance29.BorderColor3DBase = System.Drawing.Color.White;
			this.btRestoreDefault.HotTrackAppearance = appearance29;
			this.btRestoreDefault.ImageList = this.ilButtonsMain;
			this.btRestoreDefault.ImageSize = new System.Drawing.Size(31, 27);
			this.btRestoreDefault.Location = new System.Drawing.Point(377, 7);
			this.btRestoreDefault.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.btRestoreDefault.Name = "btRestoreDefault";
			appearance30.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance30.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance30.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance30.BorderColor3DBase = System.Drawing.Color.White;
			this.btRestoreDefault.PressedAppearance = appearance30;
			this.btRestoreDefault.ShowFocusRect = false;
			this.btRestoreDefault.ShowOutline = false;
			this.btRestoreDefault.Size = new System.Drawing.Size(93, 45);
			this.btRestoreDefault.TabIndex = 21;
			this.btRestoreDefault.TabStop = false;
			this.btRestoreDefault.Tag = "Main";
			this.btRestoreDefault.Text = "Restore defaults";
			this.btRestoreDefault.UseAppStyling = false;
			this.btRestoreDefault.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			this.btRestoreDefault.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			this.btRestoreDefault.Click += new System.EventHandler(this.btRestoreDefault_Click);
			// 
			// btClear
			// 
			this.btClear.AcceptsFocus = false;
			appearance31.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance31.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance31.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
			appearance31.Image = "clear_all.gif";
			appearance31.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
			appearance31.ImageHAlign = Infragistics.Win.HAlign.Center;
			appearance31.ImageVAlign = Infragistics.Win.VAlign.Top;
			appearance31.TextHAlignAsString = "Center";
			appearance31.TextVAlignAsString = "Bottom";
			this.btClear.Appearance = appearance31;
			this.btClear.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
			appearance32.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance32.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance32.BorderColor2 = System.Drawing.Color.Gray;
			appearance32.BorderColor3DBase = System.Drawing.Color.White;
			this.btClear.HotTrackAppearance = appearance32;
			this.btClear.ImageList = this.ilButtonsMain;
			this.btClear.ImageSize = new System.Drawing.Size(31, 27);
			this.btClear.Location = new System.Drawing.Point(281, 6);
			this.btClear.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.btClear.Name = "btClear";
			appearance33.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance33.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
			appearance33.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance33.BorderColor3DBase = System.Drawing.Color.White;
			this.btClear.PressedAppearance = appearance33;
			this.btClear.ShowFocusRect = false;
			this.btClear.ShowOutline = false;
			this.btClear.Size = new System.Drawing.Size(90, 45);
			this.btClear.TabIndex = 22;
			this.btClear.TabStop = false;
			this.btClear.Tag = "Main";
			this.btClear.Text = "Clear mappings";
			this.btClear.UseAppStyling = false;
			this.btClear.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			this.btClear.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			this.btClear.Click += new System.EventHandler(this.btClear_Click);
			// 
			// tmDrag
			// 
			this.tmDrag.Tick += new System.EventHandler(this.tmDrag_Tick);
			// 
			// usbStatus
			// 
			this.usbStatus.Location = new System.Drawing.Point(0, 385);
			this.usbStatus.Name = "usbStatus";
			this.usbStatus.Size = new System.Drawing.Size(968, 23);
			this.usbStatus.TabIndex = 28;
			this.usbStatus.Text = "Loading...";
			// 
			// tmLoad
			// 
			this.tmLoad.Interval = 500;
			this.tmLoad.Tick += new System.EventHandler(this.tmLoad_Tick);
			// 
			// pnControl
			// 
			this.pnControl.Controls.Add(this.btShowHidden);
			this.pnControl.Controls.Add(this.btExpand);
			this.pnControl.Controls.Add(this.btShowMapping);
			this.pnControl.Controls.Add(this.btHideEmpty);
			this.pnControl.Controls.Add(this.btRestoreDefault);
			this.pnControl.Controls.Add(this.pbSplitter2);
			this.pnControl.Controls.Add(this.btClear);
			this.pnControl.Controls.Add(this.pbSplitter1);
			this.pnControl.Controls.Add(this.btShowResult);
			this.pnControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnControl.Location = new System.Drawing.Point(0, 0);
			this.pnControl.Name = "pnControl";
			this.pnControl.Size = new System.Drawing.Size(968, 61);
			this.pnControl.TabIndex = 29;
			// 
			// pbSplitter2
			// 
			this.pbSplitter2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pbSplitter2.Image = welvitec.Properties.Resources.dubina;
			this.pbSplitter2.Location = new System.Drawing.Point(776, 6);
			this.pbSplitter2.Name = "pbSplitter2";
			this.pbSplitter2.Size = new System.Drawing.Size(2, 49);
			this.pbSplitter2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbSplitter2.TabIndex = 24;
			this.pbSplitter2.TabStop = false;
			this.pbSplitter2.Tag = "Main";
			// 
			// pbSplitter1
			// 
			this.pbSplitter1.Image = welvitec.Properties.Resources.dubina;
			this.pbSplitter1.Location = new System.Drawing.Point(273, 6);
			this.pbSplitter1.Name = "pbSplitter1";
			this.pbSplitter1.Size = new System.Drawing.Size(2, 49);
			this.pbSplitter1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbSplitter1.TabIndex = 23;
			this.pbSplitter1.TabStop = false;
			this.pbSplitter1.Tag = "Main";
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
			this.ClientSize = new System.Drawing.Size(968, 408);
			this.Controls.Add(this.ugEPS);
			this.Controls.Add(this.pnControl);
			this.Controls.Add(this.usbStatus);
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "welvitecAgent EPS Contact Data";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.ugEPS)).EndInit();
			this.cmsHide.ResumeLayout(false);
			this.pnControl.ResumeLayout(false);
			this.pnControl.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbSplitter2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbSplitter1)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Moves the loading form's progress bar one step; the constructor calls it after each
		/// stage of setup.
		/// </summary>
		private void AddLoadMapping()
		{
			fLoadMapping.pbLoading.Value = fLoadMapping.pbLoading.Value + 1;
		}

		/// <summary>
		/// Setup order matters. The header file supplies `tbl.originalMCL` and `tbl.name` before
		/// they are used. `Path` must be known before any reference file is read. `mapping` and
		/// `fResult` must exist before captions, results or the tree are touched. Defaults are
		/// applied before the saved mapping, which replaces them if one is found.
		/// </summary>
		public frmMain(welvitec.TelephoneBroadcastListEx _tbl, welvitec.fMDIForm mdi)
		{
			Rectangle workingArea = Screen.GetWorkingArea(this);
			fLoadMapping = new welvitec.frmLoadMapping();
			// Centers the loading form horizontally and places it a tenth of the way down the
			// working area.
			fLoadMapping.Left = (workingArea.Width - fLoadMapping.Width) / 2;
			fLoadMapping.Top = workingArea.Height /  10;
			fLoadMapping.Show();

			// Creates the controls; the grid, timers and buttons used below exist only after this
			// call.
			InitializeComponent();

			mdi.addForm(this);

			AddLoadMapping();

			tbl = _tbl;

			// Reads only the root attributes of the saved file into `tbl`, so the category name
			// used by `ReadXmlFiles` and the name used by `SetCaption` are set.
			DoLoadMappingHeader(tbl.FileName);

			AddLoadMapping();

			Path = ConfigurationManager.AppSettings["path"];
			// Falls back to the registry when the config has no "path". A `LastPath` of `C:\App`
			// gives `C:\App\Reference`.
			if (string.IsNullOrEmpty(Path))
			{
				try
				{
					// Any missing subkey leaves `registryKey` null, so the next call throws; the
					// exception is logged and `Path` stays without a value.
					RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine;
					registryKey = registryKey.OpenSubKey(@"Software");
					registryKey = registryKey.OpenSubKey(@"welvitec");
					registryKey = registryKey.OpenSubKey(@"welvitecAgent");
					Path = registryKey.GetValue("LastPath").ToString();
					if (!Path.EndsWith(@"\"))
						Path += @"\";
					Path += @"Reference";
				}
				catch (Exception exc)
				{
					Logger.WriteException(exc, @"Cannot find registry key HKLM\Software\welvitec\welvitecAgent\LastPath");
				}
			}

			mapping = new frmMapping(this);
			mdi.addForm(mapping);

			mapping.Show();

			AddLoadMapping();
			
			this.Left = 0;
			this.Top = 0;

			// The mapping form starts to the right of this form; `SetStartPosition` lays
			// everything out again at the end.
			mapping.Left = this.Width;
			mapping.Top = 0;

			fResult = new frmResult(this);

			mdi.addForm(fResult);
			
			SetCaption();

			AddLoadMapping();

			fResult.Top = this.Bottom;
			fResult.Left = this.Left;

			// Fills `ds`; the grid binding below needs `SourceMCL2`.
			ReadXmlFiles();

			_DS_DIAL_CODE = new System.Data.DataSet();
			_DS_DIAL_CODE.ReadXml(Path + "\\CountryCodes.xml");

			AddLoadMapping();


			// Columns cannot be rearranged. The grid's own tips are off because
			// `ultraToolTipManager1` shows header tooltips instead.
			ugEPS.DisplayLayout.Override.AllowColSwapping = AllowColSwapping.NotAllowed;
			ugEPS.DisplayLayout.Override.AllowColMoving = AllowColMoving.NotAllowed;
			ugEPS.DisplayLayout.Override.TipStyleCell = TipStyle.Hide;
			ugEPS.DisplayLayout.Override.TipStyleHeader = TipStyle.Hide;

			// Binds to the `DefaultView`; `HideEmpty` relies on `DataSource` being a `DataView`.
			ugEPS.DataSource = this.ds.Tables["SourceMCL2"].DefaultView;
			ugEPS.DataBind();

			AddLoadMapping();

			FitHeaders();

			// Every column starts visible, so the defaults and hides below can switch individual
			// ones off.
			foreach (DataColumn dc in ds.Tables["SourceMCL2"].Columns)
				FieldsVisibility[dc.ColumnName] = true;

			// Default mappings; each one hides its source column.
			AddMapping("First Name", "FirstName");
			AddMapping("Last Name", "LastName");
			AddMapping("Mobile Phone", "MobilePhone");
			AddMapping("E-mail Address", "SMTP");

            // "Groups" is the former `MCLID` column, renamed in `SetGridColumn` and holding joined
            // category names.
            ChangeVisibility("Groups", false);
			ChangeVisibility("ODN", false);
			ChangeVisibility("X500Proxies", false);
			ChangeVisibility("PIN", false);
			ChangeVisibility("RadioPhone", false);

			AddLoadMapping();

			MakeResult();

			AddLoadMapping();

			_MyUltraGridCreationFilter = new MyUltraGridCreationFilter(this);
			ugEPS.CreationFilter = _MyUltraGridCreationFilter;

			CreateTree("");

			AddLoadMapping();

			// When no saved mapping is found, `DoLoadMapping` returns early and the defaults above
			// stay in effect.
			DoLoadMapping(tbl.FileNameDefault);

			AddLoadMapping();

			SetStartPosition(mdi);

			// The first `tmLoad` tick, 500 ms later, writes the status bar and focuses this form.
			isFirstShow = true;
			tmLoad.Enabled = true;

			fLoadMapping.Dispose();
		}

		/// <summary>
		/// Makes every cell read-only and sizes each column to its caption plus 36 pixels of
		/// padding. A caption 50 pixels wide gives a column 86 pixels wide.
		/// </summary>
		private void FitHeaders()
		{
			Graphics graphics = Infragistics.Win.DrawUtility.GetCachedGraphics(ugEPS);
			Font fnt = new Font(ugEPS.Font.FontFamily, ugEPS.Font.Size, FontStyle.Regular);
			UltraGridBand band = ugEPS.DisplayLayout.Bands[0];
			foreach (UltraGridColumn column in band.Columns)
			{
				column.CellActivation = Activation.NoEdit;
				SizeF size = graphics.MeasureString(column.Header.Caption, fnt);
				column.Width = 16 + (int) size.Width + 16  + 4;	
			}
		}

		/// <summary>
		/// Fills the parent's client area minus 5 pixels and the 61-pixel panel height, with the
		/// mapping form docked right and the result form in the bottom half. For a client area of
		/// 1005×566: width 1000 and height 500; with the result form visible, this form gets 250
		/// and the result form 250.
		/// </summary>
		public void SetStartPosition(welvitec.fMDIForm mdi)
		{
			int width = mdi.ClientSize.Width - 5;
			//61 = pnControl.Height
			int height = mdi.ClientSize.Height - 5 - 61;

			this.Top = 0;
			this.Left = 0;
			if (mapping.Visible)
			{
				mapping.isFirst = true;
				mapping.SetTreeSize();
				mapping.Left = width - mapping.Width;
				mapping.Top = 0;
				mapping.Height = height;
				this.Width = mapping.Left;
			}
			else
			{
				this.Width = width;
			}

			if (fResult.Visible)
			{
				this.Height = height / 2;
				fResult.Top = this.Bottom;
				fResult.Left = 0;
				fResult.Width = this.Width;
				fResult.Height = height - this.Height;
			}
			else
			{
				this.Height = height;
			}
		}

		/// <summary>
		/// Re-lays out after a resize and keeps this form at least 200×150 pixels when there is
		/// room, that is, when the area is more than twice the minimum. Example: width 1000 and
		/// this form 900 wide leaves only 100, so this form becomes 800 and the mapping form 200.
		/// </summary>
		public void SetPosition(welvitec.fMDIForm mdi)
		{

			int width = mdi.ClientSize.Width - 5;
			//61 = pnControl.Height
			int height = mdi.ClientSize.Height - 5 - 61;
			int minWidth = 200;
			int minHeight = 150;

			this.Top = 0;
			this.Left = 0;
			if (mapping.Visible)
			{		
				if (( this.Width < minWidth) && (width > minWidth * 2))
					this.Width = minWidth;
				if (( width - this.Width < minWidth) && (width > minWidth * 2))
					this.Width = width - minWidth;
			}

			if (fResult.Visible)
			{
				if (( this.Height < minHeight) && (height > minHeight * 2))
					this.Height = minHeight;
				if (( height - this.Height < minHeight) && (height > minHeight * 2))
					this.Height = height - minHeight;
			}

			if (mapping.Visible)
			{
				mapping.Top = 0;
				mapping.Left = this.Width;
				mapping.Width = width - this.Width;
				mapping.Height = height;
			}
			else
			{
				this.Width = width;
			}

			if (fResult.Visible)
			{
				fResult.Top = this.Bottom;
				fResult.Left = 0;
				fResult.Width = this.Width;
				fResult.Height = height - this.Height;
			}
			else
			{
				this.Height = height;
			}
		}

		/// <summary>
		/// Each caption is cut back to its base before the list name is added. "Form - Old" becomes
		/// "Form - New" instead of collecting suffixes.
		/// </summary>
		public void SetCaption()
		{
			this.Text = GetMainCaption(this.Text) + " - " + tbl.name;
			mapping.Text = GetMainCaption(mapping.Text) + " - " + tbl.name;
			fResult.Text =  GetMainCaption(fResult.Text) + " - " + tbl.name;
		}

		/// <summary>
		/// Returns the trimmed text before the first " -", or the whole text when there is none.
		/// </summary>
		private string GetMainCaption(string txt)
		{
			int second = txt.IndexOf(" -");
			if (second < 0)
				return txt;
			txt = txt.Substring(0, second).Trim();
			return txt;
		}

		/// <summary>
		/// Rebuilds the field tree from `AlroRixFields.txt` on every call. `filter` is a
		/// case-insensitive substring, and an empty filter shows all fields.
		/// </summary>
		public void CreateTree(string filter)
		{
//			Any string that starts with - will be a parent node (in the tree) and the strings following it 
//			that do not start with a - will be the child nodes.

			List<string> termList = new List<string>();

			// In AlroRixFields.txt, lines starting with "- " are section headers and other
			// non-blank lines are fields. The flat view skips the headers.
			string[] ebFields = System.IO.File.ReadAllLines(Path + @"\AlroRixFields.txt");
			foreach (string termine in ebFields)
			{
				string term = null;
				// Section headers are left out of the flat list.
				if (termine.StartsWith("- "))
				{
					continue;
				}

				term = termine;
				term = term.Trim();
				if (string.IsNullOrEmpty(term))
					continue;
				termList.Add(term);
			}

			if (!isTreeView)
			{
				mapping.utAlroRix.Nodes.Clear();
				foreach (string term in termList)
				{
					if (!string.IsNullOrEmpty(filter) && (term.ToLower().IndexOf(filter.ToLower()) < 0))
						continue;
					UltraTreeNode node = mapping.utAlroRix.Nodes.Add(term);	
					if (mappedFields.ContainsKey(term)){
						node.Override.NodeAppearance.FontData.Bold = DefaultableBoolean.True;
					}
					node.Override.NodeAppearance.BorderColor = Color.FromArgb(255,200,200,200);
				}

				mapping.utAlroRix.Nodes.Override.Sort = Infragistics.Win.UltraWinTree.SortType.None;
				// Passes true only when there is no filter, so the expansion set by filter matches
				// is kept.
				SetTree(string.IsNullOrEmpty(filter));
				mapping.ReDrawTree();
			}
			else
			{
				UltraTreeNode parent1 = null;
				string parentText1 = "";
				// In tree view, a field line attaches to the most recent header, so the file must
				// start with a "- " header line. Headers stay even when the filter leaves them
				// with no children.
				mapping.utAlroRix.Override.ItemHeight = 20;

				mapping.utAlroRix.Nodes.Clear();
				foreach (string termine in ebFields)
				{
					string term = null;
					if (termine.StartsWith("- "))
					{
						term = termine.Substring(2);
					}
					else
					{
						term = termine;
					}
					term = term.Trim();
					if (string.IsNullOrEmpty(term))
						continue;

					if (termine.StartsWith("- "))
					{
						// Headers are keyed "Root" plus their text; children are added by text
						// alone.
						parent1 = mapping.utAlroRix.Nodes.Add("Root" + term, term);
					}
					else
					{
						string termText = term;
						if (!string.IsNullOrEmpty(filter) && (term.ToLower().IndexOf(filter.ToLower()) < 0))
							continue; 
						UltraTreeNode node = parent1.Nodes.Add(termText);
						if (mappedFields.ContainsKey(term)){
							node.Override.NodeAppearance.FontData.Bold = DefaultableBoolean.True;
						}
						node.Override.NodeAppearance.BorderColor = Color.FromArgb(255,200,200,200);
						// A filter match expands its section so the match can be seen.
						if (!string.IsNullOrEmpty(filter))
							parent1.Expanded = true;
					}
				}

				mapping.utAlroRix.Nodes.Override.Sort = Infragistics.Win.UltraWinTree.SortType.None;
				SetTree(string.IsNullOrEmpty(filter));
				mapping.ReDrawTree();
			}
		}

		/// <summary>
		/// Loads three tables from persisted recordset XML; `SourceMCL.xml` is loaded twice so
		/// `SourceMCL2` can be filtered and renamed on its own. Keeps only rows that list the
		/// original category and replaces their `MCLID` with the category names joined by commas.
		/// Example: `MCLID` "{3}{7}" splits on '}' into "{3", "{7" and "". Dropping the first
		/// character gives ids 3 and 7. If 3 is the original id, the row is kept and its `MCLID`
		/// becomes the two categories joined by a comma.
		/// </summary>
		private void ReadXmlFiles()
		{
			ds= new DataSet("Recordset");
			ADODB.RecordsetAdapter dataAdapter = new ADODB.RecordsetAdapter();
			ADODB.Recordset ADORec= new ADODB.Recordset();

			ADORec.Open(Path + @"\ListMCL.xml", "Provider=MSPersist;", ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockReadOnly, 0);
			dataAdapter.Fill(ds,(object) ADORec, "ListMCL");
			
			ADORec.Open(Path + @"\SourceMCL.xml", "Provider=MSPersist;", ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockReadOnly, 0);
			dataAdapter.Fill(ds,(object)ADORec, "SourceMCL");

			ADORec.Open(Path + @"\SourceMCL.xml", "Provider=MSPersist;", ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockReadOnly, 0);
			dataAdapter.Fill(ds,(object)ADORec,"SourceMCL2");

			// With no category name, the columns are still renamed but every row is dropped, so
			// the grid shows an empty table with the right headers.
			if (string.IsNullOrEmpty(tbl.originalMCL))
			{
				MessageBox.Show(this, "MCL name is empty", "TBL manager");
				SetGridColumn();
				ds.Tables["SourceMCL2"].Rows.Clear();
				return;
			}
			// Doubling single quotes escapes the name inside the `DataTable.Select` filter string.
			DataRow[] drs = ds.Tables["ListMCL"].Select("Category=" + @"'MCL:" + tbl.originalMCL.Replace("'", "''") + "'");
			// Exactly one matching category is required; zero or several both abort with an empty
			// table.
			if ((drs == null) || (drs.Length != 1))
			{
				MessageBox.Show(this, @"Cannot find MCL with name: '" + tbl.originalMCL + "'", "TBL manager");
				SetGridColumn();
				ds.Tables["SourceMCL2"].Rows.Clear();
				return ;
			}

			int originalID = int.Parse(drs[0]["MCLID"].ToString());

			for (int i = 0; i < ds.Tables["SourceMCL2"].Rows.Count; i++)
			{
				DataRow dr = ds.Tables["SourceMCL2"].Rows[i];
				string mclIds = Get(dr, "MCLID");
				string[] idsArr = mclIds.Split('}');
				string allcats = "";
				bool isOriginalCategory = false;
				foreach (string id in idsArr)
				{
					if (string.IsNullOrEmpty(id))
						continue;
					// Drops the leading '{' left over from splitting on '}'.
					string idText = id.Substring(1);
					if (string.IsNullOrEmpty(idText))
						continue;
					int mclId = int.Parse(idText);
					if (mclId == originalID)
					{
						isOriginalCategory = true;
					}
					DataRow[] drs1 = ds.Tables["ListMCL"].Select(@"MCLID='" + mclId.ToString() + @"'");
					// An id with no single match in `ListMCL` is reported and left out of the
					// joined names.
					if ((drs1 == null) || (drs1.Length != 1))
					{
						System.Windows.Forms.MessageBox.Show(this, @"drs.Length != 1: " + drs1.Length.ToString() + @" MCLID='" + mclId.ToString() + @"'", "TBL manager");
						continue;
					}
					if (allcats.Length > 0)
						allcats += @",";
					allcats += drs1[0]["Category"].ToString(); 
				}
				if (isOriginalCategory)
					dr["MCLID"] = allcats;
				else
				{
					// The index steps back after a removal so the row that moved into this
					// position is still checked.
					ds.Tables["SourceMCL2"].Rows.Remove(dr);
					i--;
				}
			}

			SetGridColumn();
		}

		/// <summary>
		/// Renames `MCLID` to "Groups" and strips a leading "EPS" from column names, so
		/// "EPSCompany" becomes "Company". It then drops `FileAsFlag` and moves `FileAs` to the
		/// first position.
		/// </summary>
		private void SetGridColumn()
		{
			ds.Tables["SourceMCL2"].Columns["MCLID"].ColumnName = "Groups";

			for (int i = 0; i < ds.Tables["SourceMCL2"].Columns.Count; i++)
			{
				if (ds.Tables["SourceMCL2"].Columns[i].ColumnName.StartsWith("EPS"))
					ds.Tables["SourceMCL2"].Columns[i].ColumnName = ds.Tables["SourceMCL2"].Columns[i].ColumnName.Substring(3).Trim();
			}
			ds.Tables["SourceMCL2"].Columns.Remove("FileAsFlag");
			ds.Tables["SourceMCL2"].Columns["FileAs"].SetOrdinal(0);
		}

		/// <summary>
		/// Returns null for a database null and the value's text otherwise.
		/// </summary>
		private string Get(DataRow contact, string column)
		{
			return contact[column] == System.DBNull.Value ? null : contact[column].ToString();
		}

		/// <summary>
		/// A left press marks a possible drag. A right press on a column header opens the context
		/// menu and keeps the column key in `cmsHide.Tag` for the menu handlers.
		/// </summary>
		private void ugEPS_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ( e.Button == MouseButtons.Left)
			{
				c_blnGrid1LeftMouseDown = true;
			}

			if ( e.Button == MouseButtons.Right)
			{
				Point pt = new Point(e.X, e.Y);
				UIElement objUIElement = ugEPS.DisplayLayout.UIElement.ElementFromPoint(pt);
				if(objUIElement == null)
					return;
			
				ColumnHeader objColumnHeader = objUIElement.GetContext(typeof(ColumnHeader)) as ColumnHeader;
				if(objColumnHeader == null) 
					return;
				cmsHide.Tag = objColumnHeader.Column.Key;
				
				cmsHide.Show(ugEPS.PointToScreen(pt));
			}
		}

		/// <summary>
		/// Starts a drag on the first move after a left press, but only over a column header and
		/// while the current cursor is the default one.
		/// </summary>
		private void ugEPS_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ( c_blnGrid1LeftMouseDown && ((e.Button == MouseButtons.Left)))
			{
                c_blnGrid1LeftMouseDown = false;

				Point pt = new Point(e.X, e.Y);
				UIElement objUIElement = ugEPS.DisplayLayout.UIElement.ElementFromPoint(pt);
				if(objUIElement == null)
					return;
				
				ColumnHeader objColumnHeader = objUIElement.GetContext(typeof(ColumnHeader)) as ColumnHeader;
				if(objColumnHeader == null) 
					return;

				if (System.Windows.Forms.Cursor.Current == Cursors.Default)
				{
					tmToolTip.Enabled = false;

					if (fDrag != null)
						fDrag.Dispose();
					// The floating label shows the user's name for the column, while the drag data
					// below is the original column key.
					fDrag = new frmDrag(
						renamedFields.ContainsKey(objColumnHeader.Column.Key) ? renamedFields[objColumnHeader.Column.Key] : 
						objColumnHeader.Column.Key);

					// Lets the new drag window appear before `DoDragDrop` enters its modal loop.
					System.Windows.Forms.Application.DoEvents();

					SetDragMouseCursor();

					// `tmDrag` keeps moving the drag window to the cursor while `DoDragDrop`
					// blocks.
					tmDrag.Enabled = true;

					ugEPS.DoDragDrop(objColumnHeader.Column.Key, DragDropEffects.Link);
			
					HideDrag();
				}
			}
		}

		/// <summary>
		/// Stops the follow timer and disposes the drag window; `fDrag` must already exist.
		/// </summary>
		public void HideDrag()
		{
			tmDrag.Enabled = false;
			fDrag.Dispose();
		}

		private void SetDragMouseCursor()
		{
			// Places the drag window 37 pixels above the cursor.
			fDrag.Location = new Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y - 37);
		}

		/// <summary>
		/// Ends any drag candidate and removes the drag window when the button is released.
		/// </summary>
		private void ugEPS_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			c_blnGrid1LeftMouseDown = false;

			if (fDrag != null)
				fDrag.Dispose();
			tmDrag.Enabled = false;
		}

		private void utAlroRix_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
		}

		/// <summary>
		/// Builds a new Result table with one column per mapped target field, in `mappedFields`
		/// order, copying trimmed source values row by row. Non-empty values of fields whose name
		/// contains "phone" are parsed. A country code of 0 or less adds a "warning" column in
		/// first position and keeps the raw value. Otherwise the formatted number is used, and
		/// "&lt;field&gt; Country Calling Code" and, when there is optional info, "&lt;field&gt;
		/// Ext" columns are added. The result is bound to `fResult`, and mapped source headers are
		/// made bold.
		/// </summary>
		public void MakeResult()
		{
			short iCtyCode;
			string sSubscriberNumber;
			string sOptionalInfo;

			DataSet ds1 = new DataSet();
			ds1.Tables.Add("Result");
			DataTable dt = ds1.Tables["Result"];

			foreach (string ebField in mappedFields.Keys)
			{
				dt.Columns.Add(ebField);
			}

			foreach (DataRow dr in ds.Tables["SourceMCL2"].Rows)
			{
				DataRow newRow = dt.NewRow();
				foreach (string ebField in mappedFields.Keys)
				{
					string fieldValue = dr[mappedFields[ebField]].ToString();
					fieldValue = fieldValue.Trim();
					//телефонен номер и не празен
					if (!string.IsNullOrEmpty(fieldValue) && (ebField.ToLower().IndexOf("phone") >= 0))
					{
						int country = 0;
						// A source country is looked up only when a target field named "Country"
						// is mapped. If the name is not found, a warning is recorded and `country`
						// stays 0.
						if (dt.Columns.Contains("Country"))
						{
							string countryname = dr[mappedFields["Country"]].ToString();
							DataRow[] dre = _DS_DIAL_CODE.Tables["Country"].Select(
								String.Format("CountryName='{0}'",  countryname.Replace("'", "''")));
							if (dre.Length == 0)
							{
								string msg = String.Format("Not found Country: '{0}'! ",
									countryname);
								Logger.WriteText(msg, Logger.InfoImportance.Error);
								if (!dt.Columns.Contains("warning"))
								{
									DataColumn newColumn = dt.Columns.Add("warning");
									newColumn.SetOrdinal(0);
								}
								newRow["warning"] = newRow["warning"].ToString() + msg;
							}
							else
							{
								country = (int)dre[0]["UID"];
							}
						}

						string newText = Util.ParsePhoneNumber.Parse(
							_DS_DIAL_CODE, _IsAmericaPhoneNumbers, country,
							(short)_DefaultCountryCode, fieldValue, out iCtyCode,
							out sOptionalInfo, out sSubscriberNumber);


						if (iCtyCode <= 0)
						{
							if (!dt.Columns.Contains("warning"))
							{
								DataColumn newColumn = dt.Columns.Add("warning");
								newColumn.SetOrdinal(0);
							}
							newRow["warning"] = newRow["warning"].ToString() + 
								String.Format("Invalid country code in phone number '{0}'!",  fieldValue);
						}
						else												
						{
							fieldValue = newText;
							string codeField = ebField + " Country Calling Code";
							if (!dt.Columns.Contains(codeField))
							{
								DataColumn newColumn = dt.Columns.Add(codeField);
								// Inserting at the field's own index puts the new column just
								// before the field. With First Name and Mobile Phone mapped, the
								// order becomes First Name, Mobile Phone Country Calling Code,
								// Mobile Phone. An Ext column then lands between the code column
								// and the field.
								newColumn.SetOrdinal(dt.Columns.IndexOf(ebField));
							}
							newRow[codeField] = iCtyCode;

							if (!string.IsNullOrEmpty(sOptionalInfo))
							{
								string extField = ebField + " Ext";
								if (!dt.Columns.Contains(extField))
								{
									DataColumn newColumn = dt.Columns.Add(extField);
									newColumn.SetOrdinal(dt.Columns.IndexOf(ebField));
								}
								newRow[extField] = sOptionalInfo;
							}
						}
					}
					newRow[ebField] = fieldValue;
				}
				dt.Rows.Add(newRow);
			}
			fResult.ugResult.DataSource = dt.DefaultView;
			fResult.ugResult.DataBind();

			UltraGridBand band = ugEPS.DisplayLayout.Bands[0];
			foreach (UltraGridColumn column in band.Columns)
			{
				column.Header.Appearance.FontData.Bold = mappedFields.ContainsValue(column.Key) ? DefaultableBoolean.True : DefaultableBoolean.False;
			}

			fResult.usbStatus.Text = String.Format("Columns: {0} Rows: {1}", dt.Columns.Count, dt.Rows.Count);

		}

		/// <summary>
		/// Cycles the column widths. Header → Expand sizes each column to the visible rows'
		/// contents. Expand → Collapse shares the grid width among the visible columns. Collapse →
		/// Header refits the widths to the captions. The button text names the next action.
		/// </summary>
		public void btExpand_Click(object sender, System.EventArgs e)
		{
			Cursor cur = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				if (isExpand == ColumnExpand.Header)
				{
					isExpand = ColumnExpand.Expand;
					foreach (UltraGridColumn col in ugEPS.DisplayLayout.Bands[0].Columns)
					{
						col.PerformAutoResize(PerformAutoSizeType.VisibleRows, true);
					}

					btExpand.Text = "Collapse columns";
				}
				else if (isExpand == ColumnExpand.Expand)
				{
					isExpand = ColumnExpand.Collapse;

					int count = 0;
					foreach (UltraGridColumn col in ugEPS.DisplayLayout.Bands[0].Columns)
					{
						if (!col.Hidden)
							count++;
					}

					// Fractional leftover pixels are spread by accumulation. Example: width 1002
					// over 4 columns gives 250 each with 2 pixels left over, so `dr` is 0.5. The
					// running sum reaches 1 at the 2nd and 4th columns, giving widths 250, 251,
					// 250, 251, which total 1002.
					int width = ugEPS.Width - 3 /*right border - 3px*/; 
					int wideth = width / count;
					int rem = width - wideth * count;
					double dr = ((double)rem) / count;
					double drem = 0;

					foreach (UltraGridColumn col in ugEPS.DisplayLayout.Bands[0].Columns)
					{
						drem += dr;
						if (drem >= 1)
						{
							drem -= 1;
							col.Width = wideth + 1;
						}
						else
						{
							col.Width = wideth;
						}
					}

					btExpand.Text = "Fit to headers";
				}
				else
				{
					isExpand = ColumnExpand.Header;

					FitHeaders();

					btExpand.Text = "Expand columns";
				}
			}
			finally
			{
				Cursor.Current = cur;
			}
		
		}

		/// <summary>
		/// Records the visibility. While "show hidden" is on, only a repaint happens; the stored
		/// value takes effect when hidden columns are hidden again. The column check skips the grid
		/// before it has any columns.
		/// </summary>
		public void ChangeVisibility(string column, bool is_visible)
		{
			FieldsVisibility[column] = is_visible;
			if (!isShowHidden)

			{
				if (ugEPS.DisplayLayout.Bands[0].Columns.Count > 0)
					ugEPS.DisplayLayout.Bands[0].Columns[column].Hidden = !is_visible;
			}
			else
			{
				ugEPS.Refresh();
			}

			StartCalcStatus();

			isChanged = true;
		}

		/// <summary>
		/// The column must already be a key in `FieldsVisibility`.
		/// </summary>
		public void InverseVisibility(string column)
		{
			ChangeVisibility(column, !FieldsVisibility[column]);
		}

		/// <summary>
		/// Hiding empty columns hides only the visible ones that have no value. Showing them again
		/// reapplies the stored visibility through `DoShowHidden`.
		/// </summary>
		public void btHideEmpty_Click(object sender, System.EventArgs e)
		{
			isShowEmpty = !isShowEmpty;

			if (!isShowEmpty)
			{
				btHideEmpty.Text = "Show empty";

				HideEmpty(true);
			}
			else
			{
				btHideEmpty.Text = "Hide empty";

				DoShowHidden();
			}

			StartCalcStatus();
		}

		/// <summary>
		/// Counts columns with no non-blank value in any row of the bound view. When `is_need_hide`
		/// is true, it also hides such columns. It never unhides a column and leaves
		/// `FieldsVisibility` unchanged, so `DoShowHidden` undoes what it hid.
		/// </summary>
		private int HideEmpty(bool is_need_hide)
		{
			int count = 0;
			foreach (UltraGridColumn col in ugEPS.DisplayLayout.Bands[0].Columns)
			{
				bool hasValue = false;
				foreach(DataRowView drv in ( ugEPS.DataSource as DataView))
				{
					if ((drv[ col.Key ] != null) && (drv[ col.Key ] != DBNull.Value) && (drv[ col.Key ].ToString().Trim() != ""))
					{
						hasValue = true;
						break;
					}
				}

				if (!hasValue)
					count++;
				if (is_need_hide && !col.Hidden)
					col.Hidden = !hasValue;
			}
			return count;
		}

		public void btShowHidden_Click(object sender, System.EventArgs e)
		{
			isShowHidden = !isShowHidden;

			DoShowHidden();
		}

		/// <summary>
		/// Applies `FieldsVisibility` to every column, or shows every column while `isShowHidden`
		/// is on.
		/// </summary>
		private void DoShowHidden()
		{
			if (!isShowHidden)
			{
				btShowHidden.Text = "Show hidden";

				foreach (UltraGridColumn col in ugEPS.DisplayLayout.Bands[0].Columns)
				{
					col.Hidden = !FieldsVisibility[col.Key];
				}
			}
			else
			{
				btShowHidden.Text = "Hide hidden";
				foreach (UltraGridColumn col in ugEPS.DisplayLayout.Bands[0].Columns)
				{
					col.Hidden = false;
				}
			}
			StartCalcStatus();
		}

		/// <summary>
		/// Clearing first puts back the columns hidden by earlier mappings, then the four default
		/// mappings are applied again.
		/// </summary>
		public void btRestoreDefault_Click(object sender, System.EventArgs e)
		{
			isChanged = true;

			DeleteAllMapping();
			AddMapping("First Name", "FirstName");
			AddMapping("Last Name", "LastName");
			AddMapping("Mobile Phone", "MobilePhone");
			AddMapping("E-mail Address", "SMTP");

			MakeResult();

			SetTree();
		}

		/// <summary>
		/// Leaves only the first and last name mappings.
		/// </summary>
		public void btClear_Click(object sender, System.EventArgs e)
		{
			isChanged = true;

			DeleteAllMapping();

			AddMapping("First Name", "FirstName");
			AddMapping("Last Name", "LastName");

			MakeResult();
			SetTree();
		}

		public void SetTree()
		{
			SetTree(true);
		}

		/// <summary>
		/// Makes mapped fields bold. When `is_need_expand` is true, it also makes a section bold
		/// and expanded if any of its fields is mapped, and collapsed otherwise.
		/// </summary>
		public void SetTree(bool is_need_expand)
		{
			if (isTreeView)
			{
				foreach (UltraTreeNode mainNode in mapping.utAlroRix.Nodes)
				{
					bool isSometingIsBold = false;
					foreach (UltraTreeNode node in mainNode.Nodes)
					{
						string nodeText = node.Text;
						if (!mappedFields.ContainsKey(nodeText))
						{
							node.Text = nodeText;
							node.Override.NodeAppearance.FontData.Bold = DefaultableBoolean.False;
						}
						else
						{    
							node.Override.NodeAppearance.FontData.Bold = DefaultableBoolean.True;
							isSometingIsBold = true;
						}
					}
					if (is_need_expand)
					{
						if (isSometingIsBold)
						{
							mainNode.Override.NodeAppearance.FontData.Bold = DefaultableBoolean.True;
							mainNode.Expanded = true;
						}
						else
						{
							mainNode.Override.NodeAppearance.FontData.Bold = DefaultableBoolean.False;
							mainNode.Expanded = false;
						}
					}
				}
			}
			else
			{
				foreach (UltraTreeNode node in mapping.utAlroRix.Nodes)
				{
					string nodeText = node.Text;
					if (!mappedFields.ContainsKey(nodeText))
					{
						node.Override.NodeAppearance.FontData.Bold = DefaultableBoolean.False;
					}
					else
					{    
						node.Override.NodeAppearance.FontData.Bold = DefaultableBoolean.True;   
					}
				}
			}

			mapping.ReDrawTree();

			StartCalcStatus();
		}

		/// <summary>
		/// Makes the first expanded section the tree's active node, if there is one.
		/// </summary>
		private void SetActiveFirstNode()
		{
				foreach (UltraTreeNode mainNode in mapping.utAlroRix.Nodes)
				{
					if (mainNode.Expanded)
					{
						mapping.utAlroRix.ActiveNode = mainNode;
						return;
					}
				}

		}

		/// <summary>
		/// Hides or shows the mapping form, then gives focus back to the grid form.
		/// </summary>
		public void btShowMapping_Click(object sender, System.EventArgs e)
		{
			if (mapping.Visible)
			{
				mapping.Hide();
			}
			else
			{
				mapping.Show();
			}

            this.Focus();
		}

		public void btShowResult_Click(object sender, System.EventArgs e)
		{
			if (fResult.Visible)
			{
				fResult.Hide();
			}
			else
			{
				ShowResult();
			}

            this.Focus();
		}

		public void ShowResult()
		{
			fResult.Show();
			if (isFirstShowResult)
			{
				isFirstShowResult = false;
				fResult.Top = this.Bottom;
				fResult.Left = this.Left;
			}
		}
		
		/// <summary>
		/// Sets or replaces the source column for a target field and hides that source column.
		/// Replacing an existing entry does not re-show the column it mapped before.
		/// </summary>
		public void AddMapping(string alroRix, string ia)
		{
			isChanged = true;

			mappedFields[alroRix] = ia;
			ChangeVisibility(ia, false);
		}

		/// <summary>
		/// The target must already be mapped, because the indexer is read before the removal. Its
		/// source column is shown again.
		/// </summary>
		public void DeleteMapping(string alroRix)
		{
			isChanged = true;

			string ia = mappedFields[alroRix];
			mappedFields.Remove(alroRix);
			ChangeVisibility(ia, true);
		}

		public void DeleteAllMapping()
		{
			// Keys are copied first because `DeleteMapping` removes entries from the dictionary
			// being walked.
			string[] vs = new string[mappedFields.Count];
			mappedFields.Keys.CopyTo(vs, 0);
			foreach (string s in vs)
				DeleteMapping(s);
		}

		/// <summary>
		/// Toggles the visibility of the column whose header was right-clicked.
		/// </summary>
		public void miHide_Click(object sender, System.EventArgs e)
		{
			InverseVisibility((string)cmsHide.Tag);
		}

		/// <summary>
		/// Over a column header, prepares a tooltip with the column's name and arms `tmToolTip`, so
		/// it appears after 1500 ms. Moving off any header cancels and clears the tooltip.
		/// </summary>
		private void ugEPS_MouseEnterElement(object sender, Infragistics.Win.UIElementEventArgs e)
		{
			UIElement objUIElement = e.Element;
			if(objUIElement == null)
				return;

			ColumnHeader objColumnHeader = objUIElement.GetContext(typeof(ColumnHeader)) as ColumnHeader;

			if (objColumnHeader == null)
			{
				tmToolTip.Enabled = false;
				ultraToolTipManager1.HideToolTip();
				ultraToolTipManager1.SetUltraToolTip(ugEPS, null);
				return;
			}

			UltraToolTipInfo toolTipInfo = new UltraToolTipInfo(GetToolTip(objColumnHeader.Column.Key), 
				ToolTipImage.Default, "", DefaultableBoolean.True);
			ultraToolTipManager1.SetUltraToolTip(ugEPS, toolTipInfo);

			lastToolTipPos = Cursor.Position;
			try
			{
				tmToolTip.Enabled = true;
			}
			catch (System.Exception)
			{
				isGridToolTip = false;
			}
			isGridToolTip = true;
		}

		/// <summary>
		/// One-shot: the timer turns itself off before showing the tooltip at the last recorded
		/// cursor position.
		/// </summary>
		private void tmToolTip_Tick(object sender, System.EventArgs e)
		{
			tmToolTip.Enabled = false;
			if (isGridToolTip)
				ultraToolTipManager1.ShowToolTip(ugEPS, lastToolTipPos);
			else
				ultraToolTipManager1.ShowToolTip(mapping.utAlroRix, lastToolTipPos);
		}

		/// <summary>
		/// Renames a column's header when the dialog returns Yes. The new name may not equal
		/// another column's current name, which is its rename if it has one and its key otherwise.
		/// Example: once "Company" is renamed "Firm", renaming "Title" to "Firm" is refused, but
		/// "Title" may become "Company".
		/// </summary>
		private void miRenameColumn_Click(object sender, System.EventArgs e)
		{
			string key = (string)cmsHide.Tag;
			string caption = key;
			if (renamedFields.ContainsKey(key))
				caption = renamedFields[key];
			using (frmRename frm = new frmRename(caption))
			{
				if (frm.ShowDialog() == System.Windows.Forms.DialogResult.Yes)
				{
					if (renamedFields.ContainsKey(key) && (renamedFields[key] == frm.newName))
						return;
					UltraGridBand band = ugEPS.DisplayLayout.Bands[0];

					foreach (UltraGridColumn column in band.Columns)
					{
						string col = column.Key;
						if (col == key)
							continue;
						if (renamedFields.ContainsKey(col))
							col = renamedFields[col];
						if (col == frm.newName)
						{
							MessageBox.Show(this, String.Format(
								"Column name '{0}' is already used by original column name '{1}'. Please select another column name.", 
								frm.newName, column.Key), "TBL manager");
							return;
						}
					}

					renamedFields[key] = frm.newName;
					foreach (UltraGridColumn column in band.Columns)
					{
						if (column.Key == key)
						{
							column.Header.Caption = frm.newName;
							break;
						}
					}
					mapping.ReDrawTree();

					isChanged = true;
				}
			}
		}

		/// <summary>
		/// A renamed column's tooltip shows the new name and then the original key on separate
		/// lines.
		/// </summary>
		public string GetToolTip(string field)
		{
			if (renamedFields.ContainsKey(field))
				return String.Format("{0}\nOriginal name:\n{1}", renamedFields[field], field);
			return field;
		}

		/// <summary>
		/// Stops a pending tooltip so it does not appear over the open menu.
		/// </summary>
		private void cmsHide_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			tmToolTip.Enabled = false;
		}

		private void tmDrag_Tick(object sender, System.EventArgs e)
		{
			SetDragMouseCursor();
		}

		/// <summary>
		/// Writes `mapping` with three child sections in this order: `fieldsmapping` (ia, alrorix),
		/// `fieldsrename` (ia, name) and `fieldsnonvisible` (ia). `DoLoadMapping` reads them by
		/// position. Hidden columns that are mapped are left out of the hidden list, because
		/// loading the mapping hides them again.
		/// </summary>
		public void btSaveMapping_Click(object sender, System.EventArgs e)
		{
			string fileName = tbl.FileNameDefault;

			XmlDocument doc = new XmlDocument();
			XmlNode xmlnode = doc.CreateNode(XmlNodeType.XmlDeclaration, null, null);
			doc.AppendChild(xmlnode);
			XmlNode mappingNode = doc.CreateNode(XmlNodeType.Element, "mapping", "");
			doc.AppendChild(mappingNode);

			XmlNode fieldsMappingNode = doc.CreateNode(XmlNodeType.Element, "fieldsmapping", "");
			mappingNode.AppendChild(fieldsMappingNode);

			foreach (string ebField in mappedFields.Keys)
			{
				XmlNode node = doc.CreateNode(XmlNodeType.Element, "add", "");
				XmlAttribute attribute = doc.CreateAttribute("ia");
				attribute.InnerText = mappedFields[ebField];
				node.Attributes.Append(attribute);
				attribute = doc.CreateAttribute("alrorix");
				attribute.InnerText = ebField;
				node.Attributes.Append(attribute);
				fieldsMappingNode.AppendChild(node);
			}

			XmlNode fieldsRenameNode = doc.CreateNode(XmlNodeType.Element, "fieldsrename", "");
			mappingNode.AppendChild(fieldsRenameNode);

			foreach (string ia in renamedFields.Keys)
			{
				XmlNode node = doc.CreateNode(XmlNodeType.Element, "add", "");
				XmlAttribute attribute = doc.CreateAttribute("ia");
				attribute.InnerText = ia;
				node.Attributes.Append(attribute);
				attribute = doc.CreateAttribute("name");
				attribute.InnerText = renamedFields[ia];
				node.Attributes.Append(attribute);
				fieldsRenameNode.AppendChild(node);
			}

			XmlNode fieldsNonVisibleNode = doc.CreateNode(XmlNodeType.Element, "fieldsnonvisible", "");
			mappingNode.AppendChild(fieldsNonVisibleNode);

			foreach (string ia in FieldsVisibility.Keys)
			{
				if (FieldsVisibility[ia])
					continue;
				if (mappedFields.ContainsValue(ia))
					continue;
				XmlNode node = doc.CreateNode(XmlNodeType.Element, "add", "");
				XmlAttribute attribute = doc.CreateAttribute("ia");
				attribute.InnerText = ia;
				node.Attributes.Append(attribute);
				fieldsNonVisibleNode.AppendChild(node);
			}

			emailStorage.SaveXml(fileName, doc);
			isChanged = false;
		}

        /// <summary>
        /// Expects the root element to be the second child node, after the XML declaration. Copies
        /// into `tbl` only the attributes that are present.
        /// </summary>
        public void DoLoadMappingHeader(string p)
        {
            XmlDocument doc = emailStorage.LoadXml(p);
			if (doc == null)
				return;
			XmlNode mappingNode = doc.ChildNodes[1];
			if (mappingNode.Attributes["tbl_name"] != null)
			{
				tbl.name = mappingNode.Attributes["tbl_name"].InnerText;
			}
			if (mappingNode.Attributes["original_name"] != null)
			{
				tbl.originalMCL = mappingNode.Attributes["original_name"].InnerText;
			}
			if (mappingNode.Attributes["original_name_id"] != null)
			{
				tbl.originalMCLid = mappingNode.Attributes["original_name_id"].InnerText;
			}
			if (mappingNode.Attributes["original_id"] != null)
			{
				tbl.id = mappingNode.Attributes["original_id"].InnerText;
			}
			if (mappingNode.Attributes["login"] != null)
			{
				tbl.login = mappingNode.Attributes["login"].InnerText;
			}
			if (mappingNode.Attributes["password"] != null)
			{
				tbl.password = mappingNode.Attributes["password"].InnerText;
			}
			if (mappingNode.Attributes["url"] != null)
			{
				tbl.url = mappingNode.Attributes["url"].InnerText;
			}
        }

        /// <summary>
        /// Resets every column to visible and clears the mappings before reading the three sections
        /// by position. Mappings whose source column no longer exists are skipped; renames and
        /// hidden entries are not checked. Visibility is applied through `DoShowHidden` rather than
        /// `ChangeVisibility`. Every header caption is reset, so columns without a saved rename
        /// show their keys again.
        /// </summary>
        public void DoLoadMapping(string p)
        {
            XmlDocument doc = emailStorage.LoadXml(p);
			if (doc == null)
				return;

			string[] keys = new string[FieldsVisibility.Keys.Count];
			FieldsVisibility.Keys.CopyTo(keys, 0);
			foreach (string key in keys)
				FieldsVisibility[key] = true;

			mappedFields.Clear();

			if (doc.ChildNodes[1].ChildNodes.Count > 0)
			{
				foreach (XmlNode node in doc.ChildNodes[1].ChildNodes[0])
				{
					string ia = node.Attributes["ia"].InnerText;
					string alrorix = node.Attributes["alrorix"].InnerText;
					if (ds.Tables["SourceMCL2"].Columns.Contains(ia))
					{
						mappedFields[alrorix] = ia;
						FieldsVisibility[ia] = false;
					}
				}
			}

			renamedFields.Clear();

			if (doc.ChildNodes[1].ChildNodes.Count > 1)
			{
				foreach (XmlNode node in doc.ChildNodes[1].ChildNodes[1])
				{
					string ia = node.Attributes["ia"].InnerText;
					string name = node.Attributes["name"].InnerText;

					renamedFields[ia] = name;
				}
			}

			if (doc.ChildNodes[1].ChildNodes.Count > 2)
			{
				foreach (XmlNode node in doc.ChildNodes[1].ChildNodes[2])
				{
					string ia = node.Attributes["ia"].InnerText;

					FieldsVisibility[ia] = false;
				}
			}

			// Rebuilds the tree with the current search text so the bold styling matches the
			// loaded mappings.
			CreateTree(mapping.tbSearch.Text);

			DoShowHidden();

			UltraGridBand band = ugEPS.DisplayLayout.Bands[0];
			foreach (UltraGridColumn column in band.Columns)
			{
				string s = column.Key;
				if (renamedFields.ContainsKey(s))
					s = renamedFields[s];
				column.Header.Caption = s;
			}

			SetActiveFirstNode();

			MakeResult();

			isChanged = false;
		}

		/// <summary>
		/// One-shot status update. The empty-column count is worked out only on the first tick and
		/// reused afterwards. Example: 10 columns with 1 visible and 0 empty gives "1 of 10 column
		/// is shown. 9 columns are hidden. 0 columns are empty in every row."
		/// </summary>
		private void tmLoad_Tick(object sender, System.EventArgs e)
		{
			tmLoad.Enabled = false;
			UltraGridBand band = ugEPS.DisplayLayout.Bands[0];
			int cnt = band.Columns.Count;
			int cnt1 = 0;
			foreach (UltraGridColumn col in band.Columns)
			{
				if (!col.Hidden)
					cnt1++;
			}
			if (emptyColumns < 0)
			{
				emptyColumns = HideEmpty(false);
			}
			usbStatus.Text = String.Format("{0} of {1} column{4} shown. {2} column{5} hidden. {3} column{6} empty in every row.", 
				cnt1, cnt, cnt - cnt1, emptyColumns, (cnt1 == 1) ? " is" : "s are", (cnt - cnt1 == 1) ? " is" : "s are", 
				(emptyColumns == 1) ? " is" : "s are");

			if (isFirstShow) 
			{
				isFirstShow = false;
				this.Focus();
			}
		}

		bool isFirstShow = true;

		/// <summary>
		/// Enables the one-shot status timer, so several calls before it fires lead to a single
		/// status update.
		/// </summary>
		public void StartCalcStatus()
		{
			tmLoad.Enabled = true;
		}

		/// <summary>
		/// Closes the companion forms, lets the wizard continue and notifies the waiting form.
		/// </summary>
		private void frmMain_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			mapping.Close();
			fResult.Close();
			if (mainForm != null)
				mainForm.CanContinue = true;
			if (waitForCloseForm != null)
				waitForCloseForm.FormIsClosed();
		}

		/// <summary>
		/// Holds the wizard until this form closes and tags five of the result form's buttons "no".
		/// </summary>
		public void SetMainForm(welvitec.frmWizard3 _main)
		{
			mainForm = _main;
			mainForm.CanContinue = false;

			if (_main != null)
			{
				this.fResult.btExportLog.Tag = "no";
				this.fResult.btLoadEBData.Tag = "no";
				this.fResult.btRunExport.Tag = "no";
				this.fResult.btSheduler.Tag = "no";
				this.fResult.ubDelete.Tag = "no";
			}
		}

		/// <summary>
		/// Asks to save only when the user closes the form with changes. Cancel keeps the form
		/// open, Yes saves, and No drops the changes by clearing `isChanged`.
		/// </summary>
		public void frmMain_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (isChanged && (e.CloseReason == CloseReason.UserClosing))
			{
				DialogResult r = MessageBox.Show("You have changes. Do you want to save them?", "Close mapping",
				                                 MessageBoxButtons.YesNoCancel);
				if (r == DialogResult.Cancel)
				{
					e.Cancel = true;
				}
				else if (r == DialogResult.Yes)
				{
					btSaveMapping_Click(null, null);
				}
				else
				{
					isChanged = false;
				}
			}
		}

		public void btProperties_Click(object sender, System.EventArgs e)
		{
			welvitec.frmProperties frm = new welvitec.frmProperties(tbl, tbl.FileName);
			frm.ShowDialog();
			// The properties dialog can change the list's name, so the captions are rebuilt.
			SetCaption();
		}
    }
}
