using System;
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
        private static void InFolder(string folder, Action action) {
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try {
                action();
            } finally {
                Directory.SetCurrentDirectory(previous);
            }
        }

        [Fact]
        public void ProgramExtractsEveryMapNamed() {
            MapWriter.InTempFolder(folder => {
                string first = Path.Combine(folder, "a.bsp");
                string second = Path.Combine(folder, "b.bsp");
                MapWriter.Write(first, new byte[0], Archive("materials/brick/wall.vmt", "models/props/crate.mdl"));
                MapWriter.Write(second, new byte[0], Archive("sound/amb/wind.wav", "materials/brick/wall.vtf"));
                string output = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;

                InFolder(output, () => typeof(CPak).Assembly.EntryPoint.Invoke(null, new object[] { new string[] { first, second } }));

                foreach (string name in new string[] { "materials/brick/wall.vmt", "models/props/crate.mdl", "sound/amb/wind.wav", "materials/brick/wall.vtf" }) {
                    Assert.Equal(Contents(name), File.ReadAllBytes(Path.Combine(output, name)));
                }
            });
        }

        [Fact]
        public void ExtractWritesOnlyKnownExtensionsInsideTheCurrentFolder() {
            MapWriter.InTempFolder(folder => {
                string map = Path.Combine(folder, "a.bsp");
                string rooted = Path.Combine(folder, "rooted.mdl");
                MapWriter.Write(map, new byte[0], Archive("models/x.mdl", "models/x.MDL", "readme.txt", "../x.mdl", "../work2/x.mdl", rooted));
                string output = Directory.CreateDirectory(Path.Combine(folder, "work")).FullName;
                Directory.CreateDirectory(Path.Combine(output, "models"));
                File.WriteAllText(Path.Combine(output, "models", "x.mdl"), "older contents, longer than the new");

                InFolder(output, () => new BspFile(map).PakFile.Extract());

                Assert.Equal(Contents("models/x.mdl"), File.ReadAllBytes(Path.Combine(output, "models", "x.mdl")));
                Assert.False(File.Exists(Path.Combine(output, "models", "x.MDL")));
                Assert.False(File.Exists(Path.Combine(output, "readme.txt")));
                Assert.False(File.Exists(Path.Combine(folder, "x.mdl")));
                Assert.False(File.Exists(Path.Combine(folder, "work2", "x.mdl")));
                Assert.False(File.Exists(rooted));
            });
        }
    }
}
