// Replacement of Infragistics.Win.UltraWinStatusBar and Infragistics.Win.UltraWinToolTip (outside
// code, not available here): a status bar docked at the bottom that shows its Text, and a tooltip
// manager over the standard ToolTip that shows the text set for a control where it is asked to.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinStatusBar
{
	public class UltraStatusBar : Label
	{
		public UltraStatusBar()
		{
			Dock = DockStyle.Bottom;
			Height = 23;
			TextAlign = ContentAlignment.MiddleLeft;
			BorderStyle = BorderStyle.Fixed3D;
		}
	}
}

namespace Infragistics.Win.UltraWinToolTip
{
	public enum ToolTipImage { Default }

	public class UltraToolTipInfo
	{
		internal readonly string toolTipText, toolTipTitle;

		public UltraToolTipInfo(string toolTipText, ToolTipImage toolTipImage, string toolTipTitle, DefaultableBoolean enabled)
		{
			this.toolTipText = toolTipText;
			this.toolTipTitle = toolTipTitle;
		}
	}

	public class UltraToolTipManager : Component
	{
		private readonly ToolTip toolTip = new ToolTip();
		private readonly Dictionary<Control, UltraToolTipInfo> infos = new Dictionary<Control, UltraToolTipInfo>();
		private Control shownOn;

		public UltraToolTipManager(IContainer container)
		{
			container?.Add(this);
		}

		public Control ContainingControl { get; set; }

		public void SetUltraToolTip(Control control, UltraToolTipInfo info)
		{
			if (info == null)
				infos.Remove(control);
			else
				infos[control] = info;
		}

		/// <summary>Shows the control's tooltip just below a point given in screen coordinates.</summary>
		public void ShowToolTip(Control control, Point screenPoint)
		{
			UltraToolTipInfo info;
			if (!infos.TryGetValue(control, out info))
				return;
			HideToolTip();
			Point point = control.PointToClient(screenPoint);
			point.Offset(0, 20);
			toolTip.ToolTipTitle = info.toolTipTitle;
			toolTip.Show(info.toolTipText, control, point, 5000);
			shownOn = control;
		}

		public void HideToolTip()
		{
			if (shownOn != null)
				toolTip.Hide(shownOn);
			shownOn = null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				toolTip.Dispose();
			base.Dispose(disposing);
		}
	}
}
