/*
 * Marks text elements inside grid cells for filtering after their text is drawn. For such elements
 * in a selected row that has its own row selector appearance with a set fore color, it copies that
 * color into the element's appearance data. GetPhasesToFilter picks the elements, and DrawElement
 * acts on them.
 */
using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace welvitec
{
	// <summary>
	/// Summary description for MyDrawFilter.
	/// </summary>

	public class MyDrawFilter : Infragistics.Win.IUIElementDrawFilter
	{

		#region MyElementDraw
		public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
		{
			// Any other element, or text outside a cell, gets DrawPhase.None, so DrawElement is
			// never asked about it.
			if((drawParams.Element is TextUIElementBase) && (drawParams.Element.GetContext(typeof(UltraGridCell)) != null))
				return DrawPhase.AfterDrawText;

			return DrawPhase.None;
		}

		public Boolean DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
		{
			switch (drawPhase) 
			{
				case DrawPhase.AfterDrawText: 
					if (drawParams.Element.SelectableItem  is Infragistics.Win.UltraWinGrid.UltraGridRow )
					{
						Infragistics.Win.UltraWinGrid.UltraGridRow gridRow = (Infragistics.Win.UltraWinGrid.UltraGridRow) drawParams.Element.SelectableItem;  
						if (gridRow.Selected ) 
						{
							// An empty fore color is skipped, so the cell keeps its own color.
							if (( (gridRow.HasRowSelectorAppearance ) && ( !gridRow.RowSelectorAppearance.ForeColor.IsEmpty ) ))
							{								drawParams.AppearanceData.ForeColor = gridRow.RowSelectorAppearance.ForeColor;
							}
						}
					}
					break;

			}
			return false;
		}
		#endregion
	}
}
