/*
 * Shows a table of contacts in a grid, filters which rows appear, and sends chosen group fixes to
 * a remoting service. Changing the filter text or the show mode rebuilds the table's DefaultView
 * row filter string each time. The "Future Groups" cell is edited through a checked list box laid
 * over the cell, which writes its checked items back as a comma-joined string. Fix collects
 * flagged rows from the whole table, not just the visible ones, calls FixEBData, and reports its
 * counts. Scrolling, resizing, moving columns or leaving a cell hides the overlay, because its
 * position is computed only once, when editing starts.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using Alrorix;
using welvitec.Utils;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using AlrorixImportRemoting;
using welvitec.Logging;

namespace welvitec
{
	public class frmBadGroups : System.Windows.Forms.Form
	{
		/// <summary>
		/// Shared by the grid binding, the row filter in SetFilter and the row scan in DoFix.
		/// </summary>
		DataTable tbEB =null;
		/// <summary>
		/// Used only as the first argument to FixEBData.
		/// </summary>
		string    tblFileName;
		private System.Windows.Forms.ComboBox cmShow;
		private System.Windows.Forms.Button btClear;
		private System.Windows.Forms.TextBox tbFilter;
		private System.Windows.Forms.Label label1;
		public Infragistics.Win.UltraWinGrid.UltraGrid ugCSV;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btNext;
		private System.Windows.Forms.CheckedListBox clbGroups;
		System.ComponentModel.IContainer components = null;

		public frmBadGroups(DataTable _tbEB, string _tblFileName)
		{
			InitializeComponent();
			tbEB = _tbEB;
			tblFileName = _tblFileName;
			ugCSV.DataSource = tbEB;	
			ugCSV.DataBind();
			
			clbGroups.Visible = false;

			foreach (UltraGridColumn c in this.ugCSV.DisplayLayout.Bands[0].Columns)
			{
				// Only these seven columns stay visible. "Future Groups" gets the edit action so
				// BeforeEnterEditMode fires and can open the list overlay instead.
				c.Hidden = !(c.Key == "Bad Groups" || c.Key == "First Name" || c.Key == "Last Name" || c.Key == "External Id" || c.Key == "Member Of Group" || c.Key == "IA Groups" || c.Key == "Future Groups");			
				if (c.Key == "Bad Groups")
					c.CellClickAction = CellClickAction.Edit;
				if (c.Key == "Future Groups")
				{
					c.ButtonDisplayStyle = ButtonDisplayStyle.Always;
					c.CellClickAction = CellClickAction.Edit;
				}		
			}
			this.ugCSV.DrawFilter = new MyDrawFilter();
			// Raises SelectedIndexChanged, so the form opens already filtered to "Show Bad" (index
			// 1).
			this.cmShow.SelectedIndex = 1;
		}

		private void cmShow_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SetFilter();
		}

		private void tbFilter_TextChanged(object sender, System.EventArgs e)
		{
			SetFilter();
		}

		private void btClear_Click(object sender, System.EventArgs e)
		{
			// Clearing the text raises TextChanged, which reapplies the filter.
			this.tbFilter.Text = "";
		}

		/// <summary>
		/// The filter always begins with the Obsolete0 clause. For example, text "ab" with "Show
		/// Checked" gives "[Obsolete0]=false  and ([First Name] like '*ab*' or … ) and [Bad
		/// Groups]=true".
		/// </summary>
		private void SetFilter()
		{	
 			HideEditControls();

			tbEB.DefaultView.RowFilter ="[Obsolete0]=false ";
			
			if (String.IsNullOrEmpty(this.tbFilter.Text))
				tbEB.DefaultView.RowFilter += " ";
			else
				tbEB.DefaultView.RowFilter += 
					string.Format(" and ([{0}] like '*{3}*' or [{1}] like '*{3}*' or [{2}] like '*{3}*')", 
					"First Name", "Last Name", "External Id", EscapeLikeValue(this.tbFilter.Text));
			
			if (this.cmShow.SelectedIndex > 0)
			{		
				// Index 1 tests "Bad Groups0", index 2 tests "Bad Groups", and index 0 adds no
				// flag test.
				string check = "[" + (cmShow.SelectedIndex == 1 ? "Bad Groups0" : "Bad Groups") +"]=true";		
				if (!String.IsNullOrEmpty(tbEB.DefaultView.RowFilter))
					tbEB.DefaultView.RowFilter = tbEB.DefaultView.RowFilter + " and " + check;
				else
					tbEB.DefaultView.RowFilter = check;
			}

		}

		/// <summary>
		/// Wraps the LIKE wildcards and brackets in brackets so they match literally, and doubles
		/// quotes so they cannot end the literal; "a*b'c" becomes "a[*]b''c".
		/// </summary>
		private static string EscapeLikeValue(string value)
		{
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char ch in value)
			{
				if (ch == '*' || ch == '%' || ch == '[' || ch == ']')
					sb.Append('[').Append(ch).Append(']');
				else if (ch == '\'')
					sb.Append("''");
				else
					sb.Append(ch);
			}
			return sb.ToString();
		}

		private void btNext_Click(object sender, System.EventArgs e)
		{
			DoFix();
		}

		private void DoFix()
		{	
			Cursor currentCursor = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				Dictionary <string, string> dict= new Dictionary <string, string> ();
				foreach (DataRow dr in tbEB.Rows)
				{
					// Reads tbEB.Rows, so rows hidden by the current filter are still sent. A
					// duplicate External Id makes Add throw, which escapes with only the cursor
					// restored.
					if (((bool)dr["Bad Groups"] == true) && ((bool)dr["Obsolete0"] == false))
						dict.Add((string)dr["External Id"], (string)dr["Future Groups"]);
				}
				int good = 0, bad = 0, notused = 0, newcontacts = 0;
				string errorText ="";
				using (frmWaiting f = new frmWaiting())
				{
					try
					{
						f.Show();
						Application.DoEvents();
				
						RemoteClassUtil.SetConnection("http", "127.0.0.1", 3308, "alrorixremoting");
						RemoteClassUtil.RegisterRemoteClass(typeof(AlrorixImportRemoting.AlrorixImportRemoting), RemoteClassUtil.SinkProviderType.IpcChannel);
						AlrorixImportRemoting.AlrorixImportRemoting remote = new AlrorixImportRemoting.AlrorixImportRemoting ();
						
						// Counts and error text come back only through the out parameters.
						remote.FixEBData(tblFileName, dict ,out bad, out good , out notused, out newcontacts, out errorText);
					}
					catch (Exception ex)
					{
						// A failure in connecting or in the call closes the waiting form, shows
						// and logs a message, and returns. The outer finally still restores the
						// cursor.
						f.Dispose();
						MessageBox.Show(this, "Cannot connect to Alrorix export Service", "TBL manager");
						Logger.WriteException(ex, "Cannot connect to Alrorix export Service");
						return;
					}
				}

				// With no errors, good fills both places, e.g. "5 of 5".
				if (bad == 0)		
					MessageBox.Show(this, String.Format("{0} of {0} contact(s) was (were) successfully fixed.\nSee log for details.", good), "TBL manager");
				else
				{
					errorText = errorText.Replace("<li>","");
					errorText = errorText.Replace("</li>","");

					// For example, good=3 and bad=2 gives "3 of 5 … fixed" and "2 of 5 … has
					// errors".
					string finalMessage = string.Format("{0} of {2} contact(s) was (were) successfully fixed.\n{1} of {2} contact(s) has errors.\nSee log for details.", good, bad, good+bad);
					MessageBox.Show(this, finalMessage, "TBL manager");	
				}
			}
			finally
			{
				Cursor.Current = currentCursor;
			}
		}

		private void ugCSV_InitializeRow(object sender, Infragistics.Win.UltraWinGrid.InitializeRowEventArgs e)
		{
			// Rows are reset to Empty otherwise, so a row that is initialized again drops its red
			// colouring.
			if ((bool)e.Row.GetCellValue("Bad Groups0"))
			{
				e.Row.Appearance.BackColor = Color.Red;
				e.Row.RowSelectorAppearance.ForeColor = Color.Red;
			}
			else
			{
				e.Row.Appearance.BackColor = Color.Empty;
				e.Row.RowSelectorAppearance.ForeColor = Color.Empty;
			}
		}
		private void ugCSV_BeforeCellDeactivate(object sender, System.ComponentModel.CancelEventArgs e)
		{
			HideEditControls();
		}

		private void ugCSV_BeforeEnterEditMode(object sender, System.ComponentModel.CancelEventArgs e)
		{
			UltraGridCell cell = ugCSV.ActiveCell;

			if (cell == null) return;
                
			CellUIElement cellUIElement = (CellUIElement)cell.GetUIElement(ugCSV.ActiveRowScrollRegion,
				ugCSV.ActiveColScrollRegion);

			if ( cellUIElement == null)
			{
				return;
			}
            
			// get x and y coordinate. Use the x and y from the CE
			int x = cellUIElement.RectInsideBorders.Location.X + ugCSV.Location.X;
			int y = cellUIElement.RectInsideBorders.Location.Y+ ugCSV.Location.Y;
			int width = cellUIElement.RectInsideBorders.Width;
			int height = cellUIElement.RectInsideBorders.Height;

			if (cell.Column.Key == "Future Groups")
			{
				// Matches the cell's width and position, but the height is fixed at 300 pixels.
				clbGroups.SetBounds(x, y, width, 300); 

				SetListValue((string)cell.Value, (string)cell.Row.GetCellValue("Member Of Group"));
				clbGroups.Visible = true;
				clbGroups.Focus();
				clbGroups.BringToFront();      
				// Cancelling keeps the grid's own editor closed, so the list box becomes the only
				// way to edit this cell.
				e.Cancel = true;
			}
		}
		/// <summary>
		/// Future groups are added checked, then member groups not already listed are added
		/// unchecked. For ia "A,B" and eb "B,C" the list is A✓, B✓, C☐.
		/// </summary>
		private void SetListValue(string ia, string eb)
		{
			List<string> member_EB = new List<string>(eb.Split(','));
			List<string> member_IA = new List<string>(ia.Split(','));
		
			clbGroups.Items.Clear();

			for (int i = 0; i < member_IA.Count; i++)
				clbGroups.Items.Add(member_IA[i],true);
	
			for (int i = 0; i < member_EB.Count; i++)	
			{
				int k = member_IA.IndexOf(member_EB[i]);
				if (k < 0)
					clbGroups.Items.Add(member_EB[i], false);
			}
		}

		/// <summary>
		/// ItemCheck fires before the state changes, so the toggled item's new state is taken from
		/// e.NewValue. The result keeps list order.
		/// </summary>
		private void clbGroups_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			string result = "";	
			for (int i =0; i<clbGroups.Items.Count;i++)	
			{
				CheckState ch = clbGroups.GetItemCheckState(i);
				if (i == e.Index) 
					ch = e.NewValue;
				if (ch == CheckState.Checked) 
				{
					if (result.Length > 0) 
						result += ",";
					result += clbGroups.Items[i].ToString();
				}
			}
			if(ugCSV.ActiveCell == null)
				return;

			// A check event raised while the list is hidden leaves the cell unchanged.
			if (clbGroups.Visible == true)
				ugCSV.ActiveCell.Value = result;
		}

		private void HideEditControls()
		{
			clbGroups.Visible = false;
		}
		/// <summary>
		/// These handlers hide the overlay because it would no longer sit over the cell it edits.
		/// </summary>
		private void ugCSV_AfterColPosChanged(object sender, Infragistics.Win.UltraWinGrid.AfterColPosChangedEventArgs e)
		{
			HideEditControls();
		}

		private void ugCSV_AfterColRegionScroll(object sender, Infragistics.Win.UltraWinGrid.ColScrollRegionEventArgs e)
		{
			HideEditControls();
		}

		private void ugCSV_AfterColRegionSize(object sender, Infragistics.Win.UltraWinGrid.ColScrollRegionEventArgs e)
		{
			HideEditControls();
		}

		private void ugCSV_AfterRowRegionSize(object sender, Infragistics.Win.UltraWinGrid.RowScrollRegionEventArgs e)
		{
			HideEditControls();
		}

		private void ugCSV_AfterRowRegionScroll(object sender, Infragistics.Win.UltraWinGrid.RowScrollRegionEventArgs e)
		{
			HideEditControls();
		}

		private void ugCSV_AfterRowResize(object sender, Infragistics.Win.UltraWinGrid.RowEventArgs e)
		{
			HideEditControls();
		}

		private void ugCSV_Leave(object sender, System.EventArgs e)
		{
			
		}

		/// <summary>
		/// Losing focus closes the list. Values were already written to the cell on each check.
		/// </summary>
		private void clbGroups_Leave(object sender, System.EventArgs e)
		{					
			HideEditControls();
		}
		private void InitializeComponent()
		{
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
			this.cmShow = new System.Windows.Forms.ComboBox();
			this.btClear = new System.Windows.Forms.Button();
			this.tbFilter = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.ugCSV = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.btCancel = new System.Windows.Forms.Button();
			this.btNext = new System.Windows.Forms.Button();
			this.clbGroups = new System.Windows.Forms.CheckedListBox();
			((System.ComponentModel.ISupportInitialize)(this.ugCSV)).BeginInit();
			this.SuspendLayout();
			// 
			// cmShow
			// 
			this.cmShow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmShow.FormattingEnabled = true;
			this.cmShow.Items.AddRange(new object[] {
            "Show All",
            "Show Bad",
            "Show Checked"});
			this.cmShow.Location = new System.Drawing.Point(25, 23);
			this.cmShow.Name = "cmShow";
			this.cmShow.Size = new System.Drawing.Size(140, 21);
			this.cmShow.TabIndex = 52;
			this.cmShow.SelectedIndexChanged += new System.EventHandler(this.cmShow_SelectedIndexChanged);
			// 
			// btClear
			// 
			this.btClear.Location = new System.Drawing.Point(362, 23);
			this.btClear.Name = "btClear";
			this.btClear.Size = new System.Drawing.Size(75, 23);
			this.btClear.TabIndex = 51;
			this.btClear.Text = "Clear";
			this.btClear.UseVisualStyleBackColor = true;
			this.btClear.Click += new System.EventHandler(this.btClear_Click);
			// 
			// tbFilter
			// 
			this.tbFilter.Location = new System.Drawing.Point(209, 26);
			this.tbFilter.Name = "tbFilter";
			this.tbFilter.Size = new System.Drawing.Size(147, 20);
			this.tbFilter.TabIndex = 50;
			this.tbFilter.TextChanged += new System.EventHandler(this.tbFilter_TextChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(171, 26);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(32, 13);
			this.label1.TabIndex = 49;
			this.label1.Text = "Filter:";
			// 
			// ugCSV
			// 
			this.ugCSV.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			appearance1.BackColor = System.Drawing.SystemColors.Window;
			appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
			this.ugCSV.DisplayLayout.Appearance = appearance1;
			this.ugCSV.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ugCSV.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
			appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
			appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
			appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
			appearance2.BorderColor = System.Drawing.SystemColors.Window;
			this.ugCSV.DisplayLayout.GroupByBox.Appearance = appearance2;
			appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
			this.ugCSV.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
			this.ugCSV.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
			appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
			appearance4.BackColor2 = System.Drawing.SystemColors.Control;
			appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
			appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
			this.ugCSV.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
			this.ugCSV.DisplayLayout.MaxColScrollRegions = 1;
			this.ugCSV.DisplayLayout.MaxRowScrollRegions = 1;
			appearance5.BackColor = System.Drawing.SystemColors.Window;
			appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ugCSV.DisplayLayout.Override.ActiveCellAppearance = appearance5;
			appearance6.BackColor = System.Drawing.SystemColors.Highlight;
			appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.ugCSV.DisplayLayout.Override.ActiveRowAppearance = appearance6;
			this.ugCSV.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
			this.ugCSV.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
			appearance7.BackColor = System.Drawing.SystemColors.Window;
			this.ugCSV.DisplayLayout.Override.CardAreaAppearance = appearance7;
			appearance8.BorderColor = System.Drawing.Color.Silver;
			appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
			this.ugCSV.DisplayLayout.Override.CellAppearance = appearance8;
			this.ugCSV.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
			this.ugCSV.DisplayLayout.Override.CellPadding = 0;
			appearance9.BackColor = System.Drawing.SystemColors.Control;
			appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
			appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
			appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
			appearance9.BorderColor = System.Drawing.SystemColors.Window;
			this.ugCSV.DisplayLayout.Override.GroupByRowAppearance = appearance9;
			appearance10.TextHAlignAsString = "Left";
			this.ugCSV.DisplayLayout.Override.HeaderAppearance = appearance10;
			this.ugCSV.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
			this.ugCSV.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
			appearance11.BackColor = System.Drawing.SystemColors.Window;
			appearance11.BorderColor = System.Drawing.Color.Silver;
			this.ugCSV.DisplayLayout.Override.RowAppearance = appearance11;
			this.ugCSV.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
			appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
			this.ugCSV.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
			this.ugCSV.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
			this.ugCSV.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
			this.ugCSV.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
			this.ugCSV.Location = new System.Drawing.Point(25, 50);
			this.ugCSV.Name = "ugCSV";
			this.ugCSV.Size = new System.Drawing.Size(417, 312);
			this.ugCSV.TabIndex = 48;
			this.ugCSV.Text = "ultraGrid1";
			this.ugCSV.BeforeEnterEditMode += new System.ComponentModel.CancelEventHandler(this.ugCSV_BeforeEnterEditMode);
			this.ugCSV.AfterColRegionSize += new Infragistics.Win.UltraWinGrid.ColScrollRegionEventHandler(this.ugCSV_AfterColRegionSize);
			this.ugCSV.AfterColPosChanged += new Infragistics.Win.UltraWinGrid.AfterColPosChangedEventHandler(this.ugCSV_AfterColPosChanged);
			this.ugCSV.BeforeCellDeactivate += new System.ComponentModel.CancelEventHandler(this.ugCSV_BeforeCellDeactivate);
			this.ugCSV.AfterColRegionScroll += new Infragistics.Win.UltraWinGrid.ColScrollRegionEventHandler(this.ugCSV_AfterColRegionScroll);
			this.ugCSV.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.ugCSV_InitializeRow);
			this.ugCSV.Leave += new System.EventHandler(this.ugCSV_Leave);
			this.ugCSV.AfterRowResize += new Infragistics.Win.UltraWinGrid.RowEventHandler(this.ugCSV_AfterRowResize);
			this.ugCSV.AfterRowRegionScroll += new Infragistics.Win.UltraWinGrid.RowScrollRegionEventHandler(this.ugCSV_AfterRowRegionScroll);
			this.ugCSV.AfterRowRegionSize += new Infragistics.Win.UltraWinGrid.RowScrollRegionEventHandler(this.ugCSV_AfterRowRegionSize);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Font = new System.Drawing.Font("Tahoma", 9F);
			this.btCancel.Location = new System.Drawing.Point(362, 377);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 47;
			this.btCancel.Text = "Cancel";
			this.btCancel.UseVisualStyleBackColor = true;
			// 
			// btNext
			// 
			this.btNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btNext.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btNext.Font = new System.Drawing.Font("Tahoma", 9F);
			this.btNext.Location = new System.Drawing.Point(265, 377);
			this.btNext.Name = "btNext";
			this.btNext.Size = new System.Drawing.Size(75, 23);
			this.btNext.TabIndex = 46;
			this.btNext.Text = "Fix";
			this.btNext.UseVisualStyleBackColor = true;
			this.btNext.Click += new System.EventHandler(this.btNext_Click);
			// 
			// clbGroups
			// 
			this.clbGroups.FormattingEnabled = true;
			this.clbGroups.Location = new System.Drawing.Point(83, 306);
			this.clbGroups.Name = "clbGroups";
			this.clbGroups.Size = new System.Drawing.Size(120, 94);
			this.clbGroups.TabIndex = 53;
			this.clbGroups.Visible = false;
			this.clbGroups.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbGroups_ItemCheck);
			this.clbGroups.Leave += new System.EventHandler(this.clbGroups_Leave);
			// 
			// frmBadGroups
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(466, 422);
			this.Controls.Add(this.clbGroups);
			this.Controls.Add(this.cmShow);
			this.Controls.Add(this.btClear);
			this.Controls.Add(this.tbFilter);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ugCSV);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btNext);
			this.Name = "frmBadGroups";
			this.Text = "List of Contacts with bad groups";
			((System.ComponentModel.ISupportInitialize)(this.ugCSV)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		protected override void Dispose(bool disposing)
		{
			if( disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}
	}
}
