// Replacement of the Infragistics.Win UI-element tree (outside code, not available here). The grid
// and tree replacements describe what they draw as a tree of UIElements, rebuilt on each layout
// change; creation filters may resize and add elements before the tree is drawn and hit-tested.
// Draw filters are accepted but not called (their effect is cosmetic).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
	/// <summary>
	/// Each element in the tree keeps its parent. Draw paints an element and then its children in
	/// order. ElementFromPoint checks children from last to first, so the child added last wins.
	/// The owning control comes from the nearest ancestor that has one, and so does the context
	/// object. An element is bold only as its ancestors make it. CreateChildElements lets a
	/// creation filter that returns true from BeforeCreateChildElements skip both the default
	/// children and AfterCreateChildElements.
	/// </summary>
	[Flags]
	public enum DrawPhase { None = 0, AfterDrawText = 0x100 }

	public delegate void UIElementEventHandler(object sender, UIElementEventArgs e);

	public class UIElementEventArgs : EventArgs
	{
		public UIElementEventArgs(UIElement element)
		{
			Element = element;
		}

		public UIElement Element { get; }
	}

	public interface IUIElementCreationFilter
	{
		void AfterCreateChildElements(UIElement parent);
		bool BeforeCreateChildElements(UIElement parent);
	}

	public interface IUIElementDrawFilter
	{
		DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams);
		bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams);
	}

	public struct UIElementDrawParams
	{
		public UIElement Element;
		public AppearanceData AppearanceData;
	}

	public static class DrawUtility
	{
		private static Graphics cachedGraphics;

		/// <summary>A measuring surface that needs no window handle.</summary>
		public static Graphics GetCachedGraphics(Control control)
		{
			return cachedGraphics ?? (cachedGraphics = Graphics.FromImage(new Bitmap(1, 1)));
		}
	}

	public abstract class UIElement
	{
		private readonly Control control;
		internal readonly object context;

		internal UIElement(UIElement parent, Control control = null, object context = null)
		{
			Parent = parent;
			this.control = control;
			this.context = context;
			ChildElements = new UIElementsCollection();
		}

		public Rectangle Rect { get; set; }
		public virtual Rectangle RectInsideBorders { get { return Rectangle.Inflate(Rect, -1, -1); } }
		public UIElementsCollection ChildElements { get; }
		public UIElement Parent { get; }
		public Control Control { get { return control ?? Parent?.Control; } }
		public virtual object SelectableItem { get { return Parent?.SelectableItem; } }

		/// <summary>The nearest object of the type that this element or an ancestor stands for.</summary>
		public object GetContext(Type type)
		{
			for (UIElement element = this; element != null; element = element.Parent)
				if (element.context != null && type.IsInstanceOfType(element.context))
					return element.context;
			return null;
		}

		/// <summary>The deepest element whose Rect holds the point; later children lie on top.</summary>
		public UIElement ElementFromPoint(Point point)
		{
			for (int i = ChildElements.Count - 1; i >= 0; i--)
			{
				UIElement hit = ChildElements[i].ElementFromPoint(point);
				if (hit != null)
					return hit;
			}
			return Rect.Contains(point) ? this : null;
		}

		internal virtual bool IsBold { get { return Parent != null && Parent.IsBold; } }

		internal virtual void Draw(Graphics g)
		{
			for (int i = 0; i < ChildElements.Count; i++)
				ChildElements[i].Draw(g);
		}

		/// <summary>Runs the filter around the element's default children, as the controls do for each element.</summary>
		internal static void CreateChildElements(IUIElementCreationFilter filter, UIElement element, Action createDefaults)
		{
			if (filter != null && filter.BeforeCreateChildElements(element))
				return;
			createDefaults();
			filter?.AfterCreateChildElements(element);
		}
	}

	public class UIElementsCollection
	{
		private readonly List<UIElement> items = new List<UIElement>();

		public int Count { get { return items.Count; } }
		public UIElement this[int index] { get { return items[index]; } }

		public void Add(UIElement element)
		{
			items.Add(element);
		}
	}

	public abstract class TextUIElementBase : UIElement
	{
		internal TextUIElementBase(UIElement parent, string text) : base(parent)
		{
			Text = text;
		}

		public string Text { get; set; }
	}

	public class TextUIElement : TextUIElementBase
	{
		public TextUIElement(UIElement parent, string text) : base(parent, text)
		{
		}

		public HAlign TextHAlign { get; set; }
		public Border3DSide BorderSides { get; set; }
		public UIElementBorderStyle BorderStyle { get; set; }

		internal override void Draw(Graphics g)
		{
			Rectangle r = Rect;
			if (BorderStyle != UIElementBorderStyle.Default)
			{
				using (Pen pen = new Pen(Color.Silver))
				{
					if (BorderStyle == UIElementBorderStyle.Dotted)
						pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
					if ((BorderSides & Border3DSide.Top) != 0) g.DrawLine(pen, r.Left, r.Top, r.Right - 1, r.Top);
					if ((BorderSides & Border3DSide.Bottom) != 0) g.DrawLine(pen, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
					if ((BorderSides & Border3DSide.Left) != 0) g.DrawLine(pen, r.Left, r.Top, r.Left, r.Bottom - 1);
					if ((BorderSides & Border3DSide.Right) != 0) g.DrawLine(pen, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
				}
			}
			Control owner = Control;
			using (Font font = new Font(owner.Font, IsBold ? FontStyle.Bold : FontStyle.Regular))
			using (Brush brush = new SolidBrush(owner.ForeColor))
			using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
			{
				format.Alignment = TextHAlign == HAlign.Center ? StringAlignment.Center : StringAlignment.Near;
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				g.DrawString(Text, font, brush, r, format);
			}
			base.Draw(g);
		}
	}

	public class ImageUIElement : UIElement
	{
		public ImageUIElement(UIElement parent, Image image) : base(parent)
		{
			Image = image;
		}

		public Image Image { get; set; }

		internal override void Draw(Graphics g)
		{
			if (Image != null)
				g.DrawImage(Image, Rect);
			base.Draw(g);
		}
	}

	public class CheckBoxUIElement : UIElement
	{
		public CheckBoxUIElement(UIElement parent) : base(parent)
		{
		}

		public CheckState CheckState { get; set; }
		public event UIElementEventHandler ElementClick;

		/// <summary>A click inside the box toggles it and tells the listeners.</summary>
		internal void PerformClick()
		{
			CheckState = CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
			ElementClick?.Invoke(this, new UIElementEventArgs(this));
		}

		internal override void Draw(Graphics g)
		{
			DrawBox(g, Rect, CheckState == CheckState.Checked);
			base.Draw(g);
		}

		internal static void DrawBox(Graphics g, Rectangle r, bool isChecked)
		{
			int size = Math.Min(13, Math.Min(r.Width, r.Height));
			Rectangle box = new Rectangle(r.Left + (r.Width - size) / 2, r.Top + (r.Height - size) / 2, size, size);
			ControlPaint.DrawCheckBox(g, box, (isChecked ? ButtonState.Checked : ButtonState.Normal) | ButtonState.Flat);
		}
	}
}
