/*
 * Declares a result package that carries the result text and version, system info data and
 * version, and product identity, and can be posted online or saved and loaded as a file.
 */
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
	public interface IResultPackage : IOnlineInteractor
	{
		void Clear();
		string Result { get; set; }
		string ResultVersion { get; set; }
		XElement SystemInfoXml { get; }
		byte[] SystemInfoData { get; set; }
		string SystemInfoVersion { get; set; }
		string ProductId { get; set; }
		string ProductName { get; set; }
		string ProductVersion { get; set; }
		string CustomVersion { get; set; }
		void ReadSystemInfo(ISystemInfo systemInfo);
		void Post();
		/// <summary>
		/// Post returns nothing, so its outcome is read back afterwards through IsPosting,
		/// GetPostSuccess, GetPostError and GetPostResponseUrl.
		/// </summary>
		void Post(string filename);
		bool IsPosting { get; }
		bool GetPostSuccess();
		string GetPostError();
		string GetPostResponseUrl();
		void Save(string filename);
		void Load(string filename);
		string FileName { get; }		
	}
}
