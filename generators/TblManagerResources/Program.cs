// Writes the resources that the mapping tool's (017) forms read, with blank placeholder images under
// the keys the code sets (the two cross glyphs get a grey X so that a user can find them):
//   mono TblManagerResources.exe <017_welvitec/Resources>
// The ImageList entries are written as ImageListStreamer data ("MSFt" + run-length pairs of a
// 28-byte image list header, a 32-bit BMP strip of four images a row and its mask), which Mono reads but
// cannot write itself.
using System;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace TblManagerResources
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string dir = args[0];
			Write(Path.Combine(dir, "fMDIForm.resources"), w =>
			{
				AddImages(w, "ilButtonsMain.ImageStream", 10, 31, 27, false);
				AddImages(w, "ilButtonResult.ImageStream", 5, 31, 27, false);
				AddImages(w, "ilButtonMapping.ImageStream", 4, 31, 27, false);
			});
			Write(Path.Combine(dir, "frmMain.resources"), w =>
			{
				AddImages(w, "ilImages.ImageStream", 1, 16, 16, false);
				AddImages(w, "ilButtonsMain.ImageStream", 10, 31, 27, false);
			});
			Write(Path.Combine(dir, "frmMapping.resources"), w =>
			{
				AddImages(w, "ilBorder.ImageStream", 2, 16, 16, false);
				AddImages(w, "ilCross.ImageStream", 1, 16, 16, true);
				AddImages(w, "ilButtonMapping.ImageStream", 4, 31, 27, false);
			});
			Write(Path.Combine(dir, "Resources.resources"), w =>
			{
				w.AddResource("dubina", Image(2, 49, false));
				w.AddResource("arrow_inactive", Image(16, 16, false));
				w.AddResource("arrow_active", Image(16, 16, false));
				w.AddResource("filter_cross", Image(7, 7, true));
			});
		}

		private static void Write(string file, Action<ResourceWriter> add)
		{
			using (ResourceWriter writer = new ResourceWriter(file))
				add(writer);
		}

		private static Bitmap Image(int width, int height, bool cross)
		{
			Bitmap bitmap = new Bitmap(width, height);
			if (cross)
				for (int i = 1; i < width - 1; i++)
				{
					bitmap.SetPixel(i, i * height / width, Color.Gray);
					bitmap.SetPixel(width - 1 - i, i * height / width, Color.Gray);
				}
			return bitmap;
		}

		private static void AddImages(ResourceWriter writer, string name, int count, int width, int height, bool cross)
		{
			int rows = (count + 3) / 4;
			MemoryStream data = new MemoryStream();
			BinaryWriter w = new BinaryWriter(data);
			foreach (ushort value in new ushort[] { 0x4C49, 0x0101, (ushort)count, (ushort)count, 4, (ushort)width, (ushort)height })
				w.Write(value);
			w.Write(0xFFFFFFFF);
			w.Write((ushort)0x0019);
			for (int i = 0; i < 4; i++)
				w.Write((short)-1);

			// The strip, then its mask (white where transparent): Mono's reader ignores the alpha.
			Bitmap glyph = Image(width, height, cross);
			WriteBmp(w, 4 * width, rows * height, (x, y) => glyph.GetPixel(x % width, y % height).ToArgb());
			WriteBmp(w, 4 * width, rows * height, (x, y) => glyph.GetPixel(x % width, y % height).A == 0 ? -1 : Color.Black.ToArgb());
			w.Flush();

			MemoryStream packed = new MemoryStream();
			packed.Write(new byte[] { (byte)'M', (byte)'S', (byte)'F', (byte)'t' }, 0, 4);
			byte[] bytes = data.ToArray();
			for (int i = 0; i < bytes.Length; )
			{
				int run = 1;
				while (run < 255 && i + run < bytes.Length && bytes[i + run] == bytes[i])
					run++;
				packed.WriteByte((byte)run);
				packed.WriteByte(bytes[i]);
				i += run;
			}

			MemoryStream serialized = new MemoryStream();
			new BinaryFormatter().Serialize(serialized, new Streamer(packed.ToArray()));
			writer.AddResourceData(name, typeof(ImageListStreamer).AssemblyQualifiedName, serialized.ToArray());
		}

		/// <summary>A 32-bit BMP file: file header, info header, bottom-up BGRA rows.</summary>
		private static void WriteBmp(BinaryWriter w, int width, int height, Func<int, int, int> argb)
		{
			w.Write((byte)'B');
			w.Write((byte)'M');
			w.Write(14 + 40 + width * height * 4);
			w.Write(0);
			w.Write(14 + 40);
			w.Write(40);
			w.Write(width);
			w.Write(height);
			w.Write((ushort)1);
			w.Write((ushort)32);
			// Compression BI_RGB, then the image size 0 (Mono's reader takes file size + image
			// size as the BMP's length), resolutions and colour counts.
			for (int i = 0; i < 6; i++)
				w.Write(0);
			for (int y = height - 1; y >= 0; y--)
				for (int x = 0; x < width; x++)
					w.Write(argb(x, y));
		}

		/// <summary>Serializes as an ImageListStreamer holding the given data.</summary>
		[Serializable]
		private class Streamer : ISerializable
		{
			private readonly byte[] data;

			public Streamer(byte[] data)
			{
				this.data = data;
			}

			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				info.SetType(typeof(ImageListStreamer));
				info.AddValue("Data", data);
			}
		}
	}
}
