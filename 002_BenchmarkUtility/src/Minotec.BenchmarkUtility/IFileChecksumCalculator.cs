/*
 * Declares adding files, computing their checksums in one call, and getting them keyed by file
 * name.
 */
using System.Collections.Generic;

namespace Minotec.BenchmarkUtility
{
    public interface IFileChecksumCalculator
    {
        void AddFile(string fileName);
        void AddFiles(IEnumerable<string> fileNames);
        void CalculateChecksums();
        Dictionary<string, string> GetChecksums();
    }
}
