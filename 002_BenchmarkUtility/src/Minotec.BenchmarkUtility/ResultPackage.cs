/*
 * Holds one result with its metadata and turns it into a zip. BuildPackage writes result.xml, an
 * optional systeminfo.xml and a package.xml of the version fields, and Save and Load write and
 * read that archive. Post sends the same fields plus the archive bytes as a multipart request on a
 * background thread. IsPosting stays true until that thread ends, and then GetPostSuccess,
 * GetPostError and GetPostResponseUrl hold the outcome. Server picks the URL from the map that
 * SetUrl fills.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// A result with its system information and product versions, saved as a zip archive of
	/// result.xml, systeminfo.xml and package.xml, and posted to the online services.
	/// </summary>
	internal class ResultPackage : IResultPackage
	{
		private const string m_ResultEntry = "result.xml";
		private const string m_SystemInfoEntry = "systeminfo.xml";
		private const string m_PackageEntry = "package.xml";

		private ServerChoice m_Server;
		private Dictionary<ServerChoice, string> m_ServerUrl = new Dictionary<ServerChoice, string>();

		private string m_FileName;

		private volatile bool m_IsPosting;
		private bool m_PostSuccess;
		private string m_PostError = "";
		private string m_PostResponseUrl = "";

		internal ResultPackage()
		{
		}

		public string Result { get; set; }
		public string ResultVersion { get; set; }
		public byte[] SystemInfoData { get; set; }
		public string SystemInfoVersion { get; set; }
		public string ProductId { get; set; }
		public string ProductName { get; set; }
		public string ProductVersion { get; set; }
		public string CustomVersion { get; set; }

		/// <summary>
		/// The system information, or null when there is none.
		/// </summary>
		public XElement SystemInfoXml
		{
			// Parsed from the bytes again on every read, so changes to the returned element do not
			// reach SystemInfoData.
			get { return SystemInfoData == null ? null : XElement.Load(new MemoryStream(SystemInfoData)); }
		}

		/// <summary>
		/// The package file last saved or loaded.
		/// </summary>
		public string FileName
		{
			get { return m_FileName; }
		}

		/// <summary>
		/// Resets only the package contents and FileName; the server choice, URLs and last post
		/// outcome stay.
		/// </summary>
		public void Clear()
		{
			Result = null;
			ResultVersion = null;
			SystemInfoData = null;
			SystemInfoVersion = null;
			ProductId = null;
			ProductName = null;
			ProductVersion = null;
			CustomVersion = null;
			m_FileName = null;
		}

		public void ReadSystemInfo(ISystemInfo systemInfo)
		{
			SystemInfoData = systemInfo.GetUTF8XML();
		}

		public void Save(string filename)
		{
			File.WriteAllBytes(filename, BuildPackage());
			// Set only after the write succeeds, so a failed save keeps the previous name.
			m_FileName = filename;
		}

		public void Load(string filename)
		{
			using (FileStream file = File.OpenRead(filename))
			using (ZipArchive archive = new ZipArchive(file, ZipArchiveMode.Read))
			{
				// package.xml and result.xml must be present. systeminfo.xml may be missing, which
				// leaves SystemInfoData null. A field that BuildPackage wrote empty comes back as
				// an empty string, not null.
				XElement package = XElement.Load(archive.GetEntry(m_PackageEntry).Open());
				Result = Encoding.UTF8.GetString(ReadEntry(archive.GetEntry(m_ResultEntry)));
				ZipArchiveEntry systemInfo = archive.GetEntry(m_SystemInfoEntry);
				SystemInfoData = systemInfo == null ? null : ReadEntry(systemInfo);
				ProductId = (string)package.Element("product_id");
				ProductName = (string)package.Element("product_name");
				ProductVersion = (string)package.Element("product_version");
				ResultVersion = (string)package.Element("result_version");
				CustomVersion = (string)package.Element("custom_version");
				SystemInfoVersion = (string)package.Element("systeminfo_version");
			}
			m_FileName = filename;
		}

		#region Posting

		public ServerChoice Server
		{
			get { return m_Server; }
			set { m_Server = value; }
		}

		public void SetUrl(ServerChoice server, string url)
		{
			m_ServerUrl[server] = url;
		}

		/// <summary>
		/// Posts the current package on a thread of its own.
		/// </summary>
		public void Post()
		{
			StartPost(BuildFields(), BuildPackage());
		}

		/// <summary>
		/// Posts a saved package on a thread of its own.
		/// </summary>
		public void Post(string filename)
		{
			// A separate instance reads the fields, so this package's own properties stay as they
			// are, and the file's bytes are sent as stored rather than rebuilt.
			ResultPackage saved = new ResultPackage();
			saved.Load(filename);
			StartPost(saved.BuildFields(), File.ReadAllBytes(filename));
		}

		public bool IsPosting
		{
			get { return m_IsPosting; }
		}

		public bool GetPostSuccess()
		{
			return m_PostSuccess;
		}

		public string GetPostError()
		{
			return m_PostError;
		}

		public string GetPostResponseUrl()
		{
			return m_PostResponseUrl;
		}

		private void StartPost(Dictionary<string, object> fields, byte[] package)
		{
			// The outcome is reset and IsPosting raised before the thread starts, so a caller
			// polling IsPosting right after Post sees true and no stale result.
			m_PostSuccess = false;
			m_PostError = "";
			m_PostResponseUrl = "";
			m_IsPosting = true;

			// The archive travels as the result field, next to the version fields.
			fields["result"] = package;
			Thread thread = new Thread(delegate() { DoPost(fields); });
			thread.IsBackground = true;
			thread.Start();
		}

		private void DoPost(Dictionary<string, object> fields)
		{
			try
			{
				// A server with no URL from SetUrl makes this lookup throw, and the catch turns
				// that into the post error. The timeout of 100000 ms is 100 seconds.
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_ServerUrl[m_Server]);
				request.Timeout = 100000;
				MultiPartHelper.BuildRequestMultiPart(request, fields);

				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				{
					XElement responseXml = XElement.Load(response.GetResponseStream());
					// Success needs both an OK status and a url element in the reply. Otherwise
					// the reply's error element, or else the HTTP status description, becomes the
					// error.
					if (response.StatusCode == HttpStatusCode.OK && responseXml.Element("url") != null)
					{
						m_PostResponseUrl = responseXml.Element("url").Value;
						m_PostSuccess = true;
					}
					else
					{
						m_PostError = (string)responseXml.Element("error") ?? response.StatusDescription;
					}
				}
			}
			catch (Exception e)
			{
				m_PostError = e.Message;
			}
			finally
			{
				// Cleared last, so once IsPosting reads false the success flag, error and URL
				// already hold this post's outcome.
				m_IsPosting = false;
			}
		}

		#endregion

		private Dictionary<string, object> BuildFields()
		{
			Dictionary<string, object> fields = new Dictionary<string, object>();
			fields["product_id"] = ProductId;
			fields["product_name"] = ProductName;
			fields["product_version"] = ProductVersion;
			fields["result_version"] = ResultVersion;
			fields["custom_version"] = CustomVersion;
			fields["systeminfo_version"] = SystemInfoVersion;
			return fields;
		}

		private byte[] BuildPackage()
		{
			MemoryStream stream = new MemoryStream();
			// The archive leaves the stream open, so the bytes, which are complete only once the
			// archive is disposed, can be read after the using block.
			using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
			{
				WriteEntry(archive, m_ResultEntry, Encoding.UTF8.GetBytes(Result ?? ""));
				if (SystemInfoData != null)
				{
					WriteEntry(archive, m_SystemInfoEntry, SystemInfoData);
				}

				XElement package = new XElement("package");
				foreach (KeyValuePair<string, object> field in BuildFields())
				{
					package.Add(new XElement(field.Key, field.Value ?? ""));
				}
				WriteEntry(archive, m_PackageEntry, Encoding.UTF8.GetBytes(package.ToString()));
			}
			return stream.ToArray();
		}

		private static void WriteEntry(ZipArchive archive, string name, byte[] data)
		{
			using (Stream entry = archive.CreateEntry(name).Open())
			{
				entry.Write(data, 0, data.Length);
			}
		}

		private static byte[] ReadEntry(ZipArchiveEntry entry)
		{
			using (Stream stream = entry.Open())
			{
				MemoryStream data = new MemoryStream();
				stream.CopyTo(data);
				return data.ToArray();
			}
		}
	}
}
