/*
 * Collects file paths as dictionary keys, then hashes each file's contents with SHA-256 in
 * parallel and stores the Base64 digest as that key's value. A file that cannot be opened or read
 * maps to an empty string. Files must be added before CalculateChecksums runs, and GetChecksums
 * returns the dictionary field itself rather than a copy.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Linq;

namespace Minotec.BenchmarkUtility
{
    class FileChecksumCalculator : IFileChecksumCalculator
    {
        Dictionary<string, string> m_Checksums = new Dictionary<string,string>();

        internal FileChecksumCalculator()
        {
        }

        ~FileChecksumCalculator()
        {
        }

        public void AddFile(string fileName)
        {
            m_Checksums[fileName] = "";
        }

        public void AddFiles(IEnumerable<string> fileNames)
        {
            foreach (string fileName in fileNames)
            {
                AddFile(fileName);
            }
        }

        public void CalculateChecksums()
        {
            // Keys are copied into an array first because the loop body writes new values into the
            // same dictionary while Parallel.For indexes by position.
            string[] fileNames = m_Checksums.Keys.ToArray<string>();
            int count = fileNames.Length;
            Parallel.For(
                0,
                count,
                delegate(int y)
                {
                    CalculateHash(fileNames[y]);
                });
        }

        public Dictionary<string, string> GetChecksums()
        {
            return m_Checksums;
        }

        private void CalculateHash(string fileName)
        {
            try
            {
                FileStream file = File.OpenRead(fileName);
                HashAlgorithm sha = new SHA256Managed();
                byte[] hashArray = sha.ComputeHash(file);
                file.Close();

                // A SHA-256 digest is 32 bytes, so every stored value is a 44-character Base64
                // string.
                m_Checksums[fileName] = Convert.ToBase64String(hashArray);
            }
            catch (Exception)
            {
                m_Checksums[fileName] = "";
            }
        }


    }
}
