// Replacement of Infragistics' UltraGrid (outside code, not available here) on a standard Control
// that draws itself: one band bound to a DataView or DataTable (its DefaultView), column headers
// with the creation filter's elements (the mapping tool's header check boxes), rows with their
// appearance, bool cells as check boxes, and the events the Alrorix mapping tool (017) handles.
// Cells are not edited in place: entering edit mode raises BeforeEnterEditMode and toggles a bool
// cell. Sorting, column moving and the draw filter are not done.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
	public class UltraGrid : Control, ISupportInitialize
	{
		private readonly VScrollBar vScroll = new VScrollBar { Visible = false };
		private readonly HScrollBar hScroll = new HScrollBar { Visible = false };
		private readonly List<UltraGridRow> rows = new List<UltraGridRow>();
		private readonly Dictionary<DataRow, UltraGridRow> rowsByDataRow = new Dictionary<DataRow, UltraGridRow>();
		private readonly RowScrollRegion rowScrollRegion = new RowScrollRegion();
		private readonly ColScrollRegion colScrollRegion = new ColScrollRegion();
		private object dataSource;
		private DataView view;
		private UIElement rootElement;
		private UIElement lastEnteredElement;
		private CheckBoxUIElement pressedCheckBox;

		public UltraGrid()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			DisplayLayout = new UltraGridLayout(this);
			vScroll.ValueChanged += (s, e) => { Scrolled(); AfterRowRegionScroll?.Invoke(this, new RowScrollRegionEventArgs(rowScrollRegion)); };
			hScroll.ValueChanged += (s, e) => { Scrolled(); AfterColRegionScroll?.Invoke(this, new ColScrollRegionEventArgs(colScrollRegion)); };
			Controls.Add(vScroll);
			Controls.Add(hScroll);
		}

#pragma warning disable CS0067 // raised by column moving and row sizing, which the replacement does not do
		public event AfterColPosChangedEventHandler AfterColPosChanged;
		public event RowEventHandler AfterRowResize;
#pragma warning restore CS0067
		public event InitializeRowEventHandler InitializeRow;
		public event DoubleClickCellEventHandler DoubleClickCell;
		public event CancelEventHandler BeforeEnterEditMode;
		public event CancelEventHandler BeforeCellDeactivate;
		public event ColScrollRegionEventHandler AfterColRegionSize;
		public event ColScrollRegionEventHandler AfterColRegionScroll;
		public event RowScrollRegionEventHandler AfterRowRegionScroll;
		public event RowScrollRegionEventHandler AfterRowRegionSize;
		public event UIElementEventHandler MouseEnterElement;

		public UltraGridLayout DisplayLayout { get; }
		public IUIElementDrawFilter DrawFilter { get; set; }
		public IUIElementCreationFilter CreationFilter { get; set; }
		/// <summary>
		/// Only a click on a cell sets the active cell in this stub, while code can also assign
		/// ActiveCell in Infragistics' UltraGrid.
		/// </summary>
		public UltraGridCell ActiveCell { get; private set; }
		public RowScrollRegion ActiveRowScrollRegion { get { return rowScrollRegion; } }
		public ColScrollRegion ActiveColScrollRegion { get { return colScrollRegion; } }

		/// <summary>A DataView, a DataTable (bound through its DefaultView) or null; setting it binds.</summary>
		public object DataSource
		{
			get { return dataSource; }
			set { dataSource = value; DataBind(); }
		}

		/// <summary>Rebuilds the columns from the source's table and the rows from the view.</summary>
		public void DataBind()
		{
			if (view != null)
				view.ListChanged -= ViewListChanged;
			// Any other source, such as a DataSet, a BindingSource or a list, leaves the view null
			// and the grid empty in this stub, while Infragistics' UltraGrid binds any IList or
			// IListSource.
			view = dataSource as DataView ?? (dataSource as DataTable)?.DefaultView;
			ActiveCell = null;
			rowsByDataRow.Clear();
			DisplayLayout.Bands[0].Columns.Bind(view?.Table.Columns);
			if (view != null)
				view.ListChanged += ViewListChanged;
			LoadRows();
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>Rebuilds the element tree (and runs the creation filter again) before repainting.</summary>
		public override void Refresh()
		{
			rootElement = null;
			base.Refresh();
		}

		internal int HeaderHeight { get { return Font.Height + 8; } }
		internal int RowHeight { get { return Font.Height + 5; } }
		private int FirstRow { get { return vScroll.Visible ? vScroll.Value : 0; } }
		private int DataHeight { get { return ClientSize.Height - HeaderHeight - (hScroll.Visible ? hScroll.Height : 0); } }

		/// <summary>The rows in view, from the first scrolled-to row down to the bottom edge.</summary>
		internal IEnumerable<UltraGridRow> VisibleRows
		{
			get
			{
				int count = Math.Max(1, (DataHeight + RowHeight - 1) / RowHeight);
				for (int i = FirstRow; i < rows.Count && i < FirstRow + count; i++)
					yield return rows[i];
			}
		}

		internal UIElement RootElement
		{
			get
			{
				if (rootElement == null)
					BuildElements();
				return rootElement;
			}
		}

		/// <summary>Columns, rows or sizes changed: the elements are rebuilt on the next use.</summary>
		internal void LayoutChanged()
		{
			if (DisplayLayout == null)
				return;
			rootElement = null;
			UpdateScrollBars();
			Invalidate();
		}

		internal int MeasureText(string text, bool bold)
		{
			using (Font font = new Font(Font, bold ? FontStyle.Bold : FontStyle.Regular))
				return (int)Math.Ceiling(DrawUtility.GetCachedGraphics(this).MeasureString(text ?? "", font).Width);
		}

		internal UIElement FindCellElement(UltraGridCell cell)
		{
			UIElement root = RootElement;
			for (int i = 0; i < root.ChildElements.Count; i++)
			{
				CellUIElement element = root.ChildElements[i] as CellUIElement;
				if (element != null && element.Cell == cell)
					return element;
			}
			return null;
		}

		private void LoadRows()
		{
			rows.Clear();
			List<UltraGridRow> created = new List<UltraGridRow>();
			if (view != null)
			{
				foreach (DataRowView rowView in view)
				{
					UltraGridRow row;
					if (!rowsByDataRow.TryGetValue(rowView.Row, out row))
					{
						row = new UltraGridRow(this, rowView.Row);
						rowsByDataRow[rowView.Row] = row;
						created.Add(row);
					}
					rows.Add(row);
				}
			}
			if (ActiveCell != null && !rows.Contains(ActiveCell.Row))
				ActiveCell = null;
			LayoutChanged();
			foreach (UltraGridRow row in created)
				InitializeRow?.Invoke(this, new InitializeRowEventArgs(row));
		}

		/// <summary>A changed row is initialized again; any other change (filter, add, delete) reloads the rows.</summary>
		private void ViewListChanged(object sender, ListChangedEventArgs e)
		{
			UltraGridRow row;
			if (e.ListChangedType == ListChangedType.ItemChanged && e.NewIndex >= 0 && e.NewIndex < view.Count
				&& rowsByDataRow.TryGetValue(view[e.NewIndex].Row, out row))
			{
				InitializeRow?.Invoke(this, new InitializeRowEventArgs(row));
				Invalidate();
				return;
			}
			LoadRows();
		}

		private void UpdateScrollBars()
		{
			int contentWidth = 0;
			foreach (UltraGridColumn column in DisplayLayout.Bands[0].Columns)
				if (!column.Hidden)
					contentWidth += column.Width;
			int contentHeight = HeaderHeight + rows.Count * RowHeight;
			int barWidth = SystemInformation.VerticalScrollBarWidth, barHeight = SystemInformation.HorizontalScrollBarHeight;
			bool needV = contentHeight > ClientSize.Height;
			bool needH = contentWidth > ClientSize.Width - (needV ? barWidth : 0);
			needV = needV || (needH && contentHeight > ClientSize.Height - barHeight);

			vScroll.SetBounds(ClientSize.Width - barWidth, 0, barWidth, Math.Max(0, ClientSize.Height - (needH ? barHeight : 0)));
			hScroll.SetBounds(0, ClientSize.Height - barHeight, Math.Max(0, ClientSize.Width - (needV ? barWidth : 0)), barHeight);
			int pageRows = Math.Max(1, (ClientSize.Height - HeaderHeight - (needH ? barHeight : 0)) / RowHeight);
			int pageWidth = Math.Max(1, ClientSize.Width - (needV ? barWidth : 0));
			SetScroll(vScroll, needV, Math.Max(0, rows.Count - 1), pageRows);
			SetScroll(hScroll, needH, Math.Max(0, contentWidth - 1), pageWidth);
		}

		private static void SetScroll(ScrollBar bar, bool needed, int maximum, int page)
		{
			bar.Maximum = maximum;
			bar.LargeChange = page;
			bar.Value = needed ? Math.Min(bar.Value, Math.Max(0, maximum - page + 1)) : 0;
			bar.Visible = needed;
		}

		private void Scrolled()
		{
			rootElement = null;
			Invalidate();
		}

		private void BuildElements()
		{
			GridUIElement root = new GridUIElement(this) { Rect = ClientRectangle };
			rootElement = root;
			UIElement.CreateChildElements(CreationFilter, root, () =>
			{
				int x = -(hScroll.Visible ? hScroll.Value : 0);
				foreach (UltraGridColumn column in DisplayLayout.Bands[0].Columns)
				{
					if (column.Hidden)
						continue;
					HeaderUIElement header = new HeaderUIElement(root, column.Header) { Rect = new Rectangle(x, 0, column.Width, HeaderHeight) };
					UIElement.CreateChildElements(CreationFilter, header, () =>
						header.ChildElements.Add(new TextUIElement(header, column.Header.Caption) { Rect = Rectangle.Inflate(header.Rect, -3, 0) }));
					root.ChildElements.Add(header);
					int y = HeaderHeight;
					foreach (UltraGridRow row in VisibleRows)
					{
						root.ChildElements.Add(new CellUIElement(root, row.Cells[column.Index]) { Rect = new Rectangle(x, y, column.Width, RowHeight) });
						y += RowHeight;
					}
					x += column.Width;
				}
			});
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(BackColor);
			RootElement.Draw(e.Graphics);
			base.OnPaint(e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			LayoutChanged();
			AfterColRegionSize?.Invoke(this, new ColScrollRegionEventArgs(colScrollRegion));
			AfterRowRegionSize?.Invoke(this, new RowScrollRegionEventArgs(rowScrollRegion));
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			LayoutChanged();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Focus();
				UIElement element = RootElement.ElementFromPoint(e.Location);
				pressedCheckBox = element as CheckBoxUIElement;
				if (element is CellUIElement)
					ClickCell(((CellUIElement)element).Cell);
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			CheckBoxUIElement checkBox = pressedCheckBox;
			pressedCheckBox = null;
			if (checkBox != null && checkBox.Rect.Contains(e.Location))
			{
				checkBox.PerformClick();
				Invalidate();
			}
			base.OnMouseUp(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			UIElement element = RootElement.ElementFromPoint(e.Location);
			if (element != lastEnteredElement)
			{
				lastEnteredElement = element;
				if (element != null)
					MouseEnterElement?.Invoke(this, new UIElementEventArgs(element));
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			CellUIElement element = RootElement.ElementFromPoint(e.Location) as CellUIElement;
			if (element != null)
				DoubleClickCell?.Invoke(this, new DoubleClickCellEventArgs(element.Cell));
			base.OnMouseDoubleClick(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (vScroll.Visible)
				vScroll.Value = Math.Max(0, Math.Min(vScroll.Maximum - vScroll.LargeChange + 1, vScroll.Value - Math.Sign(e.Delta) * 3));
			base.OnMouseWheel(e);
		}

		/// <summary>Activates the cell, then enters edit mode unless the cell is read-only; a bool cell toggles.</summary>
		private void ClickCell(UltraGridCell cell)
		{
			if (ActiveCell != cell)
			{
				if (ActiveCell != null)
				{
					CancelEventArgs deactivate = new CancelEventArgs();
					BeforeCellDeactivate?.Invoke(this, deactivate);
					if (deactivate.Cancel)
						return;
					ActiveCell.Row.Selected = false;
				}
				ActiveCell = cell;
				cell.Row.Selected = true;
			}
			Invalidate();
			if (cell.Column.CellActivation == Activation.NoEdit)
				return;
			CancelEventArgs enter = new CancelEventArgs();
			BeforeEnterEditMode?.Invoke(this, enter);
			if (!enter.Cancel && cell.Value is bool)
				cell.Value = !(bool)cell.Value;
		}
	}
}
