/*
 * Declares registering archives, reading a contained file's bytes, extracting one or all files,
 * and deleting extracted files.
 */
namespace Minotec.BenchmarkUtility
{
    public interface IArchiveReader
    {
        void AddArchiveFile(string archiveName);
        byte[] ReadFileBytes(string fileName);
        string Extract(string fileName, string destinationPath);
        void ExtractAll(string destinationPath);
        void DeleteExtractedFiles();
    }
}
