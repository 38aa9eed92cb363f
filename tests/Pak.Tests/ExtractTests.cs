/*
 * Tests the map extractor by building ZIP archives in memory, writing them as pak lumps into small
 * map files with MapWriter, running extraction from an output folder, and comparing every file it
 * writes with the bytes that were stored. Each entry holds "contents of " plus its own name, so a
 * file holding another entry's data fails the comparison. ArchiveWithExtraField edits a finished
 * archive to test how the reader handles an extra field in a local header. InFolder sets the
 * current folder to the output folder for the extraction only, so relative entry names resolve
 * there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Pak.Bsp;
using Xunit;
namespace Pak.Tests {
    /// <summary>
    /// Every test here changes the current folder, so they stay in this one class, which xunit
    /// never runs in parallel with itself.
    /// </summary>
    public class ExtractTests {
        private static byte[] Contents(string name) {
            return Encoding.UTF8.GetBytes("contents of " + name);
        }
        /// <summary>
        /// A ZIP archive of stored entries and its central directory; each entry holds its own name.
        /// </summary>
        private static byte[] Archive(params string[] names) {
            MemoryStream stream = new MemoryStream();
            // The stream is left open because the central directory is only written when the
            // archive is disposed, so ToArray below must run after the using block ends.
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create, true)) {
                foreach (string name in names) {
                    byte[] data = Contents(name);
                    using (Stream entry = archive.CreateEntry(name, CompressionLevel.NoCompression).Open()) {
                        entry.Write(data, 0, data.Length);
                    }
                }
            }
            return stream.ToArray();
        }
        /// <summary>
        /// A one-entry archive from Archive, with an extra field added to the entry's local header;
        /// the central directory's offset in the end record moves along with it.
        /// </summary>
        private static byte[] ArchiveWithExtraField(string name, byte[] extraField) {
            List<byte> bytes = new List<byte>(Archive(name));
            // A local file header has 30 fixed bytes, with the extra field's length at offset 28;
            // only the low byte is set, so the extra field must be under 256 bytes.
            bytes[28] = (byte)extraField.Length;
            // The name starts right after the 30 fixed bytes, so the extra field goes directly
            // after the name's UTF-8 bytes.
            bytes.InsertRange(30 + Encoding.UTF8.GetByteCount(name), extraField);
            // The end record is the last 22 bytes when there is no comment, and the central
            // directory offset is 16 bytes into it, which is 6 bytes from the end.
            bytes[bytes.Count - 6] += (byte)extraField.Length;
            return bytes.ToArray();
        }
        private static void InFolder(string folder, Action action) {
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try {
                action();
            } finally {
                // The previous folder is restored in finally, so a failing extraction cannot leave
                // later tests in the output folder.
                Directory.SetCurrentDirectory(previous);
            }
        }

        [Fact]
        public void ProgramExtractsEveryMapNamed() {
            MapWriter.InTempFolder(folder => {
                string first = Path.Combine(folder, "a.bsp");
                string second = Path.Combine(folder, "b.bsp");
                string third = Path.Combine(folder, "c.bsp");
                MapWriter.Write(first, new byte[0], Archive("materials/brick/wall.vmt", "models/props/crate.mdl"));
                MapWriter.Write(second, new byte[0], Archive("sound/amb/wind.wav", "materials/brick/wall.vtf"));
                // A timestamp extra field whose bytes C3 A9 would also decode as one UTF-8 character.
                MapWriter.Write(third, new byte[0], ArchiveWithExtraField("models/props/crate.phy", new byte[] { 0x55, 0x54, 0x05, 0x00, 0x01, 0xC3, 0xA9, 0x80, 0x67 }));
                string output = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;

                // Calls the program's entry point with the three map paths as its arguments, which
                // runs it as if from the command line.
                InFolder(output, () => typeof(CPak).Assembly.EntryPoint.Invoke(null, new object[] { new string[] { first, second, third } }));

                // This includes the third map's entry, which can only match if the reader uses the
                // extra field's length to find where the data starts.
                foreach (string name in new string[] { "materials/brick/wall.vmt", "models/props/crate.mdl", "sound/amb/wind.wav", "materials/brick/wall.vtf", "models/props/crate.phy" }) {
                    Assert.Equal(Contents(name), File.ReadAllBytes(Path.Combine(output, name)));
                }
            });
        }

        [Fact]
        public void ExtractWritesOnlyKnownExtensionsInsideTheCurrentFolder() {
            MapWriter.InTempFolder(folder => {
                string map = Path.Combine(folder, "a.bsp");
                string rooted = Path.Combine(folder, "rooted.mdl");
                // Besides a plain entry, this archive has a duplicate name that differs only in
                // case, an unlisted extension, a path into the parent folder, a sibling folder
                // whose name begins with the output folder's name, and a rooted path.
                MapWriter.Write(map, new byte[0], Archive("models/x.mdl", "models/x.MDL", "readme.txt", "../x.mdl", "../work2/x.mdl", rooted));
                string output = Directory.CreateDirectory(Path.Combine(folder, "work")).FullName;
                Directory.CreateDirectory(Path.Combine(output, "models"));
                // The existing file is longer than the new contents, so the exact byte comparison
                // below fails if extraction leaves the old tail in place.
                File.WriteAllText(Path.Combine(output, "models", "x.mdl"), "older contents, longer than the new");

                InFolder(output, () => new BspFile(map).PakFile.Extract());

                Assert.Equal(Contents("models/x.mdl"), File.ReadAllBytes(Path.Combine(output, "models", "x.mdl")));
                Assert.False(File.Exists(Path.Combine(output, "models", "x.MDL")));
                Assert.False(File.Exists(Path.Combine(output, "readme.txt")));
                // These three checks confirm that nothing is written outside the output folder.
                Assert.False(File.Exists(Path.Combine(folder, "x.mdl")));
                Assert.False(File.Exists(Path.Combine(folder, "work2", "x.mdl")));
                Assert.False(File.Exists(rooted));
            });
        }
    }
}
