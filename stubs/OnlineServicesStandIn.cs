// Stand-in for the maker's online services (the result receiver and the messaging service), which cannot be had here.
// A small HTTP server on the prefix it is started with, doing the work from what it receives:
// - result upload: a multipart POST with the package file in the field "result"; the package is kept and its url answered,
//   and a GET of that url returns the package's result.xml. An upload without a readable package answers an error.
// - messaging (GET <prefix>.../<action>?...): it stands in for a licence server, so key activation and verification are
//   always refused; application_update tells whether the benchmark_version sent is older than the latest version it was
//   started with; benchmark_begin and benchmark_complete are acknowledged; set_begin answers a url of that run.
// Start it by hand with: mono Stubs.exe <prefix, e.g. http://127.0.0.1:8081/> <latest benchmark version> <latest systeminfo version>
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility.Stubs
{
	public class OnlineServicesStandIn
	{
		private readonly HttpListener m_Listener = new HttpListener();
		private readonly string m_Prefix;
		private readonly Version m_LatestBenchmarkVersion;
		private readonly string m_LatestSystemInfoVersion;
		private readonly Dictionary<string, byte[]> m_Results = new Dictionary<string, byte[]>();
		private readonly Dictionary<string, string> m_Runs = new Dictionary<string, string>();

		public OnlineServicesStandIn(string prefix, string latestBenchmarkVersion, string latestSystemInfoVersion)
		{
			m_Prefix = prefix;
			m_LatestBenchmarkVersion = new Version(latestBenchmarkVersion);
			m_LatestSystemInfoVersion = latestSystemInfoVersion;
		}

		public static void Main(string[] args)
		{
			OnlineServicesStandIn services = new OnlineServicesStandIn(args[0], args[1], args[2]);
			services.Start();
			Console.WriteLine("Online services stand-in on " + args[0] + ", Enter stops it.");
			Console.ReadLine();
			services.Stop();
		}

		public void Start()
		{
			m_Listener.Prefixes.Add(m_Prefix);
			m_Listener.Start();
			Thread thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			m_Listener.Close();
		}

		/// <summary>
		/// The state of a benchmark run as the messages told it ("begun ..." or "complete"), or null.
		/// </summary>
		public string GetRunState(string benchmarkRunId)
		{
			lock (m_Runs)
			{
				string state;
				return m_Runs.TryGetValue(benchmarkRunId, out state) ? state : null;
			}
		}

		private void Serve()
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = m_Listener.GetContext();
					byte[] answer;
					try
					{
						answer = Answer(context.Request);
					}
					catch (Exception e)
					{
						context.Response.StatusCode = 500;
						answer = Encoding.UTF8.GetBytes(Response("error", e.Message).ToString());
					}
					if (answer == null)
					{
						context.Response.StatusCode = 404;
						answer = new byte[0];
					}
					context.Response.ContentType = "text/xml";
					context.Response.OutputStream.Write(answer, 0, answer.Length);
					context.Response.Close();
				}
			}
			catch (Exception)
			{
				// The listener was closed.
			}
		}

		private byte[] Answer(HttpListenerRequest request)
		{
			string path = request.Url.AbsolutePath.TrimEnd('/');
			if (request.HttpMethod == "POST")
			{
				return Encoding.UTF8.GetBytes(Upload(request).ToString());
			}

			Match result = Regex.Match(path, "/result/([0-9a-f]+)$");
			if (result.Success)
			{
				lock (m_Results)
				{
					byte[] resultXml;
					return m_Results.TryGetValue(result.Groups[1].Value, out resultXml) ? resultXml : null;
				}
			}

			XElement message = Message(path.Substring(path.LastIndexOf('/') + 1), request.QueryString);
			return message == null ? null : Encoding.UTF8.GetBytes(message.ToString());
		}

		private XElement Message(string action, System.Collections.Specialized.NameValueCollection query)
		{
			string runId = query["benchmark_run_id"];
			switch (action)
			{
				case "application_update":
					bool older = new Version(query["benchmark_version"]) < m_LatestBenchmarkVersion;
					return Response(
						"update_available", older ? "true" : "false",
						"ui_message", older ? "Version " + m_LatestBenchmarkVersion + " is available." : "",
						"url", older ? m_Prefix + "download/" + m_LatestBenchmarkVersion : "",
						"latest_benchmark_version", m_LatestBenchmarkVersion.ToString(),
						"latest_systeminfo_version", m_LatestSystemInfoVersion);
				case "activate_key":
					return Response("activation_ok", "false", "activation_id", "", "remaining_activation_count", "0",
						"ui_message", "The key can not be activated.", "url", "");
				case "verify_key_activation":
					return Response("activation_ok", "false", "ui_message", "The key is not activated.", "url", "",
						"remaining_activation_count", "0");
				case "benchmark_begin":
					SetRunState(runId, "begun " + query["definition"]);
					return Response("status", "OK");
				case "benchmark_complete":
					SetRunState(runId, "complete");
					return Response("status", "OK");
				case "set_begin":
					return Response("url", m_Prefix + "run/" + Uri.EscapeDataString(runId));
				default:
					return null;
			}
		}

		private void SetRunState(string runId, string state)
		{
			lock (m_Runs)
			{
				m_Runs[runId] = state;
			}
		}

		// Keeps an uploaded package and answers its url, or answers an error.
		private XElement Upload(HttpListenerRequest request)
		{
			Dictionary<string, byte[]> files = ParseFiles(request);
			if (!files.ContainsKey("result"))
			{
				return Response("error", "The upload has no result file.");
			}

			byte[] resultXml;
			try
			{
				using (ZipArchive package = new ZipArchive(new MemoryStream(files["result"])))
				using (Stream entry = package.GetEntry("result.xml").Open())
				{
					MemoryStream data = new MemoryStream();
					entry.CopyTo(data);
					resultXml = data.ToArray();
				}
				XDocument.Load(new MemoryStream(resultXml));
			}
			catch (Exception)
			{
				return Response("error", "The result file is not a result package with a result.");
			}

			string id = Guid.NewGuid().ToString("N");
			lock (m_Results)
			{
				m_Results[id] = resultXml;
			}
			return Response("url", m_Prefix + "result/" + id);
		}

		// Returns the file fields of a multipart form.
		private static Dictionary<string, byte[]> ParseFiles(HttpListenerRequest request)
		{
			Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
			Match boundary = Regex.Match(request.ContentType ?? "", "boundary=(.+)$");
			if (!boundary.Success)
			{
				return files;
			}

			// Latin-1 keeps each byte as one character, so that the file bytes come back unchanged.
			Encoding latin1 = Encoding.GetEncoding(28591);
			MemoryStream body = new MemoryStream();
			request.InputStream.CopyTo(body);
			string form = latin1.GetString(body.ToArray());

			foreach (string part in form.Split(new string[] { "--" + boundary.Groups[1].Value }, StringSplitOptions.None))
			{
				int headerEnd = part.IndexOf("\r\n\r\n");
				Match file = Regex.Match(part, "name=\"([^\"]*)\"; filename=");
				if (headerEnd >= 0 && file.Success && part.EndsWith("\r\n"))
				{
					string content = part.Substring(headerEnd + 4, part.Length - headerEnd - 6);
					files[file.Groups[1].Value] = latin1.GetBytes(content);
				}
			}
			return files;
		}

		// Builds <response> with name and value pairs as its elements.
		private static XElement Response(params string[] fields)
		{
			XElement response = new XElement("response");
			for (int i = 0; i < fields.Length; i += 2)
			{
				response.Add(new XElement(fields[i], fields[i + 1]));
			}
			return response;
		}
	}
}
