using System;
using System.IO;
using System.Text;
using Pak.Bsp;
namespace Pak.Tests {
    /// <summary>
    /// Writes a small map file for the tests: the 1036-byte header, then the entities lump and the
    /// pak lump, whose offsets and lengths the lump table gives. All other lumps are empty.
    /// </summary>
    internal static class MapWriter {
        internal const int Version = 20;
        internal const int Revision = 3;
        internal const int HeaderLength = 1036;
        internal static void Write(string path, byte[] entities, byte[] pak) {
            using (BinaryWriter writer = new BinaryWriter(File.Create(path))) {
                writer.Write(Encoding.ASCII.GetBytes("VBSP"));
                writer.Write(Version);
                for (int index = 0; index < 64; index++) {
                    int offset = 0;
                    int length = 0;
                    if (index == (int)BspLumps.Entities) {
                        offset = HeaderLength;
                        length = entities.Length;
                    } else if (index == (int)BspLumps.Pak) {
                        offset = HeaderLength + entities.Length;
                        length = pak.Length;
                    }
                    writer.Write(offset);
                    writer.Write(length);
                    writer.Write(0);
                    writer.Write(0);
                }
                writer.Write(Revision);
                writer.Write(entities);
                writer.Write(pak);
            }
        }
        /// <summary>
        /// Runs a test with a new temp folder, and deletes the folder afterwards.
        /// </summary>
        internal static void InTempFolder(Action<string> test) {
            string folder = Path.Combine(Path.GetTempPath(), "pak-tests-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try {
                test(folder);
            } finally {
                Directory.Delete(folder, true);
            }
        }
    }
}
