/*
 * Loads each command-line path as a BSP file in turn and extracts its selected archive entries
 * into the current working directory.
 */
using System;
using System.IO;
namespace Pak {
    internal static class Program {
        [STAThread]
        private static void Main(params string[] args) {
            for (int index = 0; index < args.Length; index++) {
                Console.WriteLine("Loading " + Path.GetFileName(args[index]));
                CPak.LoadBsp(args[index]);
                Console.WriteLine("Extracting " + Path.GetFileName(CPak.BspFile.Path));
                CPak.BspFile.PakFile.Extract();
            }
        }
    }
}
