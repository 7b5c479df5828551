// Replacement of the Infragistics UltraGrid object model (outside code, not available here): layout,
// override, band, columns, headers, rows, cells, their UI elements, event arguments and enums, as
// far as the Alrorix mapping tool (017) uses them. Group-by box, scroll-region counts, border and
// most appearance settings are kept and not drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
	/// <summary>
	/// These enums have fewer members than the Infragistics enums of the same names. Infragistics'
	/// CellClickAction, for instance, also offers row and cell selection.
	/// </summary>
	public enum CellClickAction { Default, Edit, EditAndSelectText }
	public enum ButtonDisplayStyle { Default, Always }
	public enum Activation { AllowEdit, NoEdit }
	public enum AllowColSwapping { Default, NotAllowed }
	public enum AllowColMoving { Default, NotAllowed }
	public enum TipStyle { Default, Hide }
	public enum PerformAutoSizeType { None, VisibleRows }
	public enum HeaderClickAction { Default, SortMulti }
	public enum ScrollBounds { Default, ScrollToFill }
	public enum ScrollStyle { Default, Immediate }
	public enum ViewStyleBand { Default, OutlookGroupBy }

	public delegate void InitializeRowEventHandler(object sender, InitializeRowEventArgs e);
	public delegate void DoubleClickCellEventHandler(object sender, DoubleClickCellEventArgs e);
	public delegate void ColScrollRegionEventHandler(object sender, ColScrollRegionEventArgs e);
	public delegate void RowScrollRegionEventHandler(object sender, RowScrollRegionEventArgs e);
	public delegate void AfterColPosChangedEventHandler(object sender, AfterColPosChangedEventArgs e);
	public delegate void RowEventHandler(object sender, RowEventArgs e);

	public class InitializeRowEventArgs : EventArgs
	{
		internal InitializeRowEventArgs(UltraGridRow row)
		{
			Row = row;
		}

		public UltraGridRow Row { get; }
	}

	public class DoubleClickCellEventArgs : EventArgs
	{
		internal DoubleClickCellEventArgs(UltraGridCell cell)
		{
			Cell = cell;
		}

		public UltraGridCell Cell { get; }
	}

	public class ColScrollRegionEventArgs : EventArgs
	{
		/// <summary>
		/// The region argument is dropped, so a handler gets no region here. Infragistics'
		/// ColScrollRegionEventArgs exposes the ColScrollRegion the event is about.
		/// </summary>
		internal ColScrollRegionEventArgs(ColScrollRegion region)
		{
		}
	}

	public class RowScrollRegionEventArgs : EventArgs
	{
		/// <summary>
		/// The region argument is dropped, so a handler gets no region here. Infragistics'
		/// RowScrollRegionEventArgs exposes the RowScrollRegion the event is about.
		/// </summary>
		internal RowScrollRegionEventArgs(RowScrollRegion region)
		{
		}
	}

	public class AfterColPosChangedEventArgs : EventArgs
	{
		/// <summary>
		/// These arguments carry nothing here. Infragistics' AfterColPosChangedEventArgs tells the
		/// kind of change and which column headers moved.
		/// </summary>
		internal AfterColPosChangedEventArgs()
		{
		}
	}

	public class RowEventArgs : EventArgs
	{
		/// <summary>
		/// No row is taken or exposed here. Infragistics' RowEventArgs carries the Row the event
		/// concerns.
		/// </summary>
		internal RowEventArgs()
		{
		}
	}

	public class RowScrollRegion
	{
		internal RowScrollRegion()
		{
		}
	}

	public class ColScrollRegion
	{
		internal ColScrollRegion()
		{
		}
	}

	public class UltraGridLayout
	{
		private readonly UltraGrid grid;

		internal UltraGridLayout(UltraGrid grid)
		{
			this.grid = grid;
			Bands = new BandsCollection(grid);
		}

		public Appearance Appearance { get; set; } = new Appearance();
		public BandsCollection Bands { get; }
		public UIElementBorderStyle BorderStyle { get; set; }
		public DefaultableBoolean CaptionVisible { get; set; }
		public GroupByBox GroupByBox { get; } = new GroupByBox();
		public int MaxColScrollRegions { get; set; }
		public int MaxRowScrollRegions { get; set; }
		public UltraGridOverride Override { get; } = new UltraGridOverride();
		public ScrollBounds ScrollBounds { get; set; }
		public ScrollStyle ScrollStyle { get; set; }
		public ViewStyleBand ViewStyleBand { get; set; }
		/// <summary>The grid's element tree: headers (with the creation filter's elements) and the cells in view.</summary>
		public UIElement UIElement { get { return grid.RootElement; } }
	}

	public class GroupByBox
	{
		internal GroupByBox()
		{
		}

		public Appearance Appearance { get; set; } = new Appearance();
		public Appearance BandLabelAppearance { get; set; } = new Appearance();
		public UIElementBorderStyle BorderStyle { get; set; }
		public Appearance PromptAppearance { get; set; } = new Appearance();
	}

	public class UltraGridOverride
	{
		internal UltraGridOverride()
		{
		}

		public Appearance ActiveCellAppearance { get; set; } = new Appearance();
		public Appearance ActiveRowAppearance { get; set; } = new Appearance();
		public AllowColMoving AllowColMoving { get; set; }
		public AllowColSwapping AllowColSwapping { get; set; }
		public UIElementBorderStyle BorderStyleCell { get; set; }
		public UIElementBorderStyle BorderStyleRow { get; set; }
		public Appearance CardAreaAppearance { get; set; } = new Appearance();
		public Appearance CellAppearance { get; set; } = new Appearance();
		public CellClickAction CellClickAction { get; set; }
		public int CellPadding { get; set; }
		public Appearance GroupByRowAppearance { get; set; } = new Appearance();
		public Appearance HeaderAppearance { get; set; } = new Appearance();
		public HeaderClickAction HeaderClickAction { get; set; }
		public HeaderStyle HeaderStyle { get; set; }
		public Appearance RowAppearance { get; set; } = new Appearance();
		public DefaultableBoolean RowSelectors { get; set; }
		public Appearance TemplateAddRowAppearance { get; set; } = new Appearance();
		public TipStyle TipStyleCell { get; set; }
		public TipStyle TipStyleHeader { get; set; }
	}

	public class BandsCollection
	{
		private readonly UltraGridBand band;

		internal BandsCollection(UltraGrid grid)
		{
			band = new UltraGridBand(grid);
		}

		/// <summary>The one band; it exists, without columns, before anything is bound.</summary>
		public UltraGridBand this[int index]
		{
			get
			{
				// Any index other than 0 throws here, because only one band exists. Infragistics
				// keeps one band per level of a hierarchical data source, so higher indexes can be
				// valid there.
				if (index != 0)
					throw new ArgumentOutOfRangeException(nameof(index));
				return band;
			}
		}
	}

	public class UltraGridBand
	{
		internal UltraGridBand(UltraGrid grid)
		{
			Columns = new ColumnsCollection(grid);
		}

		public ColumnsCollection Columns { get; }
	}

	public class ColumnsCollection : IEnumerable<UltraGridColumn>
	{
		private readonly UltraGrid grid;
		private readonly List<UltraGridColumn> columns = new List<UltraGridColumn>();

		internal ColumnsCollection(UltraGrid grid)
		{
			this.grid = grid;
		}

		public int Count { get { return columns.Count; } }

		public UltraGridColumn this[string key]
		{
			get
			{
				foreach (UltraGridColumn column in columns)
					if (column.Key == key)
						return column;
				throw new ArgumentException("Key not found: " + key, nameof(key));
			}
		}

		internal UltraGridColumn this[int index] { get { return columns[index]; } }

		/// <summary>One column per DataColumn, keyed by its name and captioned with its Caption.</summary>
		internal void Bind(DataColumnCollection dataColumns)
		{
			columns.Clear();
			if (dataColumns == null)
				return;
			foreach (DataColumn dataColumn in dataColumns)
				columns.Add(new UltraGridColumn(grid, columns.Count, dataColumn.ColumnName, dataColumn.Caption));
		}

		public IEnumerator<UltraGridColumn> GetEnumerator()
		{
			return columns.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class UltraGridColumn
	{
		private readonly UltraGrid grid;
		private bool hidden;
		private int width;

		internal UltraGridColumn(UltraGrid grid, int index, string key, string caption)
		{
			this.grid = grid;
			Index = index;
			Key = key;
			Header = new ColumnHeader(grid, this, caption);
			width = Math.Max(60, grid.MeasureText(caption, false) + 20);
		}

		internal int Index { get; }
		public string Key { get; }
		public ColumnHeader Header { get; }
		public CellClickAction CellClickAction { get; set; }
		public Activation CellActivation { get; set; }
		public ButtonDisplayStyle ButtonDisplayStyle { get; set; }

		public bool Hidden
		{
			get { return hidden; }
			set { hidden = value; grid.LayoutChanged(); }
		}

		public int Width
		{
			get { return width; }
			set { width = value; grid.LayoutChanged(); }
		}

		/// <summary>Fits the width to the text of the rows in view, and of the header when asked.</summary>
		public void PerformAutoResize(PerformAutoSizeType autoSizeType, bool includeHeader)
		{
			int fit = 20;
			if (includeHeader)
				fit = Math.Max(fit, grid.MeasureText(Header.Caption, Header.Appearance.IsBold) + 24);
			foreach (UltraGridRow row in grid.VisibleRows)
				fit = Math.Max(fit, grid.MeasureText(row.Cells[Index].Text, false) + 8);
			Width = fit;
		}
	}

	public class ColumnHeader
	{
		private readonly UltraGrid grid;
		private string caption;

		internal ColumnHeader(UltraGrid grid, UltraGridColumn column, string caption)
		{
			this.grid = grid;
			Column = column;
			this.caption = caption;
			Appearance.Changed += (s, e) => grid.Invalidate();
		}

		public UltraGridColumn Column { get; }
		public Appearance Appearance { get; } = new Appearance();

		public string Caption
		{
			get { return caption; }
			set { caption = value; grid.LayoutChanged(); }
		}
	}

	public class UltraGridRow
	{
		private readonly UltraGrid grid;
		private Appearance rowSelectorAppearance;
		private CellsCollection cells;

		internal UltraGridRow(UltraGrid grid, DataRow dataRow)
		{
			this.grid = grid;
			DataRow = dataRow;
		}

		internal DataRow DataRow { get; }
		public Appearance Appearance { get; set; } = new Appearance();
		public bool HasRowSelectorAppearance { get { return rowSelectorAppearance != null; } }
		public bool Selected { get; set; }

		public Appearance RowSelectorAppearance
		{
			get { return rowSelectorAppearance ?? (rowSelectorAppearance = new Appearance()); }
			set { rowSelectorAppearance = value; }
		}

		/// <summary>One cell per column of the band, hidden ones too, in band order.</summary>
		public CellsCollection Cells
		{
			get { return cells ?? (cells = new CellsCollection(grid, this)); }
		}

		public object GetCellValue(string key)
		{
			return DataRow[key];
		}
	}

	public class CellsCollection
	{
		private readonly List<UltraGridCell> cells = new List<UltraGridCell>();

		internal CellsCollection(UltraGrid grid, UltraGridRow row)
		{
			foreach (UltraGridColumn column in grid.DisplayLayout.Bands[0].Columns)
				cells.Add(new UltraGridCell(grid, row, column));
		}

		public int Count { get { return cells.Count; } }
		public UltraGridCell this[int index] { get { return cells[index]; } }
	}

	public class UltraGridCell
	{
		private readonly UltraGrid grid;

		internal UltraGridCell(UltraGrid grid, UltraGridRow row, UltraGridColumn column)
		{
			this.grid = grid;
			Row = row;
			Column = column;
		}

		public UltraGridRow Row { get; }
		public UltraGridColumn Column { get; }
		public string Text { get { return Convert.ToString(Value); } }

		/// <summary>The row's value; setting it writes the data row (the grid then initializes the row again).</summary>
		public object Value
		{
			get { return Row.DataRow[Column.Key]; }
			set { Row.DataRow[Column.Key] = value ?? DBNull.Value; }
		}

		/// <summary>The cell's element while the cell is in view, else null.</summary>
		public UIElement GetUIElement(RowScrollRegion rowScrollRegion, ColScrollRegion colScrollRegion)
		{
			// Both region arguments are ignored, and the cell is looked up in the grid's single
			// element tree. Infragistics uses them to find the cell's element within those scroll
			// regions.
			return grid.FindCellElement(this);
		}
	}

	internal class GridUIElement : UIElement
	{
		internal GridUIElement(UltraGrid grid) : base(null, grid)
		{
		}
	}

	public class HeaderUIElement : UIElement
	{
		internal HeaderUIElement(UIElement parent, ColumnHeader header) : base(parent, null, header)
		{
		}

		internal override bool IsBold { get { return ((ColumnHeader)context).Appearance.IsBold; } }

		internal override void Draw(Graphics g)
		{
			g.FillRectangle(SystemBrushes.Control, Rect);
			g.DrawLine(SystemPens.ControlDark, Rect.Right - 1, Rect.Top, Rect.Right - 1, Rect.Bottom - 1);
			g.DrawLine(SystemPens.ControlDark, Rect.Left, Rect.Bottom - 1, Rect.Right - 1, Rect.Bottom - 1);
			base.Draw(g);
		}
	}

	public class CellUIElement : UIElement
	{
		internal CellUIElement(UIElement parent, UltraGridCell cell) : base(parent, null, cell)
		{
		}

		internal UltraGridCell Cell { get { return (UltraGridCell)context; } }
		public override object SelectableItem { get { return Cell.Row; } }

		internal override void Draw(Graphics g)
		{
			Color back = Cell.Row.Appearance.BackColor;
			using (Brush brush = new SolidBrush(back.IsEmpty ? SystemColors.Window : back))
				g.FillRectangle(brush, Rect);
			using (Pen pen = new Pen(Color.Silver) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
			{
				g.DrawLine(pen, Rect.Right - 1, Rect.Top, Rect.Right - 1, Rect.Bottom - 1);
				g.DrawLine(pen, Rect.Left, Rect.Bottom - 1, Rect.Right - 1, Rect.Bottom - 1);
			}
			object value = Cell.Value;
			if (value is bool)
				CheckBoxUIElement.DrawBox(g, Rect, (bool)value);
			else
				TextRenderer.DrawText(g, Cell.Text, Control.Font, Rectangle.Inflate(Rect, -2, 0), Control.ForeColor,
					TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
			if (((UltraGrid)Control).ActiveCell == Cell)
				ControlPaint.DrawFocusRectangle(g, RectInsideBorders);
		}
	}
}
