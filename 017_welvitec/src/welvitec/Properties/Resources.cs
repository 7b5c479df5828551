using System.Drawing;
using System.Resources;

namespace welvitec.Properties
{
	/// <summary>
	/// The images of the forms, read from the embedded welvitec.Properties.Resources.resources
	/// (written by generators/TblManagerResources).
	/// </summary>
	internal static class Resources
	{
		private static ResourceManager resourceMan;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new ResourceManager("welvitec.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		/// <summary>Toolbar separator.</summary>
		internal static Bitmap dubina
		{
			get { return (Bitmap)ResourceManager.GetObject("dubina"); }
		}

		/// <summary>Expansion indicator of a collapsed tree node.</summary>
		internal static Bitmap arrow_inactive
		{
			get { return (Bitmap)ResourceManager.GetObject("arrow_inactive"); }
		}

		/// <summary>Expansion indicator of an expanded tree node.</summary>
		internal static Bitmap arrow_active
		{
			get { return (Bitmap)ResourceManager.GetObject("arrow_active"); }
		}

		/// <summary>The glyph that clears the field search.</summary>
		internal static Bitmap filter_cross
		{
			get { return (Bitmap)ResourceManager.GetObject("filter_cross"); }
		}
	}
}
