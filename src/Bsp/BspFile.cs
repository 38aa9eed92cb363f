/*
 * Opens a BSP map file, parses its fixed header of 64 lump entries and exposes each lump's bytes
 * as an in-memory stream. The constructor reads the header first and closes the file, then reopens
 * it through GetLumpStream to pull the Pak lump and parse it into a PakFile, so the header must be
 * set before any lump is fetched. Path is kept because every lump read opens the file again.
 */
using System;
using System.IO;
using System.Text;
using Pak.Bsp.Pak;
namespace Pak.Bsp {
    public class BspFile {
        private readonly string path;
        private PakFile pakFile;
        private BspHeader header;
        /// <summary>
        /// Loading happens entirely here, so any I/O or read error while loading, including a
        /// missing file, surfaces from this constructor.
        /// </summary>
        public BspFile(string path) {
            this.path = path;
            Load(path);
        }
        public string Path {
            get { return path; }
        }
        public BspHeader Header {
            get { return header; }
        }
        public PakFile PakFile {
            get { return pakFile; }
        }

        private void Load(string path) {
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader binaryReader = new BinaryReader(fileStream);
            try {
                LoadHeader(binaryReader);
            } finally {
                binaryReader.Close();
            }
            LoadPakFile();
        }
        /// <summary>
        /// The enum value is the lump's index into the header table, so BspLumps.Pak reads entry
        /// 40. Each call opens its own FileStream, seeks to the entry's offset and copies Length
        /// bytes. ReadBytes returns fewer bytes if the file ends early, so the stream may be
        /// shorter than Length. The returned stream starts at position 0 and wraps a new array, so
        /// the file can be closed before returning.
        /// </summary>
        public MemoryStream GetLumpStream(BspLumps lump) {
            BspLumpHeader lumpHeader = header.Lumps[(int)lump];
            int offset = lumpHeader.Offset;
            int length = lumpHeader.Length;
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader binaryReader = new BinaryReader(fileStream);
            binaryReader.BaseStream.Position = offset;
            byte[] data = binaryReader.ReadBytes(length);
            binaryReader.Close();
            return new MemoryStream(data);
        }
        private void LoadHeader(BinaryReader binaryReader) {
            header = new BspHeader(binaryReader);
        }
        private void LoadPakFile() {
            var memoryStream = GetLumpStream(BspLumps.Pak);
            var binaryReader = new BinaryReader(memoryStream);
            pakFile = new PakFile(binaryReader);
            binaryReader.Close();
        }
        /// <summary>
        /// Read in order: 4 id chars, version, 64 lump entries of 16 bytes each, then revision,
        /// which is 1036 bytes in all for an ASCII id.
        /// </summary>
        public struct BspHeader {
            private readonly char[] id;
            private readonly BspLumpHeader[] lumps;
            private readonly int revision;
            private readonly int version;
            internal BspHeader(BinaryReader binaryReader) {
                id = binaryReader.ReadChars(4);
                version = binaryReader.ReadInt32();
                lumps = new BspLumpHeader[64];
                for (int index = 0; index < 64; index++) lumps[index] = new BspLumpHeader(binaryReader);
                revision = binaryReader.ReadInt32();
            }
            public int Version {
                get { return version; }
            }
            public int Revision {
                get { return revision; }
            }
            public char[] Id {
                get { return id; }
            }
            public BspLumpHeader[] Lumps {
                get { return lumps; }
            }
        }
        public struct BspLumpHeader {
            private readonly char[] code;
            private readonly int length;
            private readonly int offset;
            private readonly int version;
            /// <summary>
            /// Each entry is 16 bytes: offset and length in bytes from the start of the file, then
            /// version and code.
            /// </summary>
            internal BspLumpHeader(BinaryReader binaryReader) {
                offset = binaryReader.ReadInt32();
                length = binaryReader.ReadInt32();
                version = binaryReader.ReadInt32();
                // The code may hold binary data, so its 4 bytes are read as one character each.
                code = Encoding.Latin1.GetChars(binaryReader.ReadBytes(4));
            }
            public int Version {
                get { return version; }
            }
            public int Offset {
                get { return offset; }
            }
            public int Length {
                get { return length; }
            }
            public char[] Code {
                get { return code; }
            }
        }
    }
}
