using System.Xml.Linq;
using System;

namespace Minotec.BenchmarkUtility
{
    public interface IApplicationInfoBuilder
    {
        // the benchmark-specific main results
        void SetBenchmarkXml(XElement resultXml);
        XElement GetBenchmarkXml();

        // generic application-level information
        void AddInfo(string name, string value);
        /// <summary>
        /// The XML is passed as a string so interop callers need no XElement; GetInfoXml returns it
        /// parsed.
        /// </summary>
        void AddInfoXml(string name, string xmlString);
        void AddTimeInfo(string name, DateTime time);
        string GetInfo(string name);
        XElement GetInfoXml(string name);
        /// <summary>
        /// Nullable return lets a missing entry be signalled without a sentinel date.
        /// </summary>
        DateTime? GetTimeInfo(string name);

        // user settings as a hash map
        // (it's a little bit ugly but hey, this is an interoperable library!)
        void AddUserSetting(string name, string value);
        string GetUserSetting(string name);

        // relative file references (signature, other output data)
        void AddFile(string fileName, string basePath);
        void AddFile(string fileName, string basePath, string displayName);

        // the system information (if any)
        void AddSystemInfo(ISystemInfo systemInfo);

    }
}
