/*
 * Holds the most recently loaded BSP file, replacing it on each LoadBsp call.
 */
using Pak.Bsp;
namespace Pak {
    public static class CPak {
        private static BspFile bspFile;
        public static BspFile BspFile {
            get { return bspFile; }
        }
        public static void LoadBsp(string path) {
            bspFile = new BspFile(path);
        }
    }
}
