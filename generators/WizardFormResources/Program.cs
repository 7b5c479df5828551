using System;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace WizardFormResources
{
    /// <summary>
    /// Writes 001_PublicFolderMigrationWizard/Resources/WizardForm.resources, the resources that
    /// WizardForm.Designer.cs reads: "$this.Icon" from wizard.ico, and "imageList.ImageStream" from
    /// the 16x16 PNGs named by the image list's keys, in key order. Mono cannot serialize an
    /// ImageListStreamer, so its serialized form is written here: "Data" holds the image list
    /// stream ("MSFt", then run-length pairs of the 28-byte header and a BMP strip of four images a
    /// row). Run with mono from the checkout root, or give the Resources folder as the argument.
    /// </summary>
    public static class Program
    {
        private const int Size = 16;
        private const int Columns = 4;

        private static readonly string[] Keys =
        {
            "folder_calendar_icon.png", "folder_conflicts_icon.png", "folder_contact_icon16b.png", "folder_failures_icon.png",
            "folder_icon.png", "folder_inbox_icon.png", "folder_journal_icon.png", "folder_junk_icon.png",
            "folder_notes_icon.png", "folder_outbox_icon.png", "folder_recycle_icon.png", "folder_rss_icon.png",
            "folder_sent_icon.png", "folder_tasks_icon.png"
        };

        public static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : Path.Combine("001_PublicFolderMigrationWizard", "Resources");
            using (var writer = new ResourceWriter(Path.Combine(folder, "WizardForm.resources")))
            using (var icon = new Icon(Path.Combine(folder, "wizard.ico")))
            {
                writer.AddResource("$this.Icon", icon);
                writer.AddResourceData("imageList.ImageStream", typeof(ImageListStreamer).AssemblyQualifiedName, Serialize(new ImageStream(ImageListData(folder))));
            }
        }

        private static byte[] Serialize(object graph)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, graph);
                return stream.ToArray();
            }
        }

        /// <summary>Serializes as an ImageListStreamer holding the given data.</summary>
        [Serializable]
        private sealed class ImageStream : ISerializable
        {
            private readonly byte[] _data;

            public ImageStream(byte[] data)
            {
                _data = data;
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.SetType(typeof(ImageListStreamer));
                info.AddValue("Data", _data);
            }
        }

        private static byte[] ImageListData(string folder)
        {
            var decoded = new MemoryStream();
            var writer = new BinaryWriter(decoded);
            writer.Write((ushort)0x4C49);            // "IL"
            writer.Write((ushort)0x0101);            // version
            writer.Write((ushort)Keys.Length);       // count
            writer.Write((ushort)Keys.Length);       // max
            writer.Write((ushort)Columns);           // grow: images a row of the strip
            writer.Write((ushort)Size);              // cx
            writer.Write((ushort)Size);              // cy
            writer.Write(0xFFFFFFFF);                // back color: none
            writer.Write((ushort)0x0018);            // flags: 24-bit colour, no mask
            for (int i = 0; i < 4; i++)
                writer.Write((short)-1);             // overlays
            WriteStrip(writer, folder);
            writer.Flush();

            var data = new MemoryStream();
            data.Write(new byte[] { (byte)'M', (byte)'S', (byte)'F', (byte)'t' }, 0, 4);
            byte[] bytes = decoded.ToArray();
            for (int i = 0; i < bytes.Length;)
            {
                int count = 1;
                while (i + count < bytes.Length && count < 255 && bytes[i + count] == bytes[i])
                    count++;
                data.WriteByte((byte)count);
                data.WriteByte(bytes[i]);
                i += count;
            }
            return data.ToArray();
        }

        /// <summary>
        /// A 24-bit bottom-up BMP file of the images on white, image i at column i % 4, row i / 4;
        /// its image size field is 0, as the reader adds it to the file size.
        /// </summary>
        private static void WriteStrip(BinaryWriter writer, string folder)
        {
            int width = Columns * Size;
            int height = (Keys.Length + Columns - 1) / Columns * Size;
            int stride = (width * 3 + 3) & ~3;
            using (var strip = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(strip))
                {
                    graphics.Clear(Color.White);
                    for (int i = 0; i < Keys.Length; i++)
                        using (var image = Image.FromFile(Path.Combine(folder, Keys[i])))
                            graphics.DrawImage(image, i % Columns * Size, i / Columns * Size, Size, Size);
                }

                writer.Write((ushort)0x4D42);        // "BM"
                writer.Write(14 + 40 + stride * height);
                writer.Write(0);
                writer.Write(14 + 40);
                writer.Write(40);
                writer.Write(width);
                writer.Write(height);
                writer.Write((ushort)1);
                writer.Write((ushort)24);
                writer.Write(0);                     // BI_RGB
                writer.Write(0);                     // image size
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color color = strip.GetPixel(x, y);
                        writer.Write(color.B);
                        writer.Write(color.G);
                        writer.Write(color.R);
                    }
                    for (int pad = width * 3; pad < stride; pad++)
                        writer.Write((byte)0);
                }
            }
        }
    }
}
