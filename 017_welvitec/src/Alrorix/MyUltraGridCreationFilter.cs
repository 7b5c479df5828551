/*
 * Adds a visibility checkbox to each grid column header and reports clicks on it back to the main
 * form. After the grid builds a header's children, AfterCreateChildElements places a 16-pixel-wide
 * box at the header's left edge and shifts the caption right to make room. The box starts checked
 * or unchecked from the form's FieldsVisibility entry for the column key. dicFields links each box
 * to its column, so the click handler can call ChangeVisibility with that key.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTree;

namespace Alrorix
{
    public class MyUltraGridCreationFilter : IUIElementCreationFilter
    {
        private frmMain parentForm = null;

        /// <summary>
        /// Maps each live header checkbox to its column key. Boxes from earlier builds of a header
        /// are dropped, so entries don't pile up when headers redraw.
        /// </summary>
        private Dictionary<CheckBoxUIElement, string> dicFields = new Dictionary<CheckBoxUIElement, string>();

        public MyUltraGridCreationFilter(frmMain _parentForm)
        {
            parentForm = _parentForm;
        }

        public void AfterCreateChildElements(UIElement parent)
        {
            HeaderUIElement headerElement = parent as HeaderUIElement;
            if (headerElement == null)
                return;

            Infragistics.Win.UltraWinGrid.ColumnHeader header = headerElement.GetContext(typeof(Infragistics.Win.UltraWinGrid.ColumnHeader)) as Infragistics.Win.UltraWinGrid.ColumnHeader;
            if (header == null)
                return;

            // Stale boxes are collected first and removed afterwards because a Dictionary cannot
            // be changed while it is being enumerated.
            List<CheckBoxUIElement> staleBoxes = new List<CheckBoxUIElement>();
            foreach (KeyValuePair<CheckBoxUIElement, string> existingBox in this.dicFields)
            {
                if (existingBox.Value == header.Column.Key)
                    staleBoxes.Add(existingBox.Key);
            }
            foreach (CheckBoxUIElement staleBox in staleBoxes)
            {
                // Detaching the handler stops an old box from still reporting clicks.
                staleBox.ElementClick -= new UIElementEventHandler(u_ElementClick);
                this.dicFields.Remove(staleBox);
            }

            CheckBoxUIElement checkboxButtonUIElement = new CheckBoxUIElement(headerElement);

            checkboxButtonUIElement.CheckState = parentForm.FieldsVisibility[header.Column.Key] ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked;
            checkboxButtonUIElement.ElementClick += new UIElementEventHandler(u_ElementClick);

            // The box of an earlier build of this column's header was removed above.
            this.dicFields[checkboxButtonUIElement] = header.Column.Key;

            int width = 16;
            // Example: an inner rectangle with Left 10, Y 5 and Height 20 puts the box at (12, 7),
            // 16 wide and 18 high.
            int height = headerElement.RectInsideBorders.Height - 2;
            int x = headerElement.RectInsideBorders.Left + 2;
            int y = headerElement.RectInsideBorders.Y + 2;

            checkboxButtonUIElement.Rect = new System.Drawing.Rectangle(x, y, width, height);

            TextUIElement textUIElement = null;
            // The caption is looked for at child index 0, then 1. If neither is a TextUIElement,
            // the box is still added but the text is not moved.
            if (0 < headerElement.ChildElements.Count && headerElement.ChildElements[0] is TextUIElement)
            {
                textUIElement = headerElement.ChildElements[0] as TextUIElement;
            }
            else if (1 < headerElement.ChildElements.Count && headerElement.ChildElements[1] is TextUIElement)
            {
                textUIElement = headerElement.ChildElements[1] as TextUIElement;
            }
            if (textUIElement != null)
            {                
                // Moves the caption right by 18 pixels (box width plus a 2-pixel gap) and narrows
                // it by the same amount, so Left 10 and Width 100 become Left 28 and Width 82.
                textUIElement.Rect = new Rectangle(textUIElement.Rect.Left + width + 2, textUIElement.Rect.Top, textUIElement.Rect.Width - width - 2, textUIElement.Rect.Height);
                textUIElement.TextHAlign = HAlign.Left;
            }

            headerElement.ChildElements.Add(checkboxButtonUIElement);
        }

        private void u_ElementClick(object sender, UIElementEventArgs e)
        {
            CheckBoxUIElement checkBox = e.Element as CheckBoxUIElement;
            if (checkBox == null)
                return;

            // Passes the column key and whether the box is now checked.
            parentForm.ChangeVisibility(dicFields[checkBox], checkBox.CheckState == System.Windows.Forms.CheckState.Checked);
        }

        public bool BeforeCreateChildElements(UIElement parent)
        {
            // Returning false lets the grid create its default children, which
            // AfterCreateChildElements then adds to.
            return false;
        }
    }
}
