/*
 * Lays out a main form and two child forms, mapping and fResult, as MDI children under one toolbar
 * panel. On the first visible change with fMain set, it subscribes to their move, resize and
 * activate events. It keeps the main form at the top-left corner, mapping along the top edge to
 * its right, and fResult along the left edge below it, and it routes toolbar clicks to handlers on
 * those forms. Resizing the container rescales the main form in proportion, and the static mutex
 * helpers must be called as isFirstInstance, then FinishMutex.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Infragistics.Win;
using Infragistics.Win.Misc;


namespace welvitec
{
  public class fMDIForm: Form
  {
    public Panel pnControl;

    private System.Windows.Forms.ImageList ilButtonsMain;
    private System.ComponentModel.IContainer components = null;
    private UltraButton btShowHidden;
    private UltraButton btExpand;
    private UltraButton btShowMapping;
    private UltraButton btHideEmpty;
    private UltraButton btRestoreDefault;
    private PictureBox pbSplitter2;
    private UltraButton btClear;
    private PictureBox pbSplitter1;
    private UltraButton btShowResult;
    private System.Windows.Forms.ImageList ilButtonMapping;
    private UltraButton ubSingle;
    private UltraButton btSaveMapping;
    private System.Windows.Forms.ImageList ilButtonResult;
    private UltraButton ubDelete;
    private UltraButton btRunExport;
    private UltraButton btExportLog;
    private UltraButton btSheduler;
    private UltraButton btLoadEBData;
    private UltraButton ubSetStartPos;
    private PictureBox pictureBox2;
    private PictureBox pbSplitter4;

    /// <summary>
    /// Shared by the two static helpers; mutexOwned records whether the constructor call below
    /// created the mutex and so holds it.
    /// </summary>
    private static Mutex mutex = null;
    private static bool mutexOwned = false;

    // isFirst - флаг первой установки видимости внутренних форм
    private bool isFirst = true;
    /// <summary>
    /// Must be assigned before the form is first shown; while it is null the wiring below is
    /// deferred and DoKoefResize does nothing.
    /// </summary>
    public Alrorix.frmMain fMain = null;

    public fMDIForm()
    {
      InitializeComponent();
      this.IsMdiContainer=true;
    }

    public void addForm(Form f)
    {
      f.MdiParent=this;
    }

    private void fMDIForm_VisibleChanged(object sender, System.EventArgs e)
    {
      // isFirst makes the wiring run once, so handlers are never subscribed twice.
      if (isFirst && fMain != null)
      {
        fMain.SetStartPosition(this);
        isFirst = false;

        fMain.ResizeEnd += new EventHandler(fMain_ResizeEnd);
        fMain.LocationChanged += new EventHandler(fMain_LocationChanged);
        fMain.Activated += new EventHandler(fMain_Activated);
        fMain.mapping.ResizeEnd += new EventHandler(mapping_ResizeEnd);
        fMain.mapping.LocationChanged += new EventHandler(mapping_LocationChanged);
        fMain.mapping.Activated += new EventHandler(mapping_Activated);
        fMain.mapping.VisibleChanged += new EventHandler(mapping_VisibleChanged);
        fMain.fResult.ResizeEnd += new EventHandler(fResult_ResizeEnd);
        fMain.fResult.LocationChanged += new EventHandler(fResult_LocationChanged);
        fMain.fResult.Activated += new EventHandler(fResult_Activated);
        fMain.fResult.VisibleChanged += new EventHandler(fResult_VisibleChanged);

        fMain.MaximizeBox = false;
        fMain.MinimizeBox = false;
        
        // The children's own toolbars are hidden because this form's pnControl carries their
        // buttons instead.
        fMain.pnControl.Visible = false;

        fMain.mapping.MaximizeBox = false;
        fMain.mapping.MinimizeBox = false;
        fMain.mapping.pnControl.Visible = false;

        fMain.fResult.MaximizeBox = false;
        fMain.fResult.MinimizeBox = false;
        fMain.fResult.pnControl.Visible = false;

        // Передаём обработчики на главную форму

        btExpand.Click += fMain.btExpand_Click;
        btShowHidden.Click += fMain.btShowHidden_Click;
        btHideEmpty.Click += fMain.btHideEmpty_Click;
        btShowMapping.Click += fMain.btShowMapping_Click;
        btShowResult.Click += fMain.btShowResult_Click;
        btRestoreDefault.Click += fMain.btRestoreDefault_Click;
        btClear.Click += fMain.btClear_Click;

        ubSingle.Click += fMain.mapping.ubSingle_Click;
        btSaveMapping.Click += fMain.mapping.btSaveMapping_Click;

        ubDelete.Click += fMain.fResult.ubDelete_Click;
        btRunExport.Click += fMain.fResult.btLoadEBData_Click;
        btExportLog.Click += fMain.fResult.btExportLog_Click;
        btSheduler.Click += fMain.fResult.btSheduler_Click;
        btLoadEBData.Click += fMain.fResult.btLoadEBData2_Click;

        // The main form's button fields are replaced with these toolbar instances, so its code
        // updates the buttons the user actually sees.
        fMain.btShowHidden = btShowHidden;
        fMain.btHideEmpty = btHideEmpty;
        fMain.btExpand = btExpand;
        fMain.mapping.ubSingle = ubSingle;

        // Tags are copied from fResult's own buttons, overriding the designer's "Result", so
        // doActivate matches whatever names that form uses.
        btExportLog.Tag = fMain.fResult.btExportLog.Tag;
        btLoadEBData.Tag = fMain.fResult.btLoadEBData.Tag;
        btRunExport.Tag = fMain.fResult.btRunExport.Tag;
        btSheduler.Tag = fMain.fResult.btSheduler.Tag;
        ubDelete.Tag = fMain.fResult.ubDelete.Tag;
      }
    }

    private void fResult_VisibleChanged(object sender, System.EventArgs e)
    {
      if (fMain.fResult.Visible)
      {
        // 61 is the designer height of pnControl and 5 is a margin; with ClientSize height 324 the
        // main form gets (324 - 66) / 2 = 129, half the space below the toolbar.
        fMain.Height = ((this.ClientSize.Height - 5 - 61) / 2);
      }
      fMain.SetPosition(this);
    }

    private void mapping_VisibleChanged(object sender, System.EventArgs e)
    {
      if (fMain.mapping.Visible)
      {
        // The main form takes the width left over beside mapping: a 968-wide client gives 963 -
        // mapping.Width.
        int w = (this.ClientSize.Width - 5);
        fMain.mapping.isFirst = true;
        fMain.mapping.ReDrawTree();
        fMain.Width = (w - fMain.mapping.Width);
      }
      fMain.SetPosition(this);
    }

    private void fResult_Activated(object sender, System.EventArgs e)
    {
      doActivate("Result");
    }

    private void mapping_Activated(object sender, System.EventArgs e)
    {
      doActivate("Mapping");
    }

    private void doActivate(string name)
    {
      // Controls without a string Tag, such as btShowMapping, btShowResult and btSaveMapping, are
      // left visible whichever child is active.
      foreach (System.Windows.Forms.Control c in this.pnControl.Controls)
        if (c.Tag is string)
          c.Visible = c.Tag.ToString() == name;
    }

    private void fMain_Activated(object sender, System.EventArgs e)
    {
      doActivate("Main");
    }

    private void fResult_LocationChanged(object sender, System.EventArgs e)
    {
      // fResult is held at the left edge, and the main form's height follows fResult's top so it
      // fills the space above.
      if (fMain.fResult.Left != 0) fMain.fResult.Left = 0;
      fMain.Height = fMain.fResult.Top;
    }

    private void fResult_ResizeEnd(object sender, System.EventArgs e)
    {
      fMain.Width = fMain.fResult.Width;
      fMain.SetPosition(this);
    }

    private void mapping_ResizeEnd(object sender, System.EventArgs e)
    {
      fMain.SetPosition(this);
    }

    private void mapping_LocationChanged(object sender, System.EventArgs e)
    {
      // mapping is held at the top edge, and the main form's width follows mapping's left edge.
      if (fMain.mapping.Top != 0) fMain.mapping.Top = 0;
      fMain.Width = fMain.mapping.Left;
    }

    private void fMain_LocationChanged(object sender, System.EventArgs e)
    {
      // The main form is held at the client origin.
      if (fMain.Left != 0) fMain.Left = 0;
      if (fMain.Top != 0) fMain.Top = 0;
    }

    private void fMain_ResizeEnd(object sender, System.EventArgs e)
    {
      fMain.SetPosition(this);
    }

    private void fMDIForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
      // The main form's closing logic decides, and can cancel this close through e. When the main
      // form is hidden, the container closes without consulting it.
      if (fMain != null && fMain.Visible)
      {
        fMain.frmMain_FormClosing(sender, e);
        if (!e.Cancel)
        {
          fMain.Close();
        }
      }
    }

    #region Dispose
    protected override void Dispose( bool disposing )
    {
      if( disposing && (components != null) ) {
        components.Dispose();
      }
      base.Dispose( disposing );
    }
    #endregion

    #region Designer generated code
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fMDIForm));
      Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance34 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance35 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance36 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance37 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance38 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance39 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance40 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance41 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance42 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance43 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance44 = new Infragistics.Win.Appearance();
      this.pnControl = new System.Windows.Forms.Panel();
      this.ubSetStartPos = new Infragistics.Win.Misc.UltraButton();
      this.ilButtonsMain = new System.Windows.Forms.ImageList(this.components);
      this.ubDelete = new Infragistics.Win.Misc.UltraButton();
      this.ilButtonResult = new System.Windows.Forms.ImageList(this.components);
      this.btRunExport = new Infragistics.Win.Misc.UltraButton();
      this.btExportLog = new Infragistics.Win.Misc.UltraButton();
      this.btSheduler = new Infragistics.Win.Misc.UltraButton();
      this.btLoadEBData = new Infragistics.Win.Misc.UltraButton();
      this.ubSingle = new Infragistics.Win.Misc.UltraButton();
      this.ilButtonMapping = new System.Windows.Forms.ImageList(this.components);
      this.btSaveMapping = new Infragistics.Win.Misc.UltraButton();
      this.btShowHidden = new Infragistics.Win.Misc.UltraButton();
      this.btExpand = new Infragistics.Win.Misc.UltraButton();
      this.btShowMapping = new Infragistics.Win.Misc.UltraButton();
      this.btHideEmpty = new Infragistics.Win.Misc.UltraButton();
      this.btRestoreDefault = new Infragistics.Win.Misc.UltraButton();
      this.btClear = new Infragistics.Win.Misc.UltraButton();
      this.btShowResult = new Infragistics.Win.Misc.UltraButton();
      this.pictureBox2 = new System.Windows.Forms.PictureBox();
      this.pbSplitter2 = new System.Windows.Forms.PictureBox();
      this.pbSplitter1 = new System.Windows.Forms.PictureBox();
      this.pbSplitter4 = new System.Windows.Forms.PictureBox();
      this.pnControl.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbSplitter2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbSplitter1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbSplitter4)).BeginInit();
      this.SuspendLayout();
      // 
      // pnControl
      // 
      this.pnControl.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      this.pnControl.Controls.Add(this.pbSplitter4);
      this.pnControl.Controls.Add(this.ubSetStartPos);
      this.pnControl.Controls.Add(this.pictureBox2);
      this.pnControl.Controls.Add(this.ubDelete);
      this.pnControl.Controls.Add(this.btRunExport);
      this.pnControl.Controls.Add(this.btExportLog);
      this.pnControl.Controls.Add(this.btSheduler);
      this.pnControl.Controls.Add(this.btLoadEBData);
      this.pnControl.Controls.Add(this.ubSingle);
      this.pnControl.Controls.Add(this.btSaveMapping);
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
      this.pnControl.TabIndex = 30;
      // 
      // ubSetStartPos
      // 
      this.ubSetStartPos.AcceptsFocus = false;
      appearance5.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance5.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance5.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      appearance5.Image = "properties.gif";
      appearance5.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
      appearance5.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance5.ImageVAlign = Infragistics.Win.VAlign.Top;
      appearance5.TextHAlignAsString = "Center";
      appearance5.TextVAlignAsString = "Bottom";
      this.ubSetStartPos.Appearance = appearance5;
      this.ubSetStartPos.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonFlat;
      appearance6.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance6.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance6.BorderColor2 = System.Drawing.Color.Gray;
      appearance6.BorderColor3DBase = System.Drawing.Color.White;
      this.ubSetStartPos.HotTrackAppearance = appearance6;
      this.ubSetStartPos.ImageList = this.ilButtonsMain;
      this.ubSetStartPos.ImageSize = new System.Drawing.Size(31, 27);
      this.ubSetStartPos.Location = new System.Drawing.Point(12, 6);
      this.ubSetStartPos.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.ubSetStartPos.Name = "ubSetStartPos";
      appearance7.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance7.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance7.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance7.BorderColor3DBase = System.Drawing.Color.White;
      this.ubSetStartPos.PressedAppearance = appearance7;
      this.ubSetStartPos.ShowFocusRect = false;
      this.ubSetStartPos.ShowOutline = false;
      this.ubSetStartPos.Size = new System.Drawing.Size(93, 45);
      this.ubSetStartPos.TabIndex = 42;
      this.ubSetStartPos.TabStop = false;
      this.ubSetStartPos.Text = "Reset Windows";
      this.ubSetStartPos.UseAppStyling = false;
      this.ubSetStartPos.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
      this.ubSetStartPos.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
      this.ubSetStartPos.Click += new System.EventHandler(this.ubSetStartPos_Click);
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
      // ubDelete
      // 
      this.ubDelete.AcceptsFocus = false;
      appearance8.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance8.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance8.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      appearance8.Image = "delete_contacts.gif";
      appearance8.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
      appearance8.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance8.ImageVAlign = Infragistics.Win.VAlign.Top;
      appearance8.TextHAlignAsString = "Center";
      appearance8.TextVAlignAsString = "Bottom";
      this.ubDelete.Appearance = appearance8;
      this.ubDelete.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonFlat;
      appearance9.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance9.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance9.BorderColor2 = System.Drawing.Color.Gray;
      appearance9.BorderColor3DBase = System.Drawing.Color.White;
      this.ubDelete.HotTrackAppearance = appearance9;
      this.ubDelete.ImageList = this.ilButtonResult;
      this.ubDelete.ImageSize = new System.Drawing.Size(31, 27);
      this.ubDelete.Location = new System.Drawing.Point(559, 10);
      this.ubDelete.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.ubDelete.Name = "ubDelete";
      appearance2.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance2.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance2.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance2.BorderColor3DBase = System.Drawing.Color.White;
      this.ubDelete.PressedAppearance = appearance2;
      this.ubDelete.ShowFocusRect = false;
      this.ubDelete.ShowOutline = false;
      this.ubDelete.Size = new System.Drawing.Size(65, 45);
      this.ubDelete.TabIndex = 40;
      this.ubDelete.TabStop = false;
      this.ubDelete.Tag = "Result";
      this.ubDelete.Text = "Delete All";
      this.ubDelete.UseAppStyling = false;
      this.ubDelete.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
      this.ubDelete.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
      // 
      // ilButtonResult
      // 
      this.ilButtonResult.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilButtonResult.ImageStream")));
      this.ilButtonResult.TransparentColor = System.Drawing.Color.Transparent;
      this.ilButtonResult.Images.SetKeyName(0, "load_EB_data.gif");
      this.ilButtonResult.Images.SetKeyName(1, "scheduler.gif");
      this.ilButtonResult.Images.SetKeyName(2, "logs.gif");
      this.ilButtonResult.Images.SetKeyName(3, "run_export.gif");
      this.ilButtonResult.Images.SetKeyName(4, "delete_contacts.gif");
      // 
      // btRunExport
      // 
      this.btRunExport.AcceptsFocus = false;
      appearance1.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance1.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance1.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      appearance1.Image = "run_export.gif";
      appearance1.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
      appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance1.ImageVAlign = Infragistics.Win.VAlign.Top;
      appearance1.TextHAlignAsString = "Center";
      appearance1.TextVAlignAsString = "Bottom";
      this.btRunExport.Appearance = appearance1;
      this.btRunExport.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonFlat;
      appearance13.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance13.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance13.BorderColor2 = System.Drawing.Color.Gray;
      appearance13.BorderColor3DBase = System.Drawing.Color.White;
      this.btRunExport.HotTrackAppearance = appearance13;
      this.btRunExport.ImageList = this.ilButtonResult;
      this.btRunExport.ImageSize = new System.Drawing.Size(31, 27);
      this.btRunExport.Location = new System.Drawing.Point(365, 10);
      this.btRunExport.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.btRunExport.Name = "btRunExport";
      appearance14.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance14.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance14.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance14.BorderColor3DBase = System.Drawing.Color.White;
      this.btRunExport.PressedAppearance = appearance14;
      this.btRunExport.ShowFocusRect = false;
      this.btRunExport.ShowOutline = false;
      this.btRunExport.Size = new System.Drawing.Size(65, 45);
      this.btRunExport.TabIndex = 39;
      this.btRunExport.TabStop = false;
      this.btRunExport.Tag = "Result";
      this.btRunExport.Text = "Run Now";
      this.btRunExport.UseAppStyling = false;
      this.btRunExport.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
      this.btRunExport.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
      // 
      // btExportLog
      // 
      this.btExportLog.AcceptsFocus = false;
      appearance15.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance15.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance15.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      appearance15.Image = "logs.gif";
      appearance15.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
      appearance15.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance15.ImageVAlign = Infragistics.Win.VAlign.Top;
      appearance15.TextHAlignAsString = "Center";
      appearance15.TextVAlignAsString = "Bottom";
      this.btExportLog.Appearance = appearance15;
      this.btExportLog.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonFlat;
      appearance3.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance3.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance3.BorderColor2 = System.Drawing.Color.Gray;
      appearance3.BorderColor3DBase = System.Drawing.Color.White;
      this.btExportLog.HotTrackAppearance = appearance3;
      this.btExportLog.ImageList = this.ilButtonResult;
      this.btExportLog.ImageSize = new System.Drawing.Size(31, 27);
      this.btExportLog.Location = new System.Drawing.Point(289, 10);
      this.btExportLog.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.btExportLog.Name = "btExportLog";
      appearance10.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance10.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance10.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance10.BorderColor3DBase = System.Drawing.Color.White;
      this.btExportLog.PressedAppearance = appearance10;
      this.btExportLog.ShowFocusRect = false;
      this.btExportLog.ShowOutline = false;
      this.btExportLog.Size = new System.Drawing.Size(72, 45);
      this.btExportLog.TabIndex = 38;
      this.btExportLog.TabStop = false;
      this.btExportLog.Tag = "Result";
      this.btExportLog.Text = "View Log";
      this.btExportLog.UseAppStyling = false;
      this.btExportLog.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
      this.btExportLog.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
      // 
      // btSheduler
      // 
      this.btSheduler.AcceptsFocus = false;
      appearance4.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance4.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance4.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      appearance4.Image = "scheduler.gif";
      appearance4.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
      appearance4.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance4.ImageVAlign = Infragistics.Win.VAlign.Top;
      appearance4.TextHAlignAsString = "Center";
      appearance4.TextVAlignAsString = "Bottom";
      this.btSheduler.Appearance = appearance4;
      this.btSheduler.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonFlat;
      appearance11.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance11.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance11.BorderColor2 = System.Drawing.Color.Gray;
      appearance11.BorderColor3DBase = System.Drawing.Color.White;
      this.btSheduler.HotTrackAppearance = appearance11;
      this.btSheduler.ImageList = this.ilButtonResult;
      this.btSheduler.ImageSize = new System.Drawing.Size(31, 27);
      this.btSheduler.Location = new System.Drawing.Point(225, 10);
      this.btSheduler.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.btSheduler.Name = "btSheduler";
      appearance12.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance12.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance12.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance12.BorderColor3DBase = System.Drawing.Color.White;
      this.btSheduler.PressedAppearance = appearance12;
      this.btSheduler.ShowFocusRect = false;
      this.btSheduler.ShowOutline = false;
      this.btSheduler.Size = new System.Drawing.Size(58, 45);
      this.btSheduler.TabIndex = 37;
      this.btSheduler.TabStop = false;
      this.btSheduler.Tag = "Result";
      this.btSheduler.Text = "Scheduler";
      this.btSheduler.UseAppStyling = false;
      this.btSheduler.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
      this.btSheduler.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
      // 
      // btLoadEBData
      // 
      this.btLoadEBData.AcceptsFocus = false;
      appearance16.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance16.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance16.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      appearance16.Image = "load_EB_data.gif";
      appearance16.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
      appearance16.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance16.ImageVAlign = Infragistics.Win.VAlign.Top;
      appearance16.TextHAlignAsString = "Center";
      appearance16.TextVAlignAsString = "Bottom";
      this.btLoadEBData.Appearance = appearance16;
      this.btLoadEBData.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonFlat;
      appearance17.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance17.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance17.BorderColor2 = System.Drawing.Color.Gray;
      appearance17.BorderColor3DBase = System.Drawing.Color.White;
      this.btLoadEBData.HotTrackAppearance = appearance17;
      this.btLoadEBData.ImageList = this.ilButtonResult;
      this.btLoadEBData.ImageSize = new System.Drawing.Size(31, 27);
      this.btLoadEBData.Location = new System.Drawing.Point(449, 10);
      this.btLoadEBData.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.btLoadEBData.Name = "btLoadEBData";
      appearance18.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance18.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance18.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance18.BorderColor3DBase = System.Drawing.Color.White;
      this.btLoadEBData.PressedAppearance = appearance18;
      this.btLoadEBData.ShowFocusRect = false;
      this.btLoadEBData.ShowOutline = false;
      this.btLoadEBData.Size = new System.Drawing.Size(104, 45);
      this.btLoadEBData.TabIndex = 36;
      this.btLoadEBData.TabStop = false;
      this.btLoadEBData.Tag = "Result";
      this.btLoadEBData.Text = "View EB Contacts";
      this.btLoadEBData.UseAppStyling = false;
      this.btLoadEBData.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
      this.btLoadEBData.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
      // 
      // ubSingle
      // 
      this.ubSingle.AcceptsFocus = false;
      appearance19.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance19.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance19.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      appearance19.Image = "singlelist-view.gif";
      appearance19.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
      appearance19.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance19.ImageVAlign = Infragistics.Win.VAlign.Top;
      appearance19.TextHAlignAsString = "Center";
      appearance19.TextVAlignAsString = "Bottom";
      this.ubSingle.Appearance = appearance19;
      this.ubSingle.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonFlat;
      appearance20.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance20.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance20.BorderColor2 = System.Drawing.Color.Gray;
      appearance20.BorderColor3DBase = System.Drawing.Color.White;
      this.ubSingle.HotTrackAppearance = appearance20;
      this.ubSingle.ImageList = this.ilButtonMapping;
      this.ubSingle.ImageSize = new System.Drawing.Size(31, 27);
      this.ubSingle.Location = new System.Drawing.Point(225, 10);
      this.ubSingle.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.ubSingle.Name = "ubSingle";
      appearance21.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance21.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance21.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance21.BorderColor3DBase = System.Drawing.Color.White;
      this.ubSingle.PressedAppearance = appearance21;
      this.ubSingle.ShowFocusRect = false;
      this.ubSingle.ShowOutline = false;
      this.ubSingle.Size = new System.Drawing.Size(84, 45);
      this.ubSingle.TabIndex = 35;
      this.ubSingle.TabStop = false;
      this.ubSingle.Tag = "Mapping";
      this.ubSingle.Text = "Single view";
      this.ubSingle.UseAppStyling = false;
      this.ubSingle.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
      this.ubSingle.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
      // 
      // ilButtonMapping
      // 
      this.ilButtonMapping.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilButtonMapping.ImageStream")));
      this.ilButtonMapping.TransparentColor = System.Drawing.Color.Transparent;
      this.ilButtonMapping.Images.SetKeyName(0, "save_mappings.gif");
      this.ilButtonMapping.Images.SetKeyName(1, "load_mappings.gif");
      this.ilButtonMapping.Images.SetKeyName(2, "singlelist-view.gif");
      this.ilButtonMapping.Images.SetKeyName(3, "treelist-view.gif");
      // 
      // btSaveMapping
      // 
      this.btSaveMapping.AcceptsFocus = false;
      appearance22.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance22.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance22.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      appearance22.Image = "save_mappings.gif";
      appearance22.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
      appearance22.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance22.ImageVAlign = Infragistics.Win.VAlign.Top;
      appearance22.TextHAlignAsString = "Center";
      appearance22.TextVAlignAsString = "Bottom";
      this.btSaveMapping.Appearance = appearance22;
      this.btSaveMapping.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonFlat;
      appearance23.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance23.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance23.BorderColor2 = System.Drawing.Color.Gray;
      appearance23.BorderColor3DBase = System.Drawing.Color.White;
      this.btSaveMapping.HotTrackAppearance = appearance23;
      this.btSaveMapping.ImageList = this.ilButtonMapping;
      this.btSaveMapping.ImageSize = new System.Drawing.Size(31, 27);
      this.btSaveMapping.Location = new System.Drawing.Point(111, 6);
      this.btSaveMapping.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.btSaveMapping.Name = "btSaveMapping";
      appearance24.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance24.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance24.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance24.BorderColor3DBase = System.Drawing.Color.White;
      this.btSaveMapping.PressedAppearance = appearance24;
      this.btSaveMapping.ShowFocusRect = false;
      this.btSaveMapping.ShowOutline = false;
      this.btSaveMapping.Size = new System.Drawing.Size(83, 45);
      this.btSaveMapping.TabIndex = 33;
      this.btSaveMapping.TabStop = false;
      this.btSaveMapping.Text = "Save mapping";
      this.btSaveMapping.UseAppStyling = false;
      this.btSaveMapping.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
      this.btSaveMapping.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
      // 
      // btShowHidden
      // 
      this.btShowHidden.AcceptsFocus = false;
      appearance.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      appearance.Image = "show_hidden.gif";
      appearance.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
      appearance.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance.ImageVAlign = Infragistics.Win.VAlign.Top;
      appearance.TextHAlignAsString = "Center";
      appearance.TextVAlignAsString = "Bottom";
      this.btShowHidden.Appearance = appearance;
      this.btShowHidden.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonFlat;
      appearance25.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance25.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance25.BorderColor2 = System.Drawing.Color.Gray;
      appearance25.BorderColor3DBase = System.Drawing.Color.White;
      this.btShowHidden.HotTrackAppearance = appearance25;
      this.btShowHidden.ImageList = this.ilButtonsMain;
      this.btShowHidden.ImageSize = new System.Drawing.Size(31, 27);
      this.btShowHidden.Location = new System.Drawing.Point(321, 6);
      this.btShowHidden.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.btShowHidden.Name = "btShowHidden";
      appearance26.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance26.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance26.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance26.BorderColor3DBase = System.Drawing.Color.White;
      this.btShowHidden.PressedAppearance = appearance26;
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
      // 
      // btExpand
      // 
      this.btExpand.AcceptsFocus = false;
      appearance27.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance27.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance27.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      appearance27.Image = "collapse_rows.gif";
      appearance27.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
      appearance27.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance27.ImageVAlign = Infragistics.Win.VAlign.Top;
      appearance27.TextHAlignAsString = "Center";
      appearance27.TextVAlignAsString = "Bottom";
      this.btExpand.Appearance = appearance27;
      this.btExpand.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonFlat;
      appearance28.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance28.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance28.BorderColor2 = System.Drawing.Color.Gray;
      appearance28.BorderColor3DBase = System.Drawing.Color.White;
      this.btExpand.HotTrackAppearance = appearance28;
      this.btExpand.ImageList = this.ilButtonsMain;
      this.btExpand.ImageSize = new System.Drawing.Size(31, 27);
      this.btExpand.Location = new System.Drawing.Point(217, 6);
      this.btExpand.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.btExpand.Name = "btExpand";
      appearance29.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance29.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance29.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance29.BorderColor3DBase = System.Drawing.Color.White;
      this.btExpand.PressedAppearance = appearance29;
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
      // 
      // btShowMapping
      // 
      this.btShowMapping.AcceptsFocus = false;
      this.btShowMapping.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      appearance30.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance30.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance30.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      appearance30.Image = "target_field.gif";
      appearance30.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
      appearance30.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance30.ImageVAlign = Infragistics.Win.VAlign.Top;
      appearance30.TextHAlignAsString = "Center";
      appearance30.TextVAlignAsString = "Bottom";
      this.btShowMapping.Appearance = appearance30;
      this.btShowMapping.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonFlat;
      appearance31.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance31.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance31.BorderColor2 = System.Drawing.Color.Gray;
      appearance31.BorderColor3DBase = System.Drawing.Color.White;
      this.btShowMapping.HotTrackAppearance = appearance31;
      this.btShowMapping.ImageList = this.ilButtonsMain;
      this.btShowMapping.ImageSize = new System.Drawing.Size(31, 27);
      this.btShowMapping.Location = new System.Drawing.Point(784, 6);
      this.btShowMapping.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.btShowMapping.Name = "btShowMapping";
      appearance32.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance32.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance32.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance32.BorderColor3DBase = System.Drawing.Color.White;
      this.btShowMapping.PressedAppearance = appearance32;
      this.btShowMapping.ShowFocusRect = false;
      this.btShowMapping.ShowOutline = false;
      this.btShowMapping.Size = new System.Drawing.Size(76, 45);
      this.btShowMapping.TabIndex = 19;
      this.btShowMapping.TabStop = false;
      this.btShowMapping.Text = "Target fields";
      this.btShowMapping.UseAppStyling = false;
      this.btShowMapping.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
      this.btShowMapping.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
      // 
      // btHideEmpty
      // 
      this.btHideEmpty.AcceptsFocus = false;
      appearance33.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance33.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance33.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      appearance33.Image = "show_empty.gif";
      appearance33.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
      appearance33.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance33.ImageVAlign = Infragistics.Win.VAlign.Top;
      appearance33.TextHAlignAsString = "Center";
      appearance33.TextVAlignAsString = "Bottom";
      this.btHideEmpty.Appearance = appearance33;
      this.btHideEmpty.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonFlat;
      appearance34.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance34.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance34.BorderColor2 = System.Drawing.Color.Gray;
      appearance34.BorderColor3DBase = System.Drawing.Color.White;
      this.btHideEmpty.HotTrackAppearance = appearance34;
      this.btHideEmpty.ImageList = this.ilButtonsMain;
      this.btHideEmpty.ImageSize = new System.Drawing.Size(31, 27);
      this.btHideEmpty.Location = new System.Drawing.Point(401, 6);
      this.btHideEmpty.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.btHideEmpty.Name = "btHideEmpty";
      appearance35.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance35.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance35.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance35.BorderColor3DBase = System.Drawing.Color.White;
      this.btHideEmpty.PressedAppearance = appearance35;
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
      // 
      // btRestoreDefault
      // 
      this.btRestoreDefault.AcceptsFocus = false;
      appearance36.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance36.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance36.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      appearance36.Image = "restore_defaults.gif";
      appearance36.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
      appearance36.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance36.ImageVAlign = Infragistics.Win.VAlign.Top;
      appearance36.TextHAlignAsString = "Center";
      appearance36.TextVAlignAsString = "Bottom";
      this.btRestoreDefault.Appearance = appearance36;
      this.btRestoreDefault.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonFlat;
      appearance37.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance37.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance37.BorderColor2 = System.Drawing.Color.Gray;
      appearance37.BorderColor3DBase = System.Drawing.Color.White;
      this.btRestoreDefault.HotTrackAppearance = appearance37;
      this.btRestoreDefault.ImageList = this.ilButtonsMain;
      this.btRestoreDefault.ImageSize = new System.Drawing.Size(31, 27);
      this.btRestoreDefault.Location = new System.Drawing.Point(582, 7);
      this.btRestoreDefault.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.btRestoreDefault.Name = "btRestoreDefault";
      appearance38.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance38.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance38.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance38.BorderColor3DBase = System.Drawing.Color.White;
      this.btRestoreDefault.PressedAppearance = appearance38;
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
      // 
      // btClear
      // 
      this.btClear.AcceptsFocus = false;
      appearance39.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance39.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance39.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      appearance39.Image = "clear_all.gif";
      appearance39.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
      appearance39.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance39.ImageVAlign = Infragistics.Win.VAlign.Top;
      appearance39.TextHAlignAsString = "Center";
      appearance39.TextVAlignAsString = "Bottom";
      this.btClear.Appearance = appearance39;
      this.btClear.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonFlat;
      appearance40.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance40.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance40.BorderColor2 = System.Drawing.Color.Gray;
      appearance40.BorderColor3DBase = System.Drawing.Color.White;
      this.btClear.HotTrackAppearance = appearance40;
      this.btClear.ImageList = this.ilButtonsMain;
      this.btClear.ImageSize = new System.Drawing.Size(31, 27);
      this.btClear.Location = new System.Drawing.Point(486, 6);
      this.btClear.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.btClear.Name = "btClear";
      appearance41.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance41.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance41.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance41.BorderColor3DBase = System.Drawing.Color.White;
      this.btClear.PressedAppearance = appearance41;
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
      // 
      // btShowResult
      // 
      this.btShowResult.AcceptsFocus = false;
      this.btShowResult.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      appearance42.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance42.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance42.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      appearance42.Image = "mapping_results.gif";
      appearance42.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
      appearance42.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance42.ImageVAlign = Infragistics.Win.VAlign.Top;
      appearance42.TextHAlignAsString = "Center";
      appearance42.TextVAlignAsString = "Bottom";
      this.btShowResult.Appearance = appearance42;
      this.btShowResult.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonFlat;
      appearance43.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance43.BorderColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance43.BorderColor2 = System.Drawing.Color.Gray;
      appearance43.BorderColor3DBase = System.Drawing.Color.White;
      this.btShowResult.HotTrackAppearance = appearance43;
      this.btShowResult.ImageList = this.ilButtonsMain;
      this.btShowResult.ImageSize = new System.Drawing.Size(31, 27);
      this.btShowResult.Location = new System.Drawing.Point(866, 6);
      this.btShowResult.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.btShowResult.Name = "btShowResult";
      appearance44.BackColor = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance44.BackColor2 = System.Drawing.Color.FromArgb(235, 233, 237);
      appearance44.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance44.BorderColor3DBase = System.Drawing.Color.White;
      this.btShowResult.PressedAppearance = appearance44;
      this.btShowResult.ShowFocusRect = false;
      this.btShowResult.ShowOutline = false;
      this.btShowResult.Size = new System.Drawing.Size(90, 45);
      this.btShowResult.TabIndex = 20;
      this.btShowResult.TabStop = false;
      this.btShowResult.Text = "Mapping results";
      this.btShowResult.UseAppStyling = false;
      this.btShowResult.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
      this.btShowResult.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
      // 
      // pictureBox2
      // 
      this.pictureBox2.Image = global::welvitec.Properties.Resources.dubina;
      this.pictureBox2.Location = new System.Drawing.Point(217, 6);
      this.pictureBox2.Name = "pictureBox2";
      this.pictureBox2.Size = new System.Drawing.Size(2, 49);
      this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
      this.pictureBox2.TabIndex = 41;
      this.pictureBox2.TabStop = false;
      // 
      // pbSplitter2
      // 
      this.pbSplitter2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.pbSplitter2.Image = global::welvitec.Properties.Resources.dubina;
      this.pbSplitter2.Location = new System.Drawing.Point(776, 6);
      this.pbSplitter2.Name = "pbSplitter2";
      this.pbSplitter2.Size = new System.Drawing.Size(2, 49);
      this.pbSplitter2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
      this.pbSplitter2.TabIndex = 24;
      this.pbSplitter2.TabStop = false;
      // 
      // pbSplitter1
      // 
      this.pbSplitter1.Image = global::welvitec.Properties.Resources.dubina;
      this.pbSplitter1.Location = new System.Drawing.Point(478, 6);
      this.pbSplitter1.Name = "pbSplitter1";
      this.pbSplitter1.Size = new System.Drawing.Size(2, 49);
      this.pbSplitter1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
      this.pbSplitter1.TabIndex = 23;
      this.pbSplitter1.TabStop = false;
      this.pbSplitter1.Tag = "Main";
      // 
      // pbSplitter4
      // 
      this.pbSplitter4.Image = global::welvitec.Properties.Resources.dubina;
      this.pbSplitter4.Location = new System.Drawing.Point(436, 7);
      this.pbSplitter4.Name = "pbSplitter4";
      this.pbSplitter4.Size = new System.Drawing.Size(2, 49);
      this.pbSplitter4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
      this.pbSplitter4.TabIndex = 43;
      this.pbSplitter4.TabStop = false;
      this.pbSplitter4.Tag = "Result";
      // 
      // fMDIForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(968, 324);
      this.Controls.Add(this.pnControl);
      this.Name = "fMDIForm";
      this.Text = "Alrorix Mapping";
      this.ResizeBegin += new System.EventHandler(this.fMDIForm_ResizeBegin);
      this.SizeChanged += new System.EventHandler(this.fMDIForm_SizeChanged);
      this.VisibleChanged += new System.EventHandler(this.fMDIForm_VisibleChanged);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.fMDIForm_FormClosing);
      this.ResizeEnd += new System.EventHandler(this.fMDIForm_ResizeEnd);
      this.pnControl.ResumeLayout(false);
      this.pnControl.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbSplitter2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbSplitter1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbSplitter4)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    private void ubSetStartPos_Click(object sender, EventArgs e)
    {
      fMain.SetStartPosition(this);
    }

    public static bool isFirstInstance()
    {
      bool b;
      // b is true only when this call created the named mutex and therefore owns it; false means
      // another holder already has it.
      mutex = new Mutex(true, "AlrorixMutex", out b);
      mutexOwned = b;
      if(!b)
      return false;
      else
      return true;
    }

    public static void FinishMutex()
    {
      // Must follow isFirstInstance, since mutex is null until then. Mono keeps a named mutex
      // that is closed while owned, so the owner releases it first.
      if (mutexOwned)
        mutex.ReleaseMutex();
      mutex.Close();
      mutex = null;
      GC.Collect();
    }
    private void fMDIForm_ResizeEnd(object sender, EventArgs e)
    {      
      DoKoefResize();
    }

    /// <summary>
    /// Scales only the main form by the ratio of the old to the new space below the toolbar. For
    /// example, take client 968x324 with main 600x129, mapping 363 wide and result 129 high, then
    /// resize to 1168x524: width 600 / (963/1163) rounds up to 725, height 129 / (258/458) = 229.
    /// SetPosition then places the other forms.
    /// </summary>
    private void DoKoefResize()
    {
      if (this.fMain == null) return;

      int newWidth = this.ClientSize.Width - 5;
      int newHeight = this.ClientSize.Height - 5 - 61;
      // Skips minimized or too-small sizes, which would give zero or negative divisors.
      if (this.WindowState == FormWindowState.Minimized || newWidth <= 0 || newHeight <= 0) return;

      int oldWidth = fMain.Width;
      int oldHeight = fMain.Height;

      if (fMain.mapping.Visible)
        oldWidth += fMain.mapping.Width;
      if (fMain.fResult.Visible)
        oldHeight += fMain.fResult.Height;

      double koefWidth = 1.0 * oldWidth / newWidth;
      double koefHeight = 1.0 * oldHeight / newHeight;

      fMain.Width = (int)Math.Ceiling(fMain.Width / koefWidth);
      fMain.Height = (int)Math.Ceiling(fMain.Height / koefHeight);

      fMain.SetPosition(this);
    }

    private void fMDIForm_ResizeBegin(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Also runs from SizeChanged because maximizing or restoring changes the size without raising
    /// ResizeEnd.
    /// </summary>
    private void fMDIForm_SizeChanged(object sender, EventArgs e)
    {
      DoKoefResize();
    }
  }
}
