/*
 * Checks that BspFile reads the id, version, revision and lump table of a map that MapWriter
 * writes, and returns the entities lump bytes unchanged. It covers a 30-byte pak lump and an empty
 * one.
 */
using System.IO;
using System.Text;
using Pak.Bsp;
using Xunit;
namespace Pak.Tests {
    public class BspFileTests {
        [Fact]
        public void ReadsHeaderAndCopiesLumps() {
            MapWriter.InTempFolder(folder => {
                string path = Path.Combine(folder, "a.bsp");
                byte[] entities = Encoding.ASCII.GetBytes("{\n\"classname\" \"worldspawn\"\n}\n\0");
                // An all-zero record, which the pak parser reads and then drops.
                byte[] pak = new byte[30];
                MapWriter.Write(path, entities, pak);

                BspFile bspFile = new BspFile(path);

                Assert.Equal("VBSP", new string(bspFile.Header.Id));
                Assert.Equal(MapWriter.Version, bspFile.Header.Version);
                Assert.Equal(MapWriter.Revision, bspFile.Header.Revision);
                // The lump table is indexed by the BspLumps value cast to int.
                BspFile.BspLumpHeader pakLump = bspFile.Header.Lumps[(int)BspLumps.Pak];
                // The pak lump follows the entities lump directly after the header, so its offset
                // here is 1036 + 30 = 1066.
                Assert.Equal(MapWriter.HeaderLength + entities.Length, pakLump.Offset);
                Assert.Equal(pak.Length, pakLump.Length);
                Assert.Equal(entities, bspFile.GetLumpStream(BspLumps.Entities).ToArray());

                // A map with an empty pak lump loads too.
                string empty = Path.Combine(folder, "b.bsp");
                MapWriter.Write(empty, entities, new byte[0]);
                // This only checks that a map with an empty pak lump loads and still returns its
                // entities.
                Assert.Equal(entities, new BspFile(empty).GetLumpStream(BspLumps.Entities).ToArray());
            });
        }
    }
}
