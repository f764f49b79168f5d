/*
 * Wraps a COM system-information component so that every call to it runs on one dedicated worker
 * thread that hosts its own WPF Dispatcher. Init starts that thread and waits for its dispatcher.
 * It then runs ThreadInit there synchronously, which creates the COM object and casts it to
 * several interfaces. Each public getter or action marshals a matching Thread* method onto the
 * dispatcher and returns its result; each Thread* method also locks on the COM object. Collect is
 * the one asynchronous call: callers poll Collecting, and the XML getters return an empty
 * SystemInfo element until a collection has succeeded. Deinit stops the dispatcher, and the worker
 * thread then releases the COM object and clears all state.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;
using System.Threading;
using dalvatro;

namespace Minotec.BenchmarkUtility
{
	class SystemInfo2 : ISystemInfo
	{
        /// <summary>
        /// These delegate types give Dispatcher.Invoke and BeginInvoke a concrete signature for
        /// each Thread* method. Invoke returns the result as object, and the public method casts it
        /// back.
        /// </summary>
        public delegate void NoParametersDelegate();

        public delegate void Int32ParameterDelegate(Int32 par);
        
        public delegate void Int64ParameterDelegate(Int64 par);

        public delegate void BoolParameterDelegate(bool par);

        public delegate string ReturnStringDelegate();

        public delegate int ReturnIntDelegate();

        public delegate ulong ReturnUlongDelegate();

        public delegate string StringParameterReturnStringDelegate(string par);

        /// <summary>
        /// The COM object, created by ThreadInit and released by WorkerThreadProc, both on the
        /// worker thread. Every Thread* method locks on it, so it must be non-null before any of
        /// them runs.
        /// </summary>
        private object m_FMSI;

		/// <summary>
		/// Interface views of m_FMSI. ThreadInit sets them together, and they are cleared together
		/// when the dispatcher loop ends.
		/// </summary>
		private IMinotecSystemInfo2 m_MinotecSystemInfo;
		private IMinotecSystemInfoVersion m_MinotecSystemInfoVersion;
		private IMinotecSystemInfoMultiGPU m_MinotecSystemInfoMultiGPU;
		private IMinotecSystemInfoQuery m_MinotecSystemInfoQuery;
		private IMinotecSystemInfoLegacyQuery m_MinotecSystemInfoLegacyQuery;
		private IMinotecSystemInfoQueryStorage m_MinotecSystemInfoQueryStorage;
		private IMinotecSystemInfoMonitoring m_MinotecSystemInfoMonitoring;

		private Thread m_Thread;
		
		/// <summary>
		/// Written on the worker thread and read on caller threads.
		/// </summary>
		private volatile Dispatcher m_Dispatcher;

		/// <summary>
		/// Polled by Init. It is set only after m_Dispatcher is assigned, and because the write is
		/// volatile, a caller that sees true also sees the dispatcher.
		/// </summary>
		private volatile bool m_DispatcherReady;
		
		private volatile bool m_Initialized;

		/// <summary>
		/// Set to true by Collect on the caller thread and back to false by ThreadCollect on the
		/// worker thread.
		/// </summary>
		private volatile bool m_Collecting;

		/// <summary>
		/// True only after the most recent collect call on the COM object returned without an
		/// exception.
		/// </summary>
		private volatile bool m_Collected;
		
		internal SystemInfo2()
		{
		}

		private void WorkerThreadProc()
		{
			// Get the dispatcher for this thread and run it, 
			// the actual initialization will happen later when 
			// the dispatcher is running.
			m_Dispatcher = Dispatcher.CurrentDispatcher;
			m_DispatcherReady = true;
			// Blocks here, processing queued calls, until Deinit calls InvokeShutdown. Everything
			// after this line is cleanup on the thread that created the COM object.
			Dispatcher.Run();

			m_DispatcherReady = false;

			// Clear all members
			m_Initialized = false;
			m_Collecting = false;
			m_Collected = false;

			if(m_FMSI != null)
			{
				// Drops every runtime-callable-wrapper reference at once, from the thread that
				// created the object, before the field is nulled.
				Marshal.FinalReleaseComObject(m_FMSI);
			}
			m_FMSI = null;
			
			m_MinotecSystemInfo = null;
			m_MinotecSystemInfoVersion = null;
			m_MinotecSystemInfoMultiGPU = null;
			m_MinotecSystemInfoQuery = null;
			m_MinotecSystemInfoLegacyQuery = null;
			m_MinotecSystemInfoQueryStorage = null;
			m_MinotecSystemInfoMonitoring = null;
		}

		/// <summary>
		/// Returns quietly if a thread or dispatcher exists and initialization succeeded. Throws if
		/// one exists but initialization failed; a new attempt only happens after Deinit has nulled
		/// both fields.
		/// </summary>
		public void Init()
		{
			if(m_Thread != null || m_Dispatcher != null)
			{
				if(!m_Initialized)
				{
					throw new SystemInfoException("SystemInfo initialization failed.");
				}
				return;
			}

			// Create thread
			m_Thread = new Thread(WorkerThreadProc);
			m_Thread.Name = "Minotec SystemInfo v2";
			m_Thread.Start();

			// Wait until dispatcher is available
			while(!m_DispatcherReady)
			{
				System.Threading.Thread.Sleep(10);
			}

			// And then initialize COM SystemInfo object with it.
			m_Dispatcher.Invoke(DispatcherPriority.Normal, new NoParametersDelegate(ThreadInit));

			if(!m_Initialized)
			{
				throw new SystemInfoException("SystemInfo initialization failed.");
			}
		}

		/// <summary>
		/// InvokeShutdown makes Dispatcher.Run return, which triggers the cleanup in
		/// WorkerThreadProc. The join waits up to 500 ms for that cleanup, and the thread is
		/// aborted if it is still alive after that.
		/// </summary>
		public void Deinit()
		{
			if(m_Dispatcher != null)
			{
				m_Dispatcher.InvokeShutdown();
				m_Dispatcher = null;
			}

			if(m_Thread != null)
			{
				m_Thread.Join(500);
				if(m_Thread.IsAlive)
				{
					m_Thread.Abort();
				}
				m_Thread = null;
			}
		}

		/// <summary>
		/// Runs on the worker thread so the COM object is created by, and belongs to, that thread.
		/// It returns early if the object already exists.
		/// </summary>
		private void ThreadInit()
		{
			if(m_FMSI != null)
            {
                return;
            }
            // Creates the COM class registered under this fixed CLSID and casts it to the class
            // type.
            m_FMSI = (MinotecSystemInfo)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("F9C82199-B002-41B4-8B00-0F1ECA89425F")));
            if (m_FMSI != null)
            {
                // Each cast is a QueryInterface call. If any interface is unsupported, the cast
                // throws, m_Initialized stays false, and interfaces assigned by earlier casts
                // remain set.
                try
                {

                    m_MinotecSystemInfo = (IMinotecSystemInfo2)m_FMSI;

                    m_MinotecSystemInfoVersion = (IMinotecSystemInfoVersion)m_FMSI;

                    m_MinotecSystemInfoMultiGPU = (IMinotecSystemInfoMultiGPU)m_FMSI;

                    m_MinotecSystemInfoQuery = (IMinotecSystemInfoQuery)m_FMSI;

                    m_MinotecSystemInfoLegacyQuery = (IMinotecSystemInfoLegacyQuery)m_FMSI;

                    m_MinotecSystemInfoQueryStorage = (IMinotecSystemInfoQueryStorage)m_FMSI;

                    m_MinotecSystemInfoMonitoring = (IMinotecSystemInfoMonitoring)m_FMSI;

                    m_Initialized = true;
                }
                catch (Exception)
                {
                    m_Initialized = false;
                }
            }
        }

		/// <summary>
		/// Initializes lazily and refuses to start a second collection while one is running. It
		/// clears m_Collected first, so GetXML returns the empty element until this run succeeds.
		/// </summary>
		public void Collect()
		{
			if(!m_Initialized)
			{
				Init();
			}

			if(m_Collecting)
			{
				throw new SystemInfoException("SystemInfo is already collecting information.");
			}

			m_Collected = false;
			m_Collecting = true;

			// BeginInvoke queues ThreadCollect and returns at once. Because the dispatcher runs
			// one item at a time, later Invoke calls from other methods wait until the collection
			// ends.
			m_Dispatcher.BeginInvoke(DispatcherPriority.Normal, new NoParametersDelegate(ThreadCollect));
		}

		/// <summary>
		/// Passes an empty string to collect. An exception is swallowed and leaves m_Collected
		/// false. m_Collecting is cleared in both cases, which ends the caller's polling.
		/// </summary>
		private void ThreadCollect()
		{
            Trace.Assert(m_FMSI != null);

            lock (m_FMSI)
            {
                Trace.Assert(m_MinotecSystemInfo != null, "SystemInfo is null");

                try
                {
                    m_MinotecSystemInfo.collect("");
                    m_Collected = true;
                }
                catch (Exception)
                {
                    m_Collected = false;
                }
                m_Collecting = false;
            }
        }

		/// <summary>
		/// Poll this after Collect. Once it reads false, GetXML shows whether the run succeeded: it
		/// returns real data or the empty element.
		/// </summary>
		public bool Collecting
		{
			get 
			{
				return m_Collecting;
			}
		}

		/// <summary>
		/// Returns the placeholder without touching the worker thread unless initialization and a
		/// collection have both succeeded. A null result from the thread is also replaced by the
		/// placeholder.
		/// </summary>
		public string GetXML()
		{
			if(!m_Initialized || !m_Collected)
			{
				return "<SystemInfo></SystemInfo>";
			}

			string result = (string)m_Dispatcher.Invoke(DispatcherPriority.Normal, new ReturnStringDelegate(ThreadXML));
			Trace.Assert(result != null, "GetXML() got null from thread");
			if(result == null)
			{
				result = "<SystemInfo></SystemInfo>"; 
			}
			return result;
		}

		private string ThreadXML()
		{
			string result = "<SystemInfo></SystemInfo>";

			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfo != null, "SystemInfo is null");

				// The out parameter overwrites the default placeholder assigned above.
				m_MinotecSystemInfo.getXML(out result);
			}
			Trace.Assert(result != null, "SystemInfo.GetXml() returned null");
			return result;
		}

		/// <summary>
		/// The style string is passed as the single Invoke argument to ThreadStyledXML. The
		/// fallbacks are the same as in GetXML.
		/// </summary>
		public string GetStyledXML(string style)
		{
			if(!m_Initialized || !m_Collected)
			{
				return "<SystemInfo></SystemInfo>";
			}

			string result = (string)m_Dispatcher.Invoke(DispatcherPriority.Normal, new StringParameterReturnStringDelegate(ThreadStyledXML), style);
			Trace.Assert(result != null, "GetStyledXml() got null from thread");
			if (result == null)
			{
				result = "<SystemInfo></SystemInfo>";
			}
			return result;
		}

		private string ThreadStyledXML(string style)
		{
			string result = "<SystemInfo></SystemInfo>";

			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfo != null, "SystemInfo is null");

				m_MinotecSystemInfo.getXMLStyled(out result, style);
			}
			Trace.Assert(m_MinotecSystemInfo != null, "SystemInfo is null");

			// Replaces a null from the COM call with the placeholder, so the caller's fallback is
			// only a second guard.
			if (result == null)
			{
				result = "<SystemInfo></SystemInfo>";
			}
			return result;
		}
		
		/// <summary>
		/// Encodes whatever GetXML returns, so this yields the UTF-8 bytes of the empty element
		/// when nothing has been collected.
		/// </summary>
		public byte[] GetUTF8XML()
		{
			string xml = GetXML();
			return System.Text.Encoding.UTF8.GetBytes(xml);
		}

		/// <summary>
		/// Returns an empty string without contacting the COM object.
		/// </summary>
		public string GetGuid()
		{
			return "";
		}

		public int GetMultiGPUCount()
		{
			if(!m_Initialized)
			{
				Init();
			}
			// The COM call yields a uint that ThreadMultiGPUCount casts to int. Invoke boxes that
			// int, and it is unboxed here.
			return (int)m_Dispatcher.Invoke(DispatcherPriority.Normal, new ReturnIntDelegate(ThreadMultiGPUCount));
		}

		private int ThreadMultiGPUCount()
		{
			uint result = 0;

			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoMultiGPU != null, "SystemInfoMultiGPU is null");

				m_MinotecSystemInfoMultiGPU.getMultiGPUCount(out result);
			}
			return (int)result;
		}

		/// <summary>
		/// The string getters share this pattern: initialize lazily, run the Thread* method
		/// synchronously, and turn a null result into an empty string.
		/// </summary>
		public string GetCPUName()
		{
			if(!m_Initialized)
			{
				Init();
			}
			string result = (string)m_Dispatcher.Invoke(DispatcherPriority.Normal, new ReturnStringDelegate(ThreadCPUName));
			Trace.Assert(result != null, "GetCPUName() got null from thread");
			if(result == null)
			{
				result = ""; 
			}
			return result;
		}

		private string ThreadCPUName()
		{
			string result = "";

			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoQuery != null, "SystemInfoQuery is null");

				m_MinotecSystemInfoQuery.getCPUName(out result);
			}
			Trace.Assert(result != null, "SystemInfoQuery.getCPUName() returned null");
			return result;
		}

		public string GetCPUVendor()
		{
			if(!m_Initialized)
			{
				Init();
			}
			string result = (string)m_Dispatcher.Invoke(DispatcherPriority.Normal, new ReturnStringDelegate(ThreadCPUVendor));
			Trace.Assert(result != null, "GetCPUVendor() got null from thread");
			if(result == null)
			{
				result = ""; 
			}
			return result;
		}

		private string ThreadCPUVendor()
		{
			string result = "";

			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoQuery != null, "SystemInfoQuery is null");

				m_MinotecSystemInfoQuery.getCPUVendor(out result);
			}
			Trace.Assert(result != null, "SystemInfoQuery.getCPUVendor() returned null");
			return result;
		}

		public string GetGPUName()
		{
			if(!m_Initialized)
			{
				Init();
			}
			string result = (string)m_Dispatcher.Invoke(DispatcherPriority.Normal, new ReturnStringDelegate(ThreadGPUName));
			Trace.Assert(result != null, "GetGPUName() got null from thread");
			if(result == null)
			{
				result = ""; 
			}
			return result;
		}

		private string ThreadGPUName()
		{
			string result = "";

			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoQuery != null, "SystemInfoQuery is null");

				m_MinotecSystemInfoQuery.getGPUName(out result);
			}
			Trace.Assert(result != null, "SystemInfo.getGPUName() returned null");
			return result;
		}

		public string GetOperatingSystem()
		{
			if(!m_Initialized)
			{
				Init();
			}
			string result = (string)m_Dispatcher.Invoke(DispatcherPriority.Normal, new ReturnStringDelegate(ThreadOperatingSystem));
			Trace.Assert(result != null, "GetOperatingSystem() got null from thread");
			if(result == null)
			{
				result = ""; 
			}
			return result;
		}

		private string ThreadOperatingSystem()
		{
			string result = "";

			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoQuery != null, "SystemInfoQuery is null");

				m_MinotecSystemInfoQuery.getOS(out result);
			}
			Trace.Assert(result != null, "SystemInfoQuery.getOS() returned null");
			return result;
		}

		/// <summary>
		/// Returns the value exactly as the COM query reports it; no conversion is done here.
		/// </summary>
		public ulong GetMemory()
		{
			if(!m_Initialized)
			{
				Init();
			}
			return (ulong)m_Dispatcher.Invoke(DispatcherPriority.Normal, new ReturnUlongDelegate(ThreadMemory));
		}

		private ulong ThreadMemory()
		{
			ulong result = 0;

			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoQuery != null, "SystemInfoQuery is null");

				m_MinotecSystemInfoQuery.getMemory(out result);
			}
			return result;
		}

		/// <summary>
		/// Unlike the other getters, this returns the empty Storage_Info element instead of calling
		/// Init when the object is not initialized.
		/// </summary>
		public string GetStorageInfo()
		{
			if(!m_Initialized)
			{
				return "<Storage_Info></Storage_Info>";
			}
			string result = (string)m_Dispatcher.Invoke(DispatcherPriority.Normal, new ReturnStringDelegate(ThreadStorageInfo));
			Trace.Assert(result != null, "GetStorageInfo() got null from thread");
			if (result == null)
			{
				result = "<Storage_Info></Storage_Info>";
			}
			return result;
		}

		private string ThreadStorageInfo()
		{
			string result = "<Storage_Info></Storage_Info>";

			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoQueryStorage != null, "MinotecSystemInfoQueryStorage is null");

				m_MinotecSystemInfoQueryStorage.getStorageInfo(out result);
			}
			Trace.Assert(result != null, "MinotecSystemInfoQueryStorage.getStorageInfo() returned null");
			return result;
		}

		public ulong GetCPUMaxClock()
		{
			if(!m_Initialized)
			{
				Init();
			}
			return (ulong)m_Dispatcher.Invoke(DispatcherPriority.Normal, new ReturnUlongDelegate(ThreadCPUMaxClock));
		}

		private ulong ThreadCPUMaxClock()
		{
			ulong result = 0;

			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoLegacyQuery != null, "SystemInfoLegacyQuery is null");

				// Passes 0 for both leading arguments; the value comes back through the out
				// parameter.
				m_MinotecSystemInfoLegacyQuery.getCPUMaxClock(0, 0, out result);
			}
			return result;
		}

		public ulong GetCPUIdleClock()
		{
			if(!m_Initialized)
			{
				Init();
			}
			return (ulong)m_Dispatcher.Invoke(DispatcherPriority.Normal, new ReturnUlongDelegate(ThreadCPUIdleClock));
		}

		private ulong ThreadCPUIdleClock()
		{
			ulong result = 0;

			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoLegacyQuery != null, "SystemInfoLegacyQuery is null");

				m_MinotecSystemInfoLegacyQuery.getCPUIdleClock(0, 0, out result);
			}
			return result;
		}

		public ulong GetGPUEngineClock()
		{
			if(!m_Initialized)
			{
				Init();
			}
			return (ulong)m_Dispatcher.Invoke(DispatcherPriority.Normal, new ReturnUlongDelegate(ThreadGPUEngineClock));
		}

		private ulong ThreadGPUEngineClock()
		{
			ulong result = 0;

			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoLegacyQuery != null, "SystemInfoLegacyQuery is null");

				// Passes 0 as the leading argument; the value comes back through the out
				// parameter.
				m_MinotecSystemInfoLegacyQuery.getGPUEngineClock(0, out result);
			}
			return result;
		}

		public ulong GetGPUMemoryClock()
		{
			if(!m_Initialized)
			{
				Init();
			}
			return (ulong)m_Dispatcher.Invoke(DispatcherPriority.Normal, new ReturnUlongDelegate(ThreadGPUMemoryClock));
		}

		private ulong ThreadGPUMemoryClock()
		{
			ulong result = 0;

			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoLegacyQuery != null, "SystemInfoLegacyQuery is null");

				m_MinotecSystemInfoLegacyQuery.getGPUMemoryClock(0, out result);

			}
			return result;
		}

		/// <summary>
		/// The Update* methods run synchronously on the worker thread and block the caller until
		/// the COM call returns. They also wait behind any collection that is still queued or
		/// running.
		/// </summary>
		public void UpdateCPU()
		{
			if(!m_Initialized)
			{
				Init();
			}
			m_Dispatcher.Invoke(DispatcherPriority.Normal, new NoParametersDelegate(ThreadUpdateCPU));
		}

		private void ThreadUpdateCPU()
		{
			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoLegacyQuery != null, "SystemInfoLegacyQuery is null");

				m_MinotecSystemInfoLegacyQuery.updateCPU();
			}
		}

		public void UpdateGPU()
		{
			if(!m_Initialized)
			{
				Init();
			}
			m_Dispatcher.Invoke(DispatcherPriority.Normal, new NoParametersDelegate(ThreadUpdateGPU));
		}

		private void ThreadUpdateGPU()
		{
			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoLegacyQuery != null, "SystemInfoLegacyQuery is null");

				m_MinotecSystemInfoLegacyQuery.updateGPU();
			}
		}

		public void UpdateApplications()
		{
			if(!m_Initialized)
			{
				Init();
			}
			m_Dispatcher.Invoke(DispatcherPriority.Normal, new NoParametersDelegate(ThreadUpdateApplications));
		}

		private void ThreadUpdateApplications()
		{
			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoLegacyQuery != null, "SystemInfoLegacyQuery is null");

				m_MinotecSystemInfoLegacyQuery.updateApplications();
			}
		}

		public void UpdateProcesses()
		{
			if(!m_Initialized)
			{
				Init();
			}
			m_Dispatcher.Invoke(DispatcherPriority.Normal, new NoParametersDelegate(ThreadUpdateProcesses));
		}

		private void ThreadUpdateProcesses()
		{
			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoLegacyQuery != null, "SystemInfoLegacyQuery is null");

				m_MinotecSystemInfoLegacyQuery.updateProcesses();
			}
		}

		public string GetXMLVersion()
		{
			if(!m_Initialized)
			{
				Init();
			}
			string result = (string)m_Dispatcher.Invoke(DispatcherPriority.Normal, new ReturnStringDelegate(ThreadXMLVersion));
			Trace.Assert(result != null, "GetXMLVersion() got null from thread");
			if(result == null)
			{
				result = ""; 
			}
			return result;
		}

		private string ThreadXMLVersion()
		{
			string result = "";

			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoVersion != null, "SystemInfoVersion is null");

				m_MinotecSystemInfoVersion.getXMLVersion(out result);
			}
			Trace.Assert(result != null, "SystemInfoVersion.getXMLVersion() returned null");
			return result;
		}

		public string GetBinaryVersion()
		{
			if(!m_Initialized)
			{
				Init();
			}
			string result = (string)m_Dispatcher.Invoke(DispatcherPriority.Normal, new ReturnStringDelegate(ThreadBinaryVersion));
			Trace.Assert(result != null, "GetBinaryVersion() got null from thread");
			if(result == null)
			{
				result = ""; 
			}
			return result;
		}

		private string ThreadBinaryVersion()
		{
			string result = "";

			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoVersion != null, "SystemInfoVersion is null");

				m_MinotecSystemInfoVersion.getBinVersion(out result);
			}
			Trace.Assert(result != null, "SystemInfoVersion.getBinVersion() returned null");
			return result;
		}

		/// <summary>
		/// The interval is forwarded unchanged; its unit is whatever the COM monitoring interface
		/// expects.
		/// </summary>
		public void BeginMonitoring(int interval)
		{
			if(!m_Initialized)
			{
				Init();
			}
			m_Dispatcher.Invoke(DispatcherPriority.Normal, new Int32ParameterDelegate(ThreadBeginMonitoring), interval);
		}

		private void ThreadBeginMonitoring(int interval)
		{
			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoMonitoring != null, "MinotecSystemInfoMonitoring is null");

				m_MinotecSystemInfoMonitoring.beginMonitoring(interval);
			}
		}

		public void PauseMonitoring(bool pause)
		{
			if(!m_Initialized)
			{
				Init();
			}
			m_Dispatcher.Invoke(DispatcherPriority.Normal, new BoolParameterDelegate(ThreadPauseMonitoring), pause);
		}

		private void ThreadPauseMonitoring(bool pause)
		{
			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoMonitoring != null, "MinotecSystemInfoMonitoring is null");

				// The COM method takes a byte, so true becomes 1 and false becomes 0.
				m_MinotecSystemInfoMonitoring.pauseMonitoring(pause ? (byte)1 : (byte)0);
			}
		}

		/// <summary>
		/// The id is forwarded unchanged to the COM monitoring interface.
		/// </summary>
		public void MonitoringMark(Int64 id)
		{
			if(!m_Initialized)
			{
				Init();
			}
			m_Dispatcher.Invoke(DispatcherPriority.Normal, new Int64ParameterDelegate(ThreadMonitoringMark), id);
		}

		private void ThreadMonitoringMark(Int64 id)
		{
			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoMonitoring != null, "MinotecSystemInfoMonitoring is null");

				m_MinotecSystemInfoMonitoring.monitoringMark(id);

			}
		}

		/// <summary>
		/// Like the other monitoring calls, this initializes lazily and then runs synchronously on
		/// the worker thread.
		/// </summary>
		public void EndMonitoring()
		{
			if(!m_Initialized)
			{
				Init();
			}
			m_Dispatcher.Invoke(DispatcherPriority.Normal, new NoParametersDelegate(ThreadEndMonitoring));
		}

		private void ThreadEndMonitoring()
		{
			Trace.Assert(m_FMSI != null, "FMSI is null");

			lock (m_FMSI)
			{
				Trace.Assert(m_MinotecSystemInfoMonitoring != null, "MinotecSystemInfoMonitoring is null");

				m_MinotecSystemInfoMonitoring.endMonitoring();

			}
		}
	}
}
