using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Linq;
using System.Xml;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// Handles HTTP interaction with the online services.
	/// </summary>
	class OnlineMessenger : IOnlineMessenger, IOnlineInteractor
	{
		/// <summary>
		/// DoRequest looks up the URL for this value. If SetUrl was never called for it, the lookup
		/// throws inside DoRequest's try and every request returns null.
		/// </summary>
		private ServerChoice m_Server;
		private Dictionary<ServerChoice, string> m_ServerUrl = new Dictionary<ServerChoice, string>();

		/// <summary>
		/// Ctor.
		/// </summary>
		public OnlineMessenger()
		{
		}

		/// <summary>
		/// Do application update request. Blocks until there is some result or error.
		/// </summary>
		/// <param name="benchmarkVersion"></param>
		/// <param name="systemInfoVersion"></param>
		/// <param name="locale"></param>
		/// <param name="updateAvailable"></param>
		/// <param name="uiMessage"></param>
		/// <param name="url"></param>
		/// <param name="latestBenchmarkVersion"></param>
		/// <param name="latestSystemInfoVersion"></param>
		/// <returns></returns>
		public bool RequestApplicationUpdate(
			string benchmarkVersion, string systemInfoVersion, string locale,
			out bool updateAvailable, out string uiMessage, out string url,
			out string latestBenchmarkVersion, out string latestSystemInfoVersion)
		{
			// Out values are set first so that each early false return leaves defaults in the
			// fields not yet parsed.
			updateAvailable = false;
			uiMessage = "";
			url = "";
			latestBenchmarkVersion = "";
			latestSystemInfoVersion = "";

			// make request URL and parameters, send request and wait
			Dictionary<string, string> requestParams = BuildRequest();
			requestParams["benchmark_version"] = benchmarkVersion;
			requestParams["systeminfo_version"] = systemInfoVersion;
			requestParams["locale"] = locale;
			// Null covers every failure: missing URL, network, HTTP error status or unreadable
			// XML.
			XElement responseXml = DoRequest(
				"application_update",
				requestParams);
			if (responseXml == null)
				return false;

			// update_available
			if (!ParseBool(responseXml, "update_available", out updateAvailable))
				return false;

			// ui_message
			if (!ParseString(responseXml, "ui_message", out uiMessage))
				return false;

			// url
			if (!ParseString(responseXml, "url", out url))
				return false;

			// latest_benchmark_version
			if (!ParseString(responseXml, "latest_benchmark_version", out latestBenchmarkVersion))
				return false;

			// latest_systeminfo_version
			if (!ParseString(responseXml, "latest_systeminfo_version", out latestSystemInfoVersion))
				return false;

			return true;
		}

		/// <summary>
		/// Do a key activation. Blocks until there is some result or error.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="keyType"></param>
		/// <param name="benchmarkVersion"></param>
		/// <param name="systemInfoVersion"></param>
		/// <param name="locale"></param>
		/// <param name="isValid"></param>
		/// <param name="activationID"></param>
		/// <param name="remainingActivations"></param>
		/// <param name="uiMessage"></param>
		/// <param name="url"></param>
		/// <returns></returns>
		public bool RequestActivateKey(
			string key,
			string keyType,
			string benchmarkVersion,
			string systemInfoVersion,
			string locale,
			out bool isValid,
			out string activationID,
			out int remainingActivations,
			out string uiMessage,
			out string url)
		{
			isValid = false;
			activationID = "";
			uiMessage = "";
			url = "";
			remainingActivations = 0;

			// make request URL and parameters, send request and wait
			Dictionary<string, string> requestParams = BuildRequest();
			// Replaces the "key" value that BuildRequest set to the key hash.
			requestParams["key"] = key;
			requestParams["key_type"] = keyType;
			requestParams["locale"] = locale;
			requestParams["benchmark_version"] = benchmarkVersion;
			requestParams["systeminfo_version"] = systemInfoVersion;
			XElement responseXml = DoRequest(
				"activate_key",
				requestParams);
			if (responseXml == null)
				return false;

			// activation_ok
			if (!ParseBool(responseXml, "activation_ok", out isValid))
				return false;

			// activation_id
			if (!ParseString(responseXml, "activation_id", out activationID))
				return false;

			// remaining_activation_count
			if (!ParseInt(responseXml, "remaining_activation_count", out remainingActivations))
				return false;

			// ui_message
			if (!ParseString(responseXml, "ui_message", out uiMessage))
				return false;

			// url
			if (!ParseString(responseXml, "url", out url))
				return false;

			return true;
		}

		/// <summary>
		/// Do key activation verification. Blocks until there is some result or error.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="activationID"></param>
		/// <param name="benchmarkVersion"></param>
		/// <param name="systemInfoVersion"></param>
		/// <param name="locale"></param>
		/// <param name="isValid"></param>
		/// <param name="remainingActivations"></param>
		/// <param name="uiMessage"></param>
		/// <param name="url"></param>
		/// <returns></returns>
		public bool RequestVerifyKey(
			string key,
			string activationID,
			string benchmarkVersion,
			string systemInfoVersion,
			string locale,
			out bool isValid,
			out int remainingActivations,
			out string uiMessage,
			out string url)
		{
			isValid = false;
			uiMessage = "";
			url = "";
			remainingActivations = 0;

			// make request URL and parameters, send request and wait
			Dictionary<string, string> requestParams = BuildRequest();
			// Replaces the "key" value that BuildRequest set to the key hash.
			requestParams["key"] = key;
			requestParams["locale"] = locale;
			requestParams["benchmark_version"] = benchmarkVersion;
			requestParams["systeminfo_version"] = systemInfoVersion;
			requestParams["activation_id"] = activationID;
			XElement responseXml = DoRequest(
				"verify_key_activation",
				requestParams);
			if (responseXml == null)
				return false;

			// activation_ok
			if (!ParseBool(responseXml, "activation_ok", out isValid))
				return false;

			// ui_message
			if (!ParseString(responseXml, "ui_message", out uiMessage))
				return false;

			// url
			if (!ParseString(responseXml, "url", out url))
				return false;

			// remaining_activation_count
			if (!ParseInt(responseXml, "remaining_activation_count", out remainingActivations))
				return false;

			return true;
		}

		private bool ParseString(XElement xml, string elementName, out string value)
		{
			value = "";
			// The string becomes a name with no namespace, and only direct children of the root
			// are searched, so a namespaced or nested element is treated as missing.
			XElement element = xml.Element(elementName);
			if (element == null)
				return false;
			// Value joins all descendant text. An empty element gives "" and still counts as
			// found.
			value = element.Value;
			return true;
		}

		private bool ParseBool(XElement xml, string elementName, out bool value)
		{
			value = false;
			XElement element = xml.Element(elementName);
			if (element == null)
				return false;
			// Accepts "true" or "false" in any case with surrounding white space, but not "1" or
			// "0".
			if (!bool.TryParse(element.Value, out value))
				return false;
			return true;
		}

		private bool ParseInt(XElement xml, string elementName, out int value)
		{
			value = 0;
			XElement element = xml.Element(elementName);
			if (element == null)
				return false;
			// Parsed with the current culture; a value outside the int range fails the parse.
			if (!int.TryParse(element.Value, out value))
				return false;
			return true;
		}

		/// <summary>
		/// Tells the reporting service that a benchmark run has started for a given benchmark definition.
		/// </summary>
		/// <param name="benchmarkRunId"></param>
		/// <param name="benchmarkDefinition"></param>
		public void StatusBenchmarkBegin(string benchmarkRunId, string benchmarkDefinition)
		{
			// make request URL and parameters, send request and wait
			Dictionary<string, string> requestParams = BuildRequest();
			requestParams["definition"] = benchmarkDefinition;
			requestParams["benchmark_run_id"] = benchmarkRunId;
			// The response is ignored, so a failed status report goes unnoticed.
			DoRequest(
				"benchmark_begin",
				requestParams);
		}

		/// <summary>
		/// Sends a set begin request. Allows client to present a link to the result page.
		/// If the request fails, url is supposed to be empty.
		/// </summary>
		/// <param name="benchmarkRunId"></param>
		/// <param name="set"></param>
		/// <param name="url"></param>
		/// <returns></returns>
		public bool RequestSetComplete(string benchmarkRunId, string set, out string url)
		{
			url = "";

			// make request URL and parameters, send request and wait
			Dictionary<string, string> requestParams = BuildRequest();
			requestParams["set"] = set;
			requestParams["benchmark_run_id"] = benchmarkRunId;
			// Only the url element of the response is read.
			XElement responseXml = DoRequest(
				"set_begin",
				requestParams);
			if (responseXml == null)
				return false;

			// url
			if (!ParseString(responseXml, "url", out url))
				return false;

			return true;
		}

		/// <summary>
		/// Tells the reporting service that the benchmark run has completed.
		/// </summary>
		/// <param name="benchmarkRunId"></param>
		public void StatusBenchmarkComplete(string benchmarkRunId)
		{
			// make request URL and parameters, send request and wait
			Dictionary<string, string> requestParams = BuildRequest();
			requestParams["benchmark_run_id"] = benchmarkRunId;
			DoRequest(
				"benchmark_complete",
				requestParams);
		}

		/// <summary>
		/// Returns a dictionary with all the default request parameters for a HTTP request.
		/// These are time, application_id, install_id and key.
		/// </summary>
		/// <returns>Dictionary with HTTP request parameters and their values.</returns>
		private Dictionary<string, string> BuildRequest()
		{
			Dictionary<string, string> requestParams = new Dictionary<string, string>();
			// Now is local time, so the round-trip text carries the local UTC offset.
			requestParams["time"] = System.DateTime.Now.ToString("o"); // ISO-8601 round-trip format
			requestParams["application_id"] = Identifier.ApplicationId;
			requestParams["install_id"] = Identifier.InstallId;
			// Activation and verification requests overwrite this with the key they send.
			requestParams["key"] = Identifier.KeyHash;
			return requestParams;
		}

		/// <summary>
		/// Makes a HTTP-request to a specific service type. The server type used (production, staging etc)
		/// is defined with the property Server. Which service URL is used, is set with SetUrl.
		/// </summary>
		/// <param name="action">Message to be sent to a online service, e.g. activate_key.</param>
		/// <param name="requestParams">A dictionary containing the required HTTP request parameters and their values.</param>
		/// <returns>XML that the online services returns, or null if request fails.</returns>
		private XElement DoRequest(string action, Dictionary<string, string> requestParams)
		{
			try
			{
				// This is a process-wide ServicePointManager setting, so it also applies to every
				// later request in the process.
				ServicePointManager.Expect100Continue = false;

				string uri = m_ServerUrl[m_Server];
				// The action is added as the last path segment: a base URL of "base" and action
				// "activate_key" give "base/activate_key?".
				if (!uri.EndsWith("/"))
					uri += "/";

				uri += action + "?";

				foreach (string key in requestParams.Keys)
				{
					// Values are escaped and keys are not, and a null value is sent as empty. The
					// query keeps a trailing '&', e.g. "a=1&b=x%20y&".
					uri += key + "=" + System.Uri.EscapeDataString(requestParams[key] ?? "") + "&";
				}

				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
				// Milliseconds: 100 seconds.
				request.Timeout = 100000;
				request.Method = "GET";

				// GetResponse throws on an HTTP error status, so the body of an error response is
				// never parsed.
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				{
					Stream s = response.GetResponseStream();

					XmlReader xr = XmlReader.Create(s);
					XElement responseXml = XElement.Load(xr);

					xr.Close();
					response.Close();
					return responseXml;
				}
			}
			catch (System.Exception)
			{
				// Every exception is swallowed; callers see only null.
				return null;
			}
		}

		/// <summary>
		/// Sets the server used for communication. (production, office etc). Must be set before any call.
		/// </summary>
		public ServerChoice Server
		{
			get { return m_Server; }
			set { m_Server = value; }
		}

		/// <summary>
		/// Set service URLs.
		/// </summary>
		/// <param name="server"></param>
		/// <param name="url"></param>
		public void SetUrl(ServerChoice server, string url)
		{
			// A later call for the same server replaces the URL.
			m_ServerUrl[server] = url;
		}
	}
}
