/*
 * Exercises the core helpers through xUnit facts: tracing, disposal of startable services, shared
 * utilities and extensions, vCard photo parsing, image resizing, enum value sets and
 * FENRELIA_ConnectionParams parsing. The tracing facts open a TraceCollector for their scope and
 * keep only the lines that carry a fresh GUID marker, because the listener receives everything
 * traced in the process. Each fact builds its own inputs, and the one that creates a folder
 * deletes it again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FENRELIA;
using welvitec.Core;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using welvitec.Core.vCards;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using Xunit;

namespace Enterprise.Tests.Core
{
    public class TracerTests
    {
        /// <summary>
        /// Throws only from Dispose(false), so the exception arises on the finalizer path and
        /// carries the marker as its message; an explicit Dispose(true) does nothing.
        /// </summary>
        private class LeakedObject : Disposable
        {
            public string Marker;

            protected override void Dispose(bool disposing)
            {
                if (!disposing)
                    throw new InvalidOperationException(Marker);
            }
        }

        [Fact]
        public void C1_EachShapeWritesOneLineWithTimeThreadAndType()
        {
            // A random marker in N format (32 hex digits) separates this test's lines from any
            // other trace output the collector receives.
            string marker = Guid.NewGuid().ToString("N");
            using (TraceCollector trace = new TraceCollector())
            {
                Tracer.TraceMessage(marker + " plain");
                // An EntryType as the second argument selects the typed overload, so the text is
                // not formatted and the line keeps the literal {0} next to Warning30.
                Tracer.TraceMessage(marker + " {0} typed", EntryType.Warning30);
                Tracer.TraceMessage(marker + " {0}-{1}", "a", 2);
                // The format refers to {1} with only one argument; the test expects the message
                // still to be written, holding the raw format and the argument, rather than an
                // exception.
                Tracer.TraceMessage(marker + " {1} bad", "only");
                // With no EntryType the exception is expected to be written as Error, with its
                // type name and the inner exception's message on that same line.
                Tracer.TraceException(new InvalidOperationException(marker + " failed", new Exception("inner")));
                Tracer.TraceException(new Exception(marker + " typed failure"), EntryType.Failure);

                string[] lines = trace.Containing(marker);
                // Exactly six lines: each call writes one line, so an exception with an inner one
                // is still a single line.
                Assert.Equal(6, lines.Length);
                // Expected layout: a timestamp as yyyy-MM-dd HH:mm:ss.fff, then the current
                // managed thread id as a whole word, then the default entry type Information, then
                // the text.
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} .*\b" + Environment.CurrentManagedThreadId + @"\b.*Information.*plain", lines[0]);
                Assert.Contains("Warning30", lines[1]);
                Assert.Contains("{0} typed", lines[1]);
                Assert.Contains(marker + " a-2", lines[2]);
                Assert.Contains("{1} bad", lines[3]);
                Assert.Contains("only", lines[3]);
                Assert.Contains("Error", lines[4]);
                Assert.Contains("System.InvalidOperationException", lines[4]);
                Assert.Contains("inner", lines[4]);
                Assert.Contains("Failure", lines[5]);
            }
        }

        [Fact]
        public void C1_AnExceptionInAFinalizerIsTracedAndDropped()
        {
            string marker = Guid.NewGuid().ToString("N");
            using (TraceCollector trace = new TraceCollector())
            {
                // On its own thread, so that Mono's conservative stack scan does not keep it alive.
                System.Threading.Thread leak = new System.Threading.Thread(() => Leak(marker));
                leak.Start();
                leak.Join();
                // Finalization is not deterministic, so up to ten collect-and-finalize rounds run,
                // stopping as soon as the marker line shows; Assert.Single then checks it was
                // traced exactly once and that the finalizer's exception did not end the run.
                for (int i = 0; i < 10 && trace.Containing(marker).Length == 0; i++)
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                Assert.Single(trace.Containing(marker));
            }
        }

        private static void Leak(string marker)
        {
            // The object is unreachable as soon as it is built, so only its finalizer can dispose
            // it.
            new LeakedObject { Marker = marker };
        }
    }

    public class DisposableTests
    {
        /// <summary>
        /// Counts OnStop and Dispose(bool) calls and records whether Disposed was already true when
        /// OnStop ran.
        /// </summary>
        private class CountingService : StartableService
        {
            public int Stops;
            public int Disposals;
            public bool DisposedDuringStop;

            protected override bool OnStop()
            {
                Stops++;
                DisposedDuringStop = Disposed;
                return true;
            }

            /// <summary>
            /// Calls the public Dispose again from inside Dispose(bool); the test expects this
            /// re-entrant call, like the second explicit Dispose, to reach neither OnStop nor
            /// Dispose(bool) a second time.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                Disposals++;
                base.Dispose(disposing);
                Dispose();
            }
        }

        [Fact]
        public void C2_DisposeStopsOnceAndLaterStartThrows()
        {
            CountingService service = new CountingService();
            service.Start();
            Assert.True(service.Active);

            service.Dispose();
            // The second Dispose must be a no-op, so both counters below stay at one.
            service.Dispose();

            Assert.True(service.Disposed);
            Assert.Equal(1, service.Stops);
            Assert.Equal(1, service.Disposals);
            // OnStop runs before the Disposed flag is set, so a stopping service still sees itself
            // as not disposed.
            Assert.False(service.DisposedDuringStop);
            Assert.Throws<ObjectDisposedException>(() => service.Start());
        }
    }

    public class CommonTests
    {
        [Fact]
        public void C3_SharedUtilities()
        {
            Assert.Equal("0AFF", Utils.ArrayToHexString(new byte[] { 0x0A, 0xFF }));
            // The string overload returns its input as is, keeping lower-case digits, while the
            // byte overload writes upper-case pairs, 0x0A giving 0A.
            Assert.Equal("00ab", Utils.ArrayToHexString("00ab"));
            Assert.Null(Utils.ArrayToHexString(null));

            Assert.True(EmailUtils.IsValidEmail("a@b.com"));
            // An X500-style path has no @ and is rejected; the cases below reject a second @, a
            // space, a domain without a dot, an empty label between dots and an empty local part.
            Assert.False(EmailUtils.IsValidEmail("/o=Org/ou=Site/cn=Recipients/cn=jdoe"));
            Assert.False(EmailUtils.IsValidEmail(null));
            Assert.False(EmailUtils.IsValidEmail("a@b@c.com"));
            Assert.False(EmailUtils.IsValidEmail("a b@c.com"));
            Assert.False(EmailUtils.IsValidEmail("a@com"));
            Assert.False(EmailUtils.IsValidEmail("a@b..com"));
            Assert.False(EmailUtils.IsValidEmail("@b.com"));

            // Colon, asterisk and tab each become one underscore, so the length stays 7.
            Assert.Equal("a_b_c_d", Utils.NormalizeFileName("a:b*c\td"));
            Assert.Equal("", Utils.NormalizeFileName(null));
            // GenerateSsuId yields a GUID in D format, 36 characters with hyphens.
            Assert.True(Guid.TryParseExact(Utils.GenerateSsuId(), "D", out _));

            string disposed = "x";
            // Takes any reference by ref, not only IDisposable values, and leaves the variable
            // null.
            Utils.DisposeNull(ref disposed);
            Assert.Null(disposed);
        }

        [Fact]
        public void C3_Extensions()
        {
            // ToArray<string> casts each item of a non-generic ArrayList; a null source throws
            // ArgumentNullException.
            Assert.Equal(new[] { "a", "b" }, new System.Collections.ArrayList { "a", "b" }.ToArray<string>());
            Assert.Throws<ArgumentNullException>(() => ((System.Collections.IEnumerable)null).ToArray<string>());
            Assert.Equal("a;b", new[] { "a", "b" }.Join(";"));

            Dictionary<string, int> d = new Dictionary<string, int> { { "a", 1 } };
            // SetKeyRange overwrites the existing key a (1 becomes 5) and adds b with the same
            // value.
            d.SetKeyRange(new[] { "a", "b" }, 5);
            Assert.Equal(5, d["a"]);
            // A key that is absent is skipped without error, leaving only b.
            d.RemoveKeyRange(new[] { "a", "missing" });
            Assert.Equal(new[] { "b" }, d.Keys.ToArray());

            Exception e = new Exception("outer", new ArgumentException("inner cause"));
            // ToFullString includes the inner exception's message; null gives an empty string
            // rather than throwing.
            Assert.Contains("inner cause", e.ToFullString());
            Assert.Equal("", ((Exception)null).ToFullString());
        }

        [Fact]
        public void C3_RuntimeFoldersAreCreatedOnRead()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Reading PicturesPath is what creates the folder; the fresh GUID name means it did
            // not exist before, and the empty folder is deleted at the end.
            Runtime.PicturesPath = folder;
            Assert.Equal(folder, Runtime.PicturesPath);
            Assert.True(Directory.Exists(folder));
            Directory.Delete(folder);
        }

        [Fact]
        public void NullableClassConvertsAndPrints()
        {
            // Implicit conversion from int; ToString prints the value, and a null string inside
            // prints as empty.
            NullableClass<int> box = 5;
            Assert.Equal("5", box.ToString());
            Assert.Equal("", new NullableClass<string>(null).ToString());
        }
    }

    public class PictureTests
    {
        /// <summary>
        /// Draws one red pixel at the origin of a width by height bitmap and returns the PNG bytes
        /// as base64, so tests can check the decoded size.
        /// </summary>
        private static string PngBase64(int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.SetPixel(0, 0, Color.Red);
                bitmap.Save(stream, ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// Splits a value into 60-character pieces joined by CRLF and a space, the vCard folding
        /// form; a 130-character value gives (130 + 59) / 60 = 3 pieces of 60, 60 and 10.
        /// </summary>
        private static string Fold(string value)
        {
            return string.Join("\r\n ", Enumerable.Range(0, (value.Length + 59) / 60)
                .Select(i => value.Substring(i * 60, Math.Min(60, value.Length - i * 60))));
        }

        [Fact]
        public void C4_PhotoFromVCard30And21()
        {
            string data = PngBase64(7, 5);
            string v30 = "BEGIN:VCARD\r\nVERSION:3.0\r\nFN:Jo\r\nPHOTO;ENCODING=b;TYPE=PNG:" + Fold(data) + "\r\nEND:VCARD\r\n";
            // The 2.1 card puts a URI-valued PHOTO first, which must not count, then a lower-case
            // photo line with the type and BASE64 as bare parameters, data on folded lines and a
            // blank line before END.
            string v21 = "BEGIN:VCARD\r\nVERSION:2.1\r\nPHOTO;VALUE=URI:http://example.invalid/a.png\r\nphoto;PNG;BASE64:\r\n " + Fold(data) + "\r\n\r\nEND:VCARD\r\n";

            foreach (string text in new[] { v30, v21 })
            {
                vCard card = new vCard(new StringReader(text));
                Assert.Single(card.Photos);
                using (Bitmap bitmap = card.Photos[0].GetBitmap())
                    Assert.Equal(new Size(7, 5), bitmap.Size);
            }
            // A card without PHOTO gives an empty list; a PHOTO whose payload is not an image is
            // still listed even without BEGIN and END, but GetBitmap returns null for it.
            Assert.Empty(new vCard(new StringReader("BEGIN:VCARD\r\nFN:Jo\r\nEND:VCARD")).Photos);
            Assert.Null(new vCard(new StringReader("PHOTO;ENCODING=b:AAAA")).Photos[0].GetBitmap());
        }

        [Fact]
        public void C5_ResizeImage()
        {
            // A 40 by 20 source comes out at exactly 16 by 16, so the output size does not keep
            // the aspect ratio.
            using (Bitmap source = new Bitmap(40, 20))
            using (Bitmap result = welvitec.Core.Common.Graphics.ResizeImage(source, 16, 16))
                Assert.Equal(new Size(16, 16), result.Size);
        }
    }

    public class NamesTests
    {
        [Fact]
        public void C6_ProviderAndStoreNamesAreDistinct()
        {
            // ToDictionary throws on a repeated key, so two names sharing one value would fail the
            // test; the count pins five distinct values.
            Dictionary<ExchangeProviderType, string> providers = Enum.GetValues(typeof(ExchangeProviderType))
                .Cast<ExchangeProviderType>().ToDictionary(t => t, t => t.ToString());
            Assert.Equal(5, providers.Count);
            Assert.Equal(3, Enum.GetValues(typeof(ExchangeStoreType)).Cast<ExchangeStoreType>().Distinct().Count());
        }

        [Fact]
        public void C7_FenreliaConnectionParamsRoundTrip()
        {
            // Parses a host and four colon-separated numbers, BinPort being the last; ToString
            // writes the same form back.
            FENRELIA_ConnectionParams p = FENRELIA_ConnectionParams.Parse("localhost:1:2:3:4");
            Assert.Equal("localhost", p.Host);
            Assert.Equal(4, p.BinPort);
            Assert.Equal("localhost:1:2:3:4", p.ToString());
            Assert.Equal("h:5:6:7:8", new FENRELIA_ConnectionParams("h", 5, 6, 7, 8).ToString());
            // Fewer than four numbers, or a non-numeric one, raise FormatException.
            Assert.Throws<FormatException>(() => FENRELIA_ConnectionParams.Parse("localhost:1:2"));
            Assert.Throws<FormatException>(() => FENRELIA_ConnectionParams.Parse("localhost:1:2:x:4"));
        }
    }
}
