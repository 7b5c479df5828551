// Replacement of Infragistics.Win.Misc (outside code, not available here): UltraButton on a
// standard Button that shows its Appearance.Image (a key or index in its ImageList, or an Image)
// above its text, and UltraPanel, a panel whose ClientArea holds the child controls. Hot-track,
// pressed and style settings are kept and not drawn.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
	public class UltraButton : Button
	{
		private Appearance appearance;

		public UltraButton()
		{
			TextImageRelation = TextImageRelation.ImageAboveText;
			ImageAlign = ContentAlignment.TopCenter;
			TextAlign = ContentAlignment.BottomCenter;
			Appearance = new Appearance();
		}

		public Appearance Appearance
		{
			get { return appearance; }
			set
			{
				if (appearance != null)
					appearance.Changed -= AppearanceChanged;
				appearance = value ?? new Appearance();
				appearance.Changed += AppearanceChanged;
				AppearanceChanged(appearance, EventArgs.Empty);
			}
		}

		public bool AcceptsFocus { get; set; }
		public UIElementButtonStyle ButtonStyle { get; set; }
		public Appearance HotTrackAppearance { get; set; } = new Appearance();
		public Appearance PressedAppearance { get; set; } = new Appearance();
		public Size ImageSize { get; set; }
		public bool ShowFocusRect { get; set; }
		public bool ShowOutline { get; set; }
		public bool UseAppStyling { get; set; }
		public DefaultableBoolean UseHotTracking { get; set; }
		public DefaultableBoolean UseOsThemes { get; set; }

		/// <summary>The ImageList resolves a key when the button paints, so the list may be filled later.</summary>
		private void AppearanceChanged(object sender, EventArgs e)
		{
			if (appearance.Image is string)
				ImageKey = (string)appearance.Image;
			else if (appearance.Image is int)
				ImageIndex = (int)appearance.Image;
			else
				Image = appearance.Image as Image;
			if (!appearance.BackColor.IsEmpty)
				BackColor = appearance.BackColor;
			Invalidate();
		}
	}

	public class UltraPanel : Panel
	{
		private Appearance appearance = new Appearance();

		public UltraPanel()
		{
			ClientArea = new Panel { Dock = DockStyle.Fill };
			Controls.Add(ClientArea);
		}

		public Panel ClientArea { get; }

		public Appearance Appearance
		{
			get { return appearance; }
			set
			{
				appearance = value ?? new Appearance();
				if (!appearance.BackColor.IsEmpty)
					ClientArea.BackColor = appearance.BackColor;
			}
		}
	}
}
