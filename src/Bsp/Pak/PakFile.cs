/*
 * Parses an archive lump as a sequence of ZIP-style local file records and writes selected entries
 * to disk. The constructor walks records from the reader's current position. Each
 * PakLocalFileHeader consumes its fixed fields, name, extra field and stored data, and the walk
 * ends when a record with another signature appears. Extract then writes the stored bytes of
 * entries with model, sound and texture extensions under the current directory, keeping each
 * entry's relative path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
namespace Pak.Bsp.Pak {
    public class PakFile {
        private readonly List<PakLocalFileHeader> headers = new List<PakLocalFileHeader>();
        public PakFile(BinaryReader binaryReader) {
            // Stops after the first record whose signature is not a local file header's, which
            // starts the central directory.
            while (binaryReader.BaseStream.Position != binaryReader.BaseStream.Length && (headers.Count == 0 || headers[headers.Count - 1].Signature == 67324752)) headers.Add(new PakLocalFileHeader(binaryReader));
            // The last parsed record is dropped. An empty lump parses no record, so nothing is
            // dropped.
            if (headers.Count != 0) headers.RemoveAt(headers.Count - 1);
        }
        /// <summary>
        /// Each entry's Data is written exactly as stored in the record, with no decompression
        /// step. An existing file at the target path is overwritten.
        /// </summary>
        public void Extract() {
            string path;
            string extension;
            string fullPath;
            FileStream stream;
            string baseDirectory = Path.GetFullPath(Directory.GetCurrentDirectory());
            // The trailing separator makes the prefix check below match whole directory names:
            // base C:\out\ does not prefix C:\outside\a.mdl, while a bare C:\out would.
            if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)) baseDirectory += Path.DirectorySeparatorChar;
            foreach (PakLocalFileHeader header in headers) {
                extension = Path.GetExtension(header.FileName);
                // The comparison is ordinal and case-sensitive, so an entry named A.MDL is
                // skipped.
                if (extension == ".vtx" ||
                    extension == ".mdl" ||
                    extension == ".phy" ||
                    extension == ".vvd" ||
                    extension == ".wav" ||
                    extension == ".vtf" ||
                    extension == ".vmt")
                {
                    fullPath = Path.GetFullPath(Path.Combine(baseDirectory, header.FileName));
                    // Entries whose name resolves outside the base directory, for example
                    // ../x.vmt, are skipped rather than written.
                    if (!fullPath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase)) continue;
                    path = Path.GetDirectoryName(fullPath);
                    // Creates every missing parent folder in the entry path before the file is
                    // opened.
                    if (!string.IsNullOrEmpty(path)) Directory.CreateDirectory(path);
                    stream = new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.Write);
                    stream.Write(header.Data, 0, header.Data.Length);
                    stream.Close();
                }
            }
        }
        /// <summary>
        /// Reads one record. When the first four bytes are not the local header signature, the
        /// constructor stops there and leaves every other field at its default, which is how
        /// PakFile detects the end of the entries.
        /// </summary>
        public class PakLocalFileHeader {
            private uint compressedSize;
            private ushort compressionMethod;
            private uint crc32;
            private byte[] data;
            private DataDescriptor dataDescriptor;
            private string extraField;
            private ushort extraFieldLength;
            private string fileName;
            private ushort fileNameLength;
            private ushort flags;
            private ushort lastModifiedDate;
            private ushort lastModifiedTime;
            private uint signature;
            private uint uncompressedSize;
            private ushort versionNeededToExtract;
            public PakLocalFileHeader(BinaryReader binaryReader) {
                signature = binaryReader.ReadUInt32();
                if (signature != 67324752) return;
                versionNeededToExtract = binaryReader.ReadUInt16();
                flags = binaryReader.ReadUInt16();
                compressionMethod = binaryReader.ReadUInt16();
                lastModifiedTime = binaryReader.ReadUInt16();
                lastModifiedDate = binaryReader.ReadUInt16();
                crc32 = binaryReader.ReadUInt32();
                compressedSize = binaryReader.ReadUInt32();
                uncompressedSize = binaryReader.ReadUInt32();
                fileNameLength = binaryReader.ReadUInt16();
                extraFieldLength = binaryReader.ReadUInt16();
                // Both lengths count bytes, so the bytes are read first and then decoded; the extra
                // field is binary, and Latin1 keeps one character per byte.
                fileName = Encoding.UTF8.GetString(binaryReader.ReadBytes(fileNameLength));
                extraField = Encoding.Latin1.GetString(binaryReader.ReadBytes(extraFieldLength));
                // Reads compressedSize bytes as stored, so for a compressed entry Data holds the
                // compressed form.
                data = binaryReader.ReadBytes((int)compressedSize);
                // When flag value 4 is set, a 12-byte descriptor of CRC and sizes follows the
                // data. It is consumed here so that the next record starts in the right place.
                if ((flags & 4) == 4) dataDescriptor = new DataDescriptor(binaryReader);
            }
            public byte[] Data {
                get { return data; }
            }
            public string FileName {
                get { return fileName; }
            }
            public uint Signature {
                get { return signature; }
            }
            public override string ToString() {
                return fileName;
            }
            public struct DataDescriptor {
                private uint compressedSize;
                private uint crc32;
                private uint uncompressedSize;
                public DataDescriptor(BinaryReader binaryReader) {
                    crc32 = binaryReader.ReadUInt32();
                    compressedSize = binaryReader.ReadUInt32();
                    uncompressedSize = binaryReader.ReadUInt32();
                }
            }
        }
    }
}
