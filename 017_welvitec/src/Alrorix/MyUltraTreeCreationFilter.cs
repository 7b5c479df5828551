/*
 * Reshapes tree node rows after the Infragistics tree creates their child elements. Root nodes in
 * tree-view mode are resized to fit their text, measured in a regular font. Every other node gets
 * a bordered text cell followed by a dot image. When the node text has a mapping, it also gets the
 * mapped field name and a cross image. Each pass widens the node and its parent element. It also
 * raises the parent form's max_width to the widest row seen, including checkbox room.
 */
using System;
using System.Drawing;
using Infragistics.Win;
using Infragistics.Win.Layout;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using Alrorix;

namespace Alrorix {
    public class MyUltraTreeCreationFilter : IUIElementCreationFilter {

        /// <summary>
        /// Supplies the image lists, the main form's mapping dictionaries and the shared max_width
        /// accumulator; it is set only by the constructor.
        /// </summary>
        private frmMapping parentForm = null;

        public MyUltraTreeCreationFilter(frmMapping _parentForm) {
            parentForm = _parentForm;
        }

        #region IUIElementCreationFilter Members

        /// <summary>
        /// Runs after the control builds an element's children; only node selectable areas are
        /// adjusted, and any other element returns unchanged.
        /// </summary>
        public void AfterCreateChildElements(UIElement parent) {
            NodeSelectableAreaUIElement node = parent as NodeSelectableAreaUIElement;

            if (node == null)
                return;

            // Level 0 nodes take this branch only while main.isTreeView is set; otherwise roots
            // get the same field layout as deeper nodes.
            if (node.Node.Level < 1 && parentForm.main.isTreeView) {
                if (node.ChildElements.Count > 0 && node.ChildElements[0] is TextUIElement) {
                    TextUIElement uiElementText = node.ChildElements[0] as TextUIElement;

                    Graphics g = DrawUtility.GetCachedGraphics(uiElementText.Control);                    
                    Font f = new System.Drawing.Font(uiElementText.Control.Font.FontFamily, uiElementText.Control.Font.Size, FontStyle.Regular);
                    SizeF sizeText = g.MeasureString(uiElementText.Text, f);
                    // The width becomes the measured text width rounded up plus 5 px, so a 62.3 px
                    // measurement gives 68.
                    uiElementText.Rect = new Rectangle(uiElementText.Rect.Left, uiElementText.Rect.Top, (int)Math.Ceiling(sizeText.Width) + 5, uiElementText.Rect.Height);

                    int width = uiElementText.Rect.Width;
                    // Continuing the example, 68 becomes 88 for the row, then 131 once checkbox
                    // room is added.
                    width += 20;
                    node.Parent.Rect = new Rectangle(node.Parent.Rect.Left, node.Parent.Rect.Top, width, node.Parent.Rect.Height);
                    node.Rect = new Rectangle(node.Rect.Left, node.Rect.Top, width, node.Rect.Height);
                    // extra space so the checkbox fits
                    width += 43;

                    // max_width only grows, so it ends up holding the widest row of all nodes
                    // processed.
                    if (parentForm.max_width < width)
                        parentForm.max_width = width;                    
                }
            } else {
                if (node.ChildElements.Count > 0 && node.ChildElements[0] is TextUIElement) {
                    TextUIElement uiElementText = node.ChildElements[0] as TextUIElement;
                    // Captured before the 5 px padding below, so the running total starts from the
                    // unpadded text width.
                    int width = uiElementText.Rect.Width;

                    // The right side has no border; the dot image is placed directly at the text's
                    // right edge.
                    uiElementText.BorderSides = Border3DSide.Top | Border3DSide.Left | Border3DSide.Bottom;
                    uiElementText.BorderStyle = UIElementBorderStyle.Solid;
                    uiElementText.Rect = new Rectangle(uiElementText.Rect.Left, uiElementText.Rect.Top, uiElementText.Rect.Width + 5, uiElementText.Rect.Height);

                    // Uses the second image of ilBorder, so that list must hold at least two
                    // images.
                    ImageUIElement imageUIElementDot = new ImageUIElement(parent, parentForm.ilBorder.Images[1]);
                    imageUIElementDot.Rect = new Rectangle(uiElementText.Rect.Right, uiElementText.Rect.Top, imageUIElementDot.Image.Width - 0, imageUIElementDot.Image.Height - 0);
                    node.ChildElements.Add(imageUIElementDot);


                    width += imageUIElementDot.Rect.Width + 15;

                    // The node text is the lookup key; the mapped name is swapped for its renamed
                    // form when renamedFields has an entry for it.
                    if (parentForm.main.mappedFields.ContainsKey(uiElementText.Text)) {
                        string mappedField = parentForm.main.mappedFields[uiElementText.Text];
                        if (parentForm.main.renamedFields.ContainsKey(mappedField))
                            mappedField = parentForm.main.renamedFields[mappedField];

                        TextUIElement uiElementTextMapped = new TextUIElement(parent, mappedField);
                        uiElementTextMapped.BorderSides = Border3DSide.Bottom | Border3DSide.Top;
                        uiElementTextMapped.BorderStyle = UIElementBorderStyle.Solid;
                        Graphics g = DrawUtility.GetCachedGraphics(uiElementTextMapped.Control);                        
                        Font f = new System.Drawing.Font(uiElementTextMapped.Control.Font.FontFamily, uiElementTextMapped.Control.Font.Size, FontStyle.Bold);
                        SizeF sizeText = g.MeasureString(uiElementTextMapped.Text, f);
                        // The label is measured in bold, starts at the dot's right edge and takes
                        // the dot image's height.
                        uiElementTextMapped.Rect = new Rectangle(imageUIElementDot.Rect.Right, uiElementText.Rect.Top, (int)Math.Ceiling(sizeText.Width) + 5, imageUIElementDot.Image.Height - 0);
                        node.ChildElements.Add(uiElementTextMapped);
                        width += uiElementTextMapped.Rect.Width + 5;

                        ImageUIElement imageUIElementCross = new ImageUIElement(parent, parentForm.ilCross.Images[0]);
                        imageUIElementCross.Rect = new Rectangle(uiElementTextMapped.Rect.Right, uiElementTextMapped.Rect.Top, imageUIElementCross.Image.Width - 0, imageUIElementCross.Image.Height - 0);
                        node.ChildElements.Add(imageUIElementCross);
                        width += imageUIElementCross.Rect.Width;
                    }
                   
                    // The width here is the unpadded text width plus the dot width and 15, plus
                    // the label width and 5 and the cross width when the text is mapped.
                    node.Parent.Rect = new Rectangle(node.Parent.Rect.Left, node.Parent.Rect.Top, width, node.Parent.Rect.Height);
                    node.Rect = new Rectangle(node.Rect.Left, node.Rect.Top, width, node.Rect.Height);
                    // extra space so the checkbox fits
                    width += 43;

                    if (parentForm.max_width < width)
                        parentForm.max_width = width;                    
                }
            }
        }
    
        /// <summary>
        /// Returning false lets the tree create its default child elements, which
        /// AfterCreateChildElements then adjusts.
        /// </summary>
        public bool BeforeCreateChildElements(UIElement parent) {
            return false;
        }

        #endregion IUIElementCreationFilter Members
    }
}
