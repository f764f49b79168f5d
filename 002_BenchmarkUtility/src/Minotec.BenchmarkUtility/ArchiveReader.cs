/*
 * Reads a packed archive made of a header and then every entry's data stored back to back. The
 * header holds a signature, a version, a variable-length entry count and, for each entry, a name
 * and a size. ArchiveCore parses the header on construction into FileInfo records with absolute
 * data offsets. It then serves reads and extractions by seeking its single open stream, and every
 * byte read passes through Decrypt. ArchiveReader wraps one ArchiveCore at a time, finds entries
 * by case-insensitive name and records extracted paths for DeleteExtractedFiles; AddArchiveFile
 * must run before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Minotec.BenchmarkUtility
{
    internal class FileInfo
    {
        public string m_Filename;
        public uint m_Size;
        /// <summary>
        /// Absolute offset of the entry's first data byte in the archive stream, fixed up once the
        /// header length is known.
        /// </summary>
        public Int64 m_Position;
    }

    internal class ArchiveCore
    {                
        public ArchiveCore(string archiveName)
        {
            m_File = File.OpenRead(archiveName);
            try
            {
                uint sig = ReadUint();

                if (sig != m_HEADER)
                    throw new Exception("Invalid archive header");

                uint ver = ReadUint();
                if (ver != m_VERSION)
                    throw new Exception("Invalid archive version");

                m_FileCount = ReadPackedUint();

                m_FileInfos = new List<FileInfo>();
                Int64 pos = 0;        
                for (int i = 0; i < m_FileCount; i++)
                {                
                    FileInfo finfo = new FileInfo();
                    finfo.m_Filename = ReadString();
                    // Names are normalized to backslashes, so ArchiveReader lookups must use
                    // backslash-separated names.
                    finfo.m_Filename = finfo.m_Filename.Replace('/', '\\');
                    finfo.m_Size = ReadUint();                
                    // Offsets first count from the end of the header by accumulating sizes: sizes
                    // 10 and 20 give 0 and 10.
                    finfo.m_Position = pos;
                    pos += finfo.m_Size;                
                    m_FileInfos.Add(finfo);
                }

                // The header length is only known after all entries are read; if the header ends
                // at 57, the offsets above become 57 and 67.
                Int64 headerEnd = m_File.Position;
                foreach (FileInfo finfo in m_FileInfos)
                    finfo.m_Position += headerEnd;
            }
            catch (Exception)
            {
                // The caller never receives an object to close, so the stream is released here
                // before rethrowing.
                m_File.Close();
                throw;
            }
        }

        public void Close()
        {
            m_File.Close();
        }

        public IEnumerable<FileInfo> EnumFileInfos()
        {
            return m_FileInfos;
        }

        public string ExtractFile(FileInfo fileInfo, string destinationPath)
        {
            string extractedPath = Path.Combine(destinationPath, fileInfo.m_Filename);
            extractedPath = Path.GetFullPath(extractedPath);
            // Rejects names such as ..\x that resolve outside destinationPath after GetFullPath.
            if (!IsInsideFolder(extractedPath, destinationPath))
                throw new Exception("Archive entry " + fileInfo.m_Filename + " lies outside the destination folder");
            Directory.CreateDirectory(Path.GetDirectoryName(extractedPath));
            using (FileStream outFile = File.Create(extractedPath))
            {
                // Seeking first is required because the stream is shared and earlier reads leave
                // its position anywhere.
                m_File.Position = fileInfo.m_Position;
                Int64 bytesRemaining = fileInfo.m_Size;

                byte[] data = new byte[m_DATA_BUFFER_SIZE];
                while (bytesRemaining > 0)
                {
                    // Copies in chunks of at most the buffer size; a 1,200,000-byte entry goes as
                    // 512000, 512000, then 176000.
                    int bytesToCopy = bytesRemaining > m_DATA_BUFFER_SIZE ? m_DATA_BUFFER_SIZE : (int)bytesRemaining;
                    ReadBytes(data, bytesToCopy);
                    outFile.Write(data, 0, bytesToCopy);                
                    bytesRemaining -= bytesToCopy;
                }
            }

            return extractedPath;
        }

        private static bool IsInsideFolder(string fullPath, string folder)
        {
            string baseFull = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
            // A trailing separator is added so that a folder like C:\out does not also match
            // C:\output\file; the comparison that follows ignores case.
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                baseFull += Path.DirectorySeparatorChar;
            return fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        public byte[] ReadFileBytes(FileInfo fileInfo)
        {
            m_File.Position = fileInfo.m_Position;
            Int64 bytesRemaining = fileInfo.m_Size;

            byte[] bytes = new byte[bytesRemaining];
            ReadBytes(bytes, (int)bytesRemaining);

            return bytes;
        }

        private byte ReadByte()
        {
            byte[] data = new byte[1];
            ReadBytes(data, 1);
            return data[0];
        }

        private uint ReadUint()
        {
            byte[] temp = new byte[4];
            ReadBytes(temp, 4);
            // Little-endian: decrypted bytes 01 02 00 00 give 0x0201, which is 513.
            return (uint)temp[0] | (uint)temp[1] << 8 | (uint)temp[2] << 16 | (uint)temp[3] << 24;
        }

        private uint ReadPackedUint()
        {
            uint data = 0;
            int shiftAmount = 0;
            byte curr = 0;

            do
            {
                curr = ReadByte();
                // Each byte contributes its low seven bits, least significant group first, and its
                // high bit says another byte follows: 0x96 0x01 gives 0x16 + (1 << 7) = 150.
                data |= ((uint)curr & 0x7f) << shiftAmount;
                shiftAmount += 7;
            }
            while ((curr & 0x80) != 0);

            return data;
        }

        private string ReadString()
        {
            // Strings are stored as a packed byte length followed by that many UTF-8 bytes.
            int length = (int)ReadPackedUint();
            byte[] data = new byte[length];
            ReadBytes(data, length);

            return Encoding.UTF8.GetString(data);
        }

        private void ReadBytes(byte[] data, int count)
        {
            int bytesRead = m_File.Read(data, 0, count);
            // A short read stops parsing or copying with an exception.
            if (bytesRead != count)
                throw new Exception("Unable to read uint at file position " + m_File.Position);

            Decrypt(data);
        }

        private void Encrypt(byte[] data)
        {
            for(int i = 0; i < data.Length; i++)
                data[i] = Rotate((byte)(data[i] ^ m_XOR_MASK));
        }

        private void Decrypt(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)(Rotate(data[i]) ^ m_XOR_MASK);
        }

        private byte Rotate(byte x)
        {
            // Swaps the two nibbles, so 0xAB becomes 0xBA; applying it twice returns the original
            // byte.
            return (byte)((((x >> 4) | (x << 4))) & 0xFF);
        }

        FileStream m_File;
        uint m_FileCount;
        List<FileInfo> m_FileInfos;        

        uint m_HEADER = ('E' << 24 | 'A' << 16 | 'R' << 8 | 'C');
        uint m_VERSION = 42;
        byte m_XOR_MASK = 0xDA;
        const int m_DATA_BUFFER_SIZE = 512000;
    }

    internal class ArchiveReader : IArchiveReader
    {
        ArchiveCore m_Core;
        /// <summary>
        /// Full paths of entries extracted through Extract or ExtractAll, consumed by
        /// DeleteExtractedFiles.
        /// </summary>
        List<string> m_ExtractedFiles = new List<string>();
        
        public ArchiveReader()
        {
        }

        public void AddArchiveFile(string archiveName)
        {
            // The new archive is opened before the old one is closed, so if the constructor
            // throws, m_Core still holds the previous archive.
            ArchiveCore previous = m_Core;
            m_Core = new ArchiveCore(archiveName);
            if (previous != null)
                previous.Close();
        }

        public byte[] ReadFileBytes(string fileName)
        {
            IEnumerable<FileInfo> fileInfos = m_Core.EnumFileInfos();
            foreach (FileInfo finfo in fileInfos)
            {
                // The first entry whose name matches, ignoring case, wins.
                if (String.Equals(fileName, finfo.m_Filename, StringComparison.InvariantCultureIgnoreCase))
                    return m_Core.ReadFileBytes(finfo);
            }

            throw new Exception("File " + fileName + " not found in archive");
        }

        public string Extract(string fileName, string destinationPath)
        {
            IEnumerable<FileInfo> fileInfos = m_Core.EnumFileInfos();
            foreach (FileInfo finfo in fileInfos)
            {
                if (String.Equals(fileName, finfo.m_Filename, StringComparison.InvariantCultureIgnoreCase))
                {
                    string filePath = m_Core.ExtractFile(finfo, destinationPath);
                    m_ExtractedFiles.Add(filePath);
                    return filePath;
                }
            }

            throw new Exception("File " + fileName + " not found in archive");
        }

        public void ExtractAll(string destinationPath)
        {
            IEnumerable<FileInfo> fileInfos = m_Core.EnumFileInfos();
            foreach (FileInfo finfo in fileInfos)
            {                
                // An exception from one entry stops the loop, but entries already written stay
                // recorded for deletion.
                string filePath = m_Core.ExtractFile(finfo, destinationPath);
                m_ExtractedFiles.Add(filePath);
            }
        }

        public void DeleteExtractedFiles()
        {
            foreach (string filePath in m_ExtractedFiles)
            {
                // Any failure for one path is swallowed so the remaining paths are still
                // processed.
                try
                {
                    // Only each file's immediate folder is removed, and only when it has no files
                    // or subfolders left; empty folders higher up remain.
                    File.Delete(filePath);

                    // If folder is empty delete it.
                    string dirName = Path.GetDirectoryName(filePath);
                    string[] subDirs = Directory.GetDirectories(dirName);
                    if (subDirs.Length > 0)
                        continue;
                    string[] subFiles = Directory.GetFiles(dirName);
                    if (subFiles.Length > 0)
                        continue;

                    Directory.Delete(dirName);
                }
                catch (Exception)
                {                    
                }
            }
        }        
    }
}
