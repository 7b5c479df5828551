/*
 * Shows a tree of target fields that source field names, dragged in as strings, are dropped onto
 * to map them. The mapping lives in main.mappedFields, keyed by node text without any "(...)"
 * suffix. Each change there is followed by main.MakeResult, ChangeVisibility and SetTree. The
 * search box and the view toggle rebuild the tree through main.CreateTree, and SetTreeSize grows
 * the tree control so the auto-scrolling pnlTree scrolls. A user close only hides the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinToolTip;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win;

namespace Alrorix
{
	/// <summary>
	/// Summary description for frmMapping.
	/// </summary>
	public class frmMapping : System.Windows.Forms.Form
	{
		public frmMain main;
		public Infragistics.Win.UltraWinTree.UltraTree utAlroRix;
		public ImageList ilBorder;
		public ImageList ilCross;
		public Panel pnControl;
		public Panel pnlTree;
		private Infragistics.Win.Misc.UltraButton btSaveMapping;
		private System.Windows.Forms.PictureBox pictureBox1;
		private ImageList ilButtonMapping;
		private ContextMenuStrip cmsExpand;
		private ToolStripMenuItem miExpand;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem miExpandAll;
		private ToolStripMenuItem miCollapseAll;
		public Infragistics.Win.Misc.UltraButton ubSingle;
		private Panel pnSearch;
		private Infragistics.Win.Misc.UltraPanel upSearch;
		private Label lbSearch;
		private PictureBox pbDelete;
		public TextBox tbSearch;
		/// <summary>
		/// Reset to 0 by ReDrawTree before repainting; SetTreeSize uses it as the minimum tree
		/// width and, on the first sizing, to set the form width.
		/// </summary>
		public int max_width = 0;
		private bool isTreeView = true;

		/// <summary>
		/// When true, the next SetTreeSize sets the form width once from max_width and then clears
		/// the flag.
		/// </summary>
		public bool isFirst = false;

		private System.ComponentModel.IContainer components = null;

		public frmMapping(frmMain _main)
		{
			InitializeComponent();
			main = _main;

			// Set after InitializeComponent so utAlroRix already exists.
			utAlroRix.CreationFilter = new MyUltraTreeCreationFilter(this);
		}

		private void utAlroRix_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			UltraTreeNode node;
			Point drop = utAlroRix.PointToClient(new Point(e.X, e.Y));
			node = utAlroRix.GetNodeFromPoint(drop);

			// In tree view, level-0 nodes reject drops, while in single view any node accepts one;
			// only string payloads, including ones convertible to string, are accepted.
			if (node == null || (main.isTreeView && node.Level < 1)) e.Effect = DragDropEffects.None;
			else if (e.Data.GetDataPresent(typeof(System.String).FullName, true)) e.Effect = DragDropEffects.Link;
			else e.Effect = DragDropEffects.None;
		}

		private void utAlroRix_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			main.HideDrag();

			UltraTreeNode node;
			Point drop = utAlroRix.PointToClient(new Point(e.X, e.Y));
			node = utAlroRix.GetNodeFromPoint(drop);

			// Repeats the DragOver checks because the drop handler runs on its own and must not
			// map onto a rejected node.
			if (node == null || (main.isTreeView && node.Level < 1)
				|| !e.Data.GetDataPresent(typeof(System.String).FullName, true)) return;

			string field = e.Data.GetData(typeof(System.String).FullName, true) as string;

			string fieldname = node.Text;
			// Strips a trailing "(...)" so the key matches mappedFields, e.g. "Email (work)"
			// becomes "Email"; pos > 0 keeps text that starts with '(' whole.
			int pos = fieldname.IndexOf('(');
			if (pos > 0) fieldname = fieldname.Substring(0, pos).Trim();

			// A source field may be mapped to only one target; if it already sits on another
			// target, the user must confirm the move.
			if (main.mappedFields.ContainsValue(field))
			{
				foreach (string val in main.mappedFields.Keys)
				{
					if (main.mappedFields[val] == field)
					{
						// Dropping onto the target it already maps to skips the prompt and just
						// re-applies the same values.
						if (fieldname == val) break;

						if (MessageBox.Show(string.Format("{0} is already mapped on {1}. Re-map {2} with {0}?",
							(main.renamedFields.ContainsKey(field) ? main.renamedFields[field] : field), val, fieldname),
							"Field Mapping", MessageBoxButtons.YesNo) != DialogResult.Yes) return;

						// The source previously on this target is made visible again before being
						// replaced.
						if (main.mappedFields.ContainsKey(fieldname))
							main.ChangeVisibility(main.mappedFields[fieldname], true);

						// The break that follows is required, because continuing the foreach after
						// Remove would throw for the changed dictionary.
						main.mappedFields.Remove(val);
						break;
					}
				}
			}
			else
			{
				if (main.mappedFields.ContainsKey(fieldname))
					main.ChangeVisibility(main.mappedFields[fieldname], true);
			}

			// Bold marks a mapped node; the dropped field is then hidden through ChangeVisibility.
			node.Override.NodeAppearance.FontData.Bold = DefaultableBoolean.True;
			main.mappedFields[fieldname] = field;
			main.MakeResult();
			main.ChangeVisibility(field, false);
			main.SetTree();
		}

		private void utAlroRix_DoubleClick(object sender, System.EventArgs e)
		{

		}

		private void frmMapping_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Only user closes are cancelled, so the form and its state survive for reuse; other
			// close reasons proceed.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				this.Hide();
				e.Cancel = true;
			}
		}

		public void utAlroRix_Click(object sender, System.EventArgs e)
		{
			UltraTreeNode node;
			// Click gives no coordinates, so the current cursor position is converted to tree
			// coordinates.
			Point drop = utAlroRix.PointToClient(Cursor.Position);
			node = utAlroRix.GetNodeFromPoint(drop);
			if (node == null) return;

			// In tree view, clicking the text of a top-level node toggles its expansion.
			if (node.Level == 0 && main.isTreeView)
			{
				Infragistics.Win.UIElement element = node.UIElement.ElementFromPoint(drop);
				if (element is Infragistics.Win.UltraWinTree.NodeTextUIElement)
					node.Expanded = !node.Expanded;
			}

			if (!main.mappedFields.ContainsKey(node.Text)) return;

			Infragistics.Win.UIElement deleteElement = node.UIElement.ElementFromPoint(drop);

			// The element at ChildElements[1].ChildElements[3] of the node is treated as the unmap
			// button; this index path depends on the node's element layout.
			if (node.UIElement.ChildElements[1].ChildElements[3] ==
				deleteElement)
			{
				main.tmToolTip.Enabled = false;

				string fieldname = node.Text;

				// These two targets cannot be unmapped.
				if (fieldname == "First Name" || fieldname == "Last Name")
				{
					MessageBox.Show(this, fieldname + " is mandatory.", "TBL manager");
					return;
				}

				node.Text = fieldname;
				main.ChangeVisibility(main.mappedFields[fieldname], true);
				main.mappedFields.Remove(fieldname);

				node.Override.NodeAppearance.FontData.Bold = DefaultableBoolean.False;
				main.MakeResult();
				main.SetTree();
			}
		}

		private void utAlroRix_MouseEnterElement(object sender, Infragistics.Win.UIElementEventArgs e)
		{

			Infragistics.Win.UIElement element = e.Element;
			if (element == null) return;

			UltraTreeNode node = element.GetContext(typeof(UltraTreeNode)) as UltraTreeNode;

			// Leaving a mapped node clears and disables the tree's tooltip.
			if (node == null || !main.mappedFields.ContainsKey(node.Text))
			{
				main.tmToolTip.Enabled = false;
				main.ultraToolTipManager1.HideToolTip();
				main.ultraToolTipManager1.SetUltraToolTip(utAlroRix, null);
				return;
			}

			UltraToolTipInfo info = new UltraToolTipInfo(
				main.GetToolTip(main.mappedFields[node.Text]),
				ToolTipImage.Default, "", DefaultableBoolean.True);

			main.ultraToolTipManager1.SetUltraToolTip(utAlroRix, info);

			// Stores the cursor position and enables the timer; isGridToolTip false marks the
			// tooltip as the tree's, not the grid's.
			main.lastToolTipPos = Cursor.Position;
			main.tmToolTip.Enabled = true;
			main.isGridToolTip = false;
		}

		private void tbSearch_TextChanged(object sender, System.EventArgs e)
		{
			string text = tbSearch.Text;
			
			// Each keystroke rebuilds the tree filtered by the current text.
			main.CreateTree(text);
		}

		public void ReDrawTree()
		{
			// The repaint is forced and pending messages are pumped before sizing, so SetTreeSize
			// reads max_width after the redraw.
			max_width = 0;

			utAlroRix.Invalidate();
			utAlroRix.Refresh();
			Application.DoEvents();
			
			SetTreeSize();
		}

		public void SetTreeSize()
		{
			// Estimates 20 px per visible row plus 20: three top nodes, one expanded with 4
			// children, gives 20+60+80=160; only one child level is counted.
			int height = 20;

			foreach (UltraTreeNode node in utAlroRix.Nodes)
			{
				height += 20;
				if (node.Expanded)
					height += 20 * node.Nodes.Count;
			}

			// Never smaller than the panel's client area, so the tree always fills it.
			utAlroRix.Width = Math.Max(pnlTree.ClientSize.Width, max_width);
			utAlroRix.Height = Math.Max(pnlTree.ClientSize.Height, height);

			if (isFirst)
			{
				isFirst = false;
				this.Width = max_width + 20 + 5;
			}
		}

		/// <summary>
		/// Also handles AfterExpand.
		/// </summary>
		private void utAlroRix_AfterCollapse(object sender, NodeEventArgs e)
		{
			SetTreeSize();
		}

		private void frmMapping_Resize(object sender, EventArgs e)
		{
			SetTreeSize();
		}

		private void pbDelete_Click(object sender, EventArgs e)
		{
			tbSearch.Text = "";
			main.CreateTree("");
		}

		public void btSaveMapping_Click(object sender, System.EventArgs e)
		{
			main.btSaveMapping_Click(sender, e);
		}

		private void miExpand_Click(object sender, EventArgs e)
		{
			UltraTreeNode node = miExpand.Tag as UltraTreeNode;
			if (node == null) return;

			node.Expanded = !node.Expanded;
		}

		private void miExpandAll_Click(object sender, EventArgs e)
		{
			utAlroRix.ExpandAll();
		}

		private void miCollapseAll_Click(object sender, EventArgs e)
		{
			utAlroRix.CollapseAll();
		}

		private void cmsExpand_Opened(object sender, EventArgs e)
		{
			UltraTreeNode node;
			Point drop = utAlroRix.PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));
			node = utAlroRix.GetNodeFromPoint(drop);
			if (node == null) return;

			// The menu acts on top-level nodes, so a child click targets its parent; Tag carries
			// that node to miExpand_Click and keeps its old value when no node is under the
			// cursor.
			if (node.Level == 1) node = node.Parent;

			if (node.Expanded) miExpand.Text = "Collapse";
			else miExpand.Text = "Expand";

			miExpand.Tag = node;
		}

		public void ubSingle_Click(object sender, EventArgs e)
		{
			// The button shows the view it will switch to, and the context menu exists only in
			// tree view; the rebuild keeps the search text.
			isTreeView = !isTreeView;
			if (isTreeView)
			{
				ubSingle.Appearance.Image = "singlelist-view.gif";
				ubSingle.Text = "Single view";
				main.isTreeView = true;

				utAlroRix.ContextMenuStrip = cmsExpand;
			}
			else
			{
				ubSingle.Appearance.Image = "treelist-view.gif";
				ubSingle.Text = "Tree view";
				main.isTreeView = false;

				utAlroRix.ContextMenuStrip = null;
			}

			main.CreateTree(tbSearch.Text);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Panels are added fill-first, so pnControl docks topmost, pnSearch below it, and pnlTree
		/// fills the rest.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMapping));
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinTree.Override _override1 = new Infragistics.Win.UltraWinTree.Override();
			this.ilBorder = new System.Windows.Forms.ImageList(this.components);
			this.ilCross = new System.Windows.Forms.ImageList(this.components);
			this.pnControl = new System.Windows.Forms.Panel();
			this.ubSingle = new Infragistics.Win.Misc.UltraButton();
			this.ilButtonMapping = new System.Windows.Forms.ImageList(this.components);
			this.btSaveMapping = new Infragistics.Win.Misc.UltraButton();
			this.pnlTree = new System.Windows.Forms.Panel();
			this.cmsExpand = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.miExpand = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.miExpandAll = new System.Windows.Forms.ToolStripMenuItem();
			this.miCollapseAll = new System.Windows.Forms.ToolStripMenuItem();
			this.pnSearch = new System.Windows.Forms.Panel();
			this.upSearch = new Infragistics.Win.Misc.UltraPanel();
			this.lbSearch = new System.Windows.Forms.Label();
			this.tbSearch = new System.Windows.Forms.TextBox();
			this.utAlroRix = new Infragistics.Win.UltraWinTree.UltraTree();
			this.pbDelete = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pnControl.SuspendLayout();
			this.pnlTree.SuspendLayout();
			this.cmsExpand.SuspendLayout();
			this.pnSearch.SuspendLayout();
			this.upSearch.ClientArea.SuspendLayout();
			this.upSearch.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.utAlroRix)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbDelete)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// ilBorder
			// 
			this.ilBorder.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilBorder.ImageStream")));
			this.ilBorder.TransparentColor = System.Drawing.Color.Transparent;
			this.ilBorder.Images.SetKeyName(0, "left.gif");
			this.ilBorder.Images.SetKeyName(1, "right.gif");
			// 
			// ilCross
			// 
			this.ilCross.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilCross.ImageStream")));
			this.ilCross.TransparentColor = System.Drawing.Color.Transparent;
			this.ilCross.Images.SetKeyName(0, "cross.gif");
			// 
			// pnControl
			// 
			this.pnControl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(233)))), ((int)(((byte)(237)))));
			this.pnControl.Controls.Add(this.ubSingle);
			this.pnControl.Controls.Add(this.btSaveMapping);
			this.pnControl.Controls.Add(this.pictureBox1);
			this.pnControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnControl.Location = new System.Drawing.Point(0, 0);
			this.pnControl.Name = "pnControl";
			this.pnControl.Size = new System.Drawing.Size(306, 62);
			this.pnControl.TabIndex = 8;
			// 
			// ubSingle
			// 
			this.ubSingle.AcceptsFocus = false;
			appearance1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(233)))), ((int)(((byte)(237)))));
			appearance1.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(233)))), ((int)(((byte)(237)))));
			appearance1.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
			appearance1.Image = "singlelist-view.gif";
			appearance1.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
			appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
			appearance1.ImageVAlign = Infragistics.Win.VAlign.Top;
			appearance1.TextHAlignAsString = "Center";
			appearance1.TextVAlignAsString = "Bottom";
			this.ubSingle.Appearance = appearance1;
			this.ubSingle.ButtonStyle = Infragistics.Win.UIElementButtonStyle.FlatBorderless;
			appearance2.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance2.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(233)))), ((int)(((byte)(237)))));
			appearance2.BorderColor2 = System.Drawing.Color.Gray;
			appearance2.BorderColor3DBase = System.Drawing.Color.White;
			this.ubSingle.HotTrackAppearance = appearance2;
			this.ubSingle.ImageList = this.ilButtonMapping;
			this.ubSingle.ImageSize = new System.Drawing.Size(31, 27);
			this.ubSingle.Location = new System.Drawing.Point(120, 11);
			this.ubSingle.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.ubSingle.Name = "ubSingle";
			appearance3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(233)))), ((int)(((byte)(237)))));
			appearance3.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(233)))), ((int)(((byte)(237)))));
			appearance3.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance3.BorderColor3DBase = System.Drawing.Color.White;
			this.ubSingle.PressedAppearance = appearance3;
			this.ubSingle.ShowFocusRect = false;
			this.ubSingle.ShowOutline = false;
			this.ubSingle.Size = new System.Drawing.Size(84, 45);
			this.ubSingle.TabIndex = 32;
			this.ubSingle.TabStop = false;
			this.ubSingle.Tag = "Mapping";
			this.ubSingle.Text = "Single view";
			this.ubSingle.UseAppStyling = false;
			this.ubSingle.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			this.ubSingle.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			this.ubSingle.Click += new System.EventHandler(this.ubSingle_Click);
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
			appearance4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(233)))), ((int)(((byte)(237)))));
			appearance4.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(233)))), ((int)(((byte)(237)))));
			appearance4.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
			appearance4.Image = "save_mappings.gif";
			appearance4.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(0, 10, 0, 0);
			appearance4.ImageHAlign = Infragistics.Win.HAlign.Center;
			appearance4.ImageVAlign = Infragistics.Win.VAlign.Top;
			appearance4.TextHAlignAsString = "Center";
			appearance4.TextVAlignAsString = "Bottom";
			this.btSaveMapping.Appearance = appearance4;
			this.btSaveMapping.ButtonStyle = Infragistics.Win.UIElementButtonStyle.FlatBorderless;
			appearance5.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance5.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(233)))), ((int)(((byte)(237)))));
			appearance5.BorderColor2 = System.Drawing.Color.Gray;
			appearance5.BorderColor3DBase = System.Drawing.Color.White;
			this.btSaveMapping.HotTrackAppearance = appearance5;
			this.btSaveMapping.ImageList = this.ilButtonMapping;
			this.btSaveMapping.ImageSize = new System.Drawing.Size(31, 27);
			this.btSaveMapping.Location = new System.Drawing.Point(12, 8);
			this.btSaveMapping.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.btSaveMapping.Name = "btSaveMapping";
			appearance6.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(233)))), ((int)(((byte)(237)))));
			appearance6.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(233)))), ((int)(((byte)(237)))));
			appearance6.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			appearance6.BorderColor3DBase = System.Drawing.Color.White;
			this.btSaveMapping.PressedAppearance = appearance6;
			this.btSaveMapping.ShowFocusRect = false;
			this.btSaveMapping.ShowOutline = false;
			this.btSaveMapping.Size = new System.Drawing.Size(83, 45);
			this.btSaveMapping.TabIndex = 28;
			this.btSaveMapping.TabStop = false;
			this.btSaveMapping.Tag = "Mapping";
			this.btSaveMapping.Text = "Save mapping";
			this.btSaveMapping.UseAppStyling = false;
			this.btSaveMapping.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			this.btSaveMapping.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			this.btSaveMapping.Click += new System.EventHandler(this.btSaveMapping_Click);
			// 
			// pnlTree
			// 
			this.pnlTree.AutoScroll = true;
			this.pnlTree.Controls.Add(this.utAlroRix);
			this.pnlTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlTree.Location = new System.Drawing.Point(0, 89);
			this.pnlTree.Name = "pnlTree";
			this.pnlTree.Size = new System.Drawing.Size(306, 162);
			this.pnlTree.TabIndex = 9;
			// 
			// cmsExpand
			// 
			this.cmsExpand.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miExpand,
            this.toolStripMenuItem1,
            this.miExpandAll,
            this.miCollapseAll});
			this.cmsExpand.Name = "cmsExpand";
			this.cmsExpand.Size = new System.Drawing.Size(140, 76);
			this.cmsExpand.Opened += new System.EventHandler(this.cmsExpand_Opened);
			// 
			// miExpand
			// 
			this.miExpand.Name = "miExpand";
			this.miExpand.Size = new System.Drawing.Size(139, 22);
			this.miExpand.Text = "Expand";
			this.miExpand.Click += new System.EventHandler(this.miExpand_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(136, 6);
			// 
			// miExpandAll
			// 
			this.miExpandAll.Name = "miExpandAll";
			this.miExpandAll.Size = new System.Drawing.Size(139, 22);
			this.miExpandAll.Text = "Expand All";
			this.miExpandAll.Click += new System.EventHandler(this.miExpandAll_Click);
			// 
			// miCollapseAll
			// 
			this.miCollapseAll.Name = "miCollapseAll";
			this.miCollapseAll.Size = new System.Drawing.Size(139, 22);
			this.miCollapseAll.Text = "Collapse All";
			this.miCollapseAll.Click += new System.EventHandler(this.miCollapseAll_Click);
			// 
			// pnSearch
			// 
			this.pnSearch.Controls.Add(this.upSearch);
			this.pnSearch.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnSearch.Location = new System.Drawing.Point(0, 62);
			this.pnSearch.Name = "pnSearch";
			this.pnSearch.Size = new System.Drawing.Size(306, 27);
			this.pnSearch.TabIndex = 10;
			// 
			// upSearch
			// 
			appearance7.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(246)))), ((int)(((byte)(246)))), ((int)(((byte)(246)))));
			appearance7.BackColor2 = System.Drawing.Color.Gainsboro;
			appearance7.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
			this.upSearch.Appearance = appearance7;
			// 
			// upSearch.ClientArea
			// 
			this.upSearch.ClientArea.Controls.Add(this.lbSearch);
			this.upSearch.ClientArea.Controls.Add(this.pbDelete);
			this.upSearch.ClientArea.Controls.Add(this.tbSearch);
			this.upSearch.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.upSearch.Location = new System.Drawing.Point(0, 0);
			this.upSearch.Name = "upSearch";
			this.upSearch.Size = new System.Drawing.Size(306, 27);
			this.upSearch.TabIndex = 32;
			// 
			// lbSearch
			// 
			this.lbSearch.AutoSize = true;
			this.lbSearch.BackColor = System.Drawing.Color.Transparent;
			this.lbSearch.Location = new System.Drawing.Point(3, 6);
			this.lbSearch.Name = "lbSearch";
			this.lbSearch.Size = new System.Drawing.Size(70, 13);
			this.lbSearch.TabIndex = 0;
			this.lbSearch.Text = "Field search: ";
			// 
			// tbSearch
			// 
			this.tbSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSearch.Location = new System.Drawing.Point(79, 3);
			this.tbSearch.Name = "tbSearch";
			this.tbSearch.Size = new System.Drawing.Size(215, 20);
			this.tbSearch.TabIndex = 1;
			this.tbSearch.TextChanged += new System.EventHandler(this.tbSearch_TextChanged);
			// 
			// utAlroRix
			// 
			this.utAlroRix.AllowDrop = true;
			this.utAlroRix.AutoScrollHorizontal = Infragistics.Win.DefaultableBoolean.True;
			this.utAlroRix.ContextMenuStrip = this.cmsExpand;
			this.utAlroRix.ExpansionIndicatorImageCollapsed = global::welvitec.Properties.Resources.arrow_inactive;
			this.utAlroRix.ExpansionIndicatorImageExpanded = global::welvitec.Properties.Resources.arrow_active;
			this.utAlroRix.Location = new System.Drawing.Point(0, 0);
			this.utAlroRix.Name = "utAlroRix";
			this.utAlroRix.NodeConnectorStyle = Infragistics.Win.UltraWinTree.NodeConnectorStyle.Dotted;
			_override1.SelectionType = Infragistics.Win.UltraWinTree.SelectType.ExtendedAutoDrag;
			this.utAlroRix.Override = _override1;
			this.utAlroRix.ScrollBounds = Infragistics.Win.UltraWinTree.ScrollBounds.ScrollToLastItem;
			this.utAlroRix.Size = new System.Drawing.Size(294, 150);
			this.utAlroRix.TabIndex = 7;
			this.utAlroRix.DragOver += new System.Windows.Forms.DragEventHandler(this.utAlroRix_DragOver);
			this.utAlroRix.AfterCollapse += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(this.utAlroRix_AfterCollapse);
			this.utAlroRix.AfterExpand += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(this.utAlroRix_AfterCollapse);
			this.utAlroRix.Click += new System.EventHandler(this.utAlroRix_Click);
			this.utAlroRix.DragDrop += new System.Windows.Forms.DragEventHandler(this.utAlroRix_DragDrop);
			this.utAlroRix.DoubleClick += new System.EventHandler(this.utAlroRix_DoubleClick);
			this.utAlroRix.MouseEnterElement += new Infragistics.Win.UIElementEventHandler(this.utAlroRix_MouseEnterElement);
			// 
			// pbDelete
			// 
			this.pbDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pbDelete.Image = global::welvitec.Properties.Resources.filter_cross;
			this.pbDelete.Location = new System.Drawing.Point(278, 8);
			this.pbDelete.Name = "pbDelete";
			this.pbDelete.Size = new System.Drawing.Size(7, 7);
			this.pbDelete.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbDelete.TabIndex = 2;
			this.pbDelete.TabStop = false;
			this.pbDelete.Click += new System.EventHandler(this.pbDelete_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::welvitec.Properties.Resources.dubina;
			this.pictureBox1.Location = new System.Drawing.Point(101, 12);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(2, 49);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 30;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Tag = "Mapping";
			// 
			// frmMapping
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(306, 251);
			this.Controls.Add(this.pnlTree);
			this.Controls.Add(this.pnSearch);
			this.Controls.Add(this.pnControl);
			this.Name = "frmMapping";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Alrorix Target Field Chooser";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMapping_FormClosing);
			this.Resize += new System.EventHandler(this.frmMapping_Resize);
			this.pnControl.ResumeLayout(false);
			this.pnControl.PerformLayout();
			this.pnlTree.ResumeLayout(false);
			this.cmsExpand.ResumeLayout(false);
			this.pnSearch.ResumeLayout(false);
			this.upSearch.ClientArea.ResumeLayout(false);
			this.upSearch.ClientArea.PerformLayout();
			this.upSearch.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.utAlroRix)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbDelete)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
