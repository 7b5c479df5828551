// Replacement of Infragistics.Win appearances (outside code, not available here): the appearance
// objects and enums the Alrorix mapping tool (017) sets. Only BackColor, ForeColor, Image and
// FontData.Bold are drawn by the replacement controls; the other values are kept and not drawn.
using System;
using System.Drawing;

namespace Infragistics.Win
{
	public enum Alpha { Default, Transparent, UseAlphaLevel }
	public enum DefaultableBoolean { Default, True, False }
	public enum HAlign { Default, Left, Center }
	public enum VAlign { Default, Top }
	public enum UIElementButtonStyle { Default, ButtonFlat, WindowsXPCommandButton, FlatBorderless }
	public enum UIElementBorderStyle { Default, Solid, Dotted }
	public enum GradientStyle { Default, Vertical, Horizontal, Elliptical }
	public enum GradientAlignment { Default, Element }
	public enum TextTrimming { Default, EllipsisCharacter }
	public enum HeaderStyle { Default, WindowsXPCommand }

	public class Appearance
	{
		private Color backColor, foreColor;
		private object image;

		public Appearance()
		{
			FontData = new FontData(this);
		}

		/// <summary>Raised when a drawn value changes, so the owning control repaints.</summary>
		internal event EventHandler Changed;

		internal void OnChanged()
		{
			Changed?.Invoke(this, EventArgs.Empty);
		}

		public Color BackColor { get { return backColor; } set { backColor = value; OnChanged(); } }
		public Color ForeColor { get { return foreColor; } set { foreColor = value; OnChanged(); } }
		/// <summary>An Image, or the key or index of an image in the owner's ImageList.</summary>
		public object Image { get { return image; } set { image = value; OnChanged(); } }
		public FontData FontData { get; }

		public Color BackColor2 { get; set; }
		public GradientAlignment BackGradientAlignment { get; set; }
		public GradientStyle BackGradientStyle { get; set; }
		public Alpha BorderAlpha { get; set; }
		public Color BorderColor { get; set; }
		public Color BorderColor2 { get; set; }
		public Color BorderColor3DBase { get; set; }
		public ImageBackgroundStretchMargins ImageBackgroundStretchMargins { get; set; }
		public HAlign ImageHAlign { get; set; }
		public VAlign ImageVAlign { get; set; }
		public string TextHAlignAsString { get; set; }
		public string TextVAlignAsString { get; set; }
		public TextTrimming TextTrimming { get; set; }

		internal bool IsBold
		{
			get { return FontData.Bold == DefaultableBoolean.True; }
		}
	}

	public class FontData
	{
		private readonly Appearance owner;
		private DefaultableBoolean bold;

		internal FontData(Appearance owner)
		{
			this.owner = owner;
		}

		public DefaultableBoolean Bold { get { return bold; } set { bold = value; owner.OnChanged(); } }
	}

	public class ImageBackgroundStretchMargins
	{
		public ImageBackgroundStretchMargins(int left, int top, int right, int bottom)
		{
		}
	}

	public struct AppearanceData
	{
		public Color ForeColor;
	}
}
