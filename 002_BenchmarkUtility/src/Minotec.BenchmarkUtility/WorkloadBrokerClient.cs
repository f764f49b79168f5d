using System;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace Minotec.BenchmarkUtility
{
    internal class WorkloadBrokerClient : IWorkload
    {
        /// <summary>
        /// Read and written from pool threads and process event threads.
        /// </summary>
        private volatile WorkloadState m_State;

        /// <summary>
        /// Make sure no error boxes are shown.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern int SetErrorMode(int wMode);
        private const int SEM_FAILCRITICALERRORS = 0x0001;
        private const int SEM_NOGPFAULTERRORBOX = 0x0002;

        private int m_ResponseTimeout = 60000; // milliseconds
        private bool m_ProcessSpawned = false;

        /// <summary>
        /// Starts set, so WaitForIdle returns at once before any command is issued.
        /// </summary>
        public EventWaitHandle IdleEvent = new EventWaitHandle(true, EventResetMode.ManualReset);
        public EventWaitHandle WorkExtraEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
        public EventWaitHandle ResultEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
        private EventWaitHandle ResponseEvent = new EventWaitHandle(false, EventResetMode.AutoReset);

        private Process m_Process = new Process();

        private SettingsParser m_SettingsParser = new SettingsParser();

        private WorkloadStateChangedHandler m_StateChanged = null;
        private WorkloadResponseCode m_LastResponseCode;
        private volatile string m_LastResponse;

        private string m_Results = "";

        // Parameters for entering commands to workload bin.
        private class EnterStateParameters
        {
            public WorkloadState m_state;
            public string m_command;

            public EnterStateParameters(WorkloadState state, string command)
            {
                m_state = state;
                m_command = command;
            }
        }

        // Constructor. Only used internally.
        internal WorkloadBrokerClient()
        {
        }

        ~WorkloadBrokerClient()
        {
            CleanUp();
        }

        // Do the clean up.
        public void CleanUp()
        {
            if (m_ProcessSpawned && !m_Process.HasExited)
            {
                // Exit is sent from the pool. If the process is still alive after 1 s, it is
                // killed.
                ThreadPool.QueueUserWorkItem(SendCommand, new EnterStateParameters(WorkloadState.Exit, "exit"));

                if (!m_Process.WaitForExit(1000))
                {
                    // Locking on m_Process keeps Kill from running in the middle of a
                    // WriteCommand.
                    lock (m_Process)
                    {
                        m_Process.Kill();
                    }
                }
            }
        }

        /// <summary>
        /// Current benchmark state.
        /// </summary>
        public WorkloadState State
        {
            // Get the current state.
            get
            {
                return m_State;
            }

            // Set the current state and report state changes.
            set
            {
                bool changed = false;
                // Once Exit is reached the state never changes again. Any other assignment, even
                // to the same value, counts as a change and raises StateChanged.
                if (m_State != WorkloadState.Exit)
                {
                    m_State = value;
                    changed = true;
                }

                // Resets or sets wait handles.
                if (m_State == WorkloadState.Idle || m_State == WorkloadState.Exit)
                {
                    IdleEvent.Set();
                }
                else
                {
                    IdleEvent.Reset();
                }

                if (m_State == WorkloadState.WorkExtra)
                {
                    WorkExtraEvent.Set();
                }
                else
                {
                    WorkExtraEvent.Reset();
                }

                // Report on state changes.
                if (changed && m_StateChanged != null)
                {
                    m_StateChanged(this, new WorkloadStateChangedArgs(m_State));
                }
            }
        }

        /// <summary>
        /// Workload state changed events.
        /// </summary>
        public event WorkloadStateChangedHandler StateChanged
        {
            add
            {
                WorkloadStateChangedHandler tmp = m_StateChanged;
                WorkloadStateChangedHandler a;
                do
                {
                    a = tmp;
                    WorkloadStateChangedHandler b = a + value;
                    // This is a lock-free add. If another thread swapped the delegate since it was
                    // read, the loop retries with the newer value.
                    tmp = System.Threading.Interlocked.CompareExchange(ref m_StateChanged, b, a);
                }
                while (tmp != a);
            }
            remove
            {
                WorkloadStateChangedHandler tmp = m_StateChanged;
                WorkloadStateChangedHandler a;
                do
                {
                    a = tmp;
                    WorkloadStateChangedHandler b = a - value;
                    tmp = System.Threading.Interlocked.CompareExchange(ref m_StateChanged, b, a);
                }
                while (tmp != a);
            }
        }

        /// <summary>
        /// Waits until service has finished request processing.
        /// </summary>
        /// <param name="timeout">Timeout in milli seconds.</param>
        /// <returns>True if idle, false if timeout or exit happened.</returns>
        public bool WaitForIdle(int timeout)
        {
            return IdleEvent.WaitOne(timeout);
        }

        /// <summary>
        /// Waits until service is extending current test by workig extra for ram.
        /// (moves on to work extra in no time).
        /// </summary>
        /// <param name="timeout">Timeout in milli seconds.</param>
        /// <returns>True if working extra, false if timeout happened.</returns>
        public bool WaitForWorkExtra(int timeout)
        {
            return WorkExtraEvent.WaitOne(timeout);
        }

        /// <summary>
        /// Returns last received error code from service.
        /// </summary>
        /// <returns>Last error received.</returns>
        public WorkloadResponseCode GetLastError()
        {
            // Clears a pending signal, so the next ReadResponse waits for a fresh line instead of
            // one already consumed.
            ResponseEvent.Reset();

            return m_LastResponseCode;
        }

        /// <summary>
        /// Returns last received error code from service with longer description.
        /// </summary>
        /// <returns>Last error received.</returns>
        public WorkloadResponseCode GetLastError(out string errorMessage)
        {
            ResponseEvent.Reset();

            // also returns the last response message
            errorMessage = m_LastResponse;

            return m_LastResponseCode;
        }

        /// <summary>
        /// The settings to pass for the service.
        /// </summary>
        public string Settings
        {
            set
            {
                m_SettingsParser.SetXml(value);
                // The IpcTimeout setting overrides the reply timeout, falling back to the current
                // value, initially 60000 ms. Clearing results forces the next Results read to
                // fetch them again.
                m_ResponseTimeout = (int)m_SettingsParser.GetLongValue(SettingName.IpcTimeout, m_ResponseTimeout);
                m_Results = "";
            }
        }

        /// <summary>
        /// Benchmark results.
        /// </summary>
        public string Results
        {
            get
            {
                // An empty buffer asks the service for results and waits up to 5 s for ResultEnd.
                // After a timeout, whatever arrived so far, possibly empty, is returned, and the
                // next read asks again.
                if (m_Results == "")
                {
                    SendCommandThreaded(WorkloadState.Idle, "results");
                    ResultEvent.WaitOne(5000);
                }

                return m_Results;
            }

        }

        // Reads the response after invoking a command.
        private WorkloadResponseCode ReadResponse()
        {
            if (m_ProcessSpawned && !m_Process.HasExited)
            {
                // Times out to NoResponse. A process that was never spawned, or has exited, gives
                // ProcessExited without waiting.
                if (ResponseEvent.WaitOne(m_ResponseTimeout))
                {
                    return m_LastResponseCode;
                }
                else
                {
                    return WorkloadResponseCode.NoResponse;
                }
            }
            else
            {
                return WorkloadResponseCode.ProcessExited;
            }
        }

        /// <summary>
        /// Callback for when data is received from workload stdout.
        /// </summary>
        /// <param name="sendingProcess">The responsible process.</param>
        /// <param name="outLine">Event args.</param>
        private void OnReadStdout(Object sendingProcess,
            DataReceivedEventArgs outLine)
        {
            try
            {
                if (outLine.Data == null)
                {
                    return;
                }

                // Here the standard response must be parsed into response code and response message.
                char[] delimiter = { ' ' };
                // A response line is "<code> <message>". Splitting into at most two parts keeps
                // spaces inside the message. A line without a space, or with a non-numeric code,
                // throws below and is recorded as Unknown with the raw line.
                string[] response = outLine.Data.Split(delimiter, 2);
                m_LastResponseCode = (WorkloadResponseCode)Int64.Parse(response[0]);
                m_LastResponse = response[1];

                switch (m_LastResponseCode)
                {
                #region Idle
                    /* Service is idle: no processing, no errors. */
                    case WorkloadResponseCode.InitOK:
                    case WorkloadResponseCode.SingleInitOK:
                    case WorkloadResponseCode.WorkOK:
                    case WorkloadResponseCode.DeinitOK:
                    case WorkloadResponseCode.SingleInitCancel:
                    case WorkloadResponseCode.InitCancel:
                    case WorkloadResponseCode.WorkCancel:
                    case WorkloadResponseCode.WorkBatteryDepleted:
                    case WorkloadResponseCode.SettingsOK:
                    case WorkloadResponseCode.WatchdogOK:
                    // Results ready.
                    case WorkloadResponseCode.Ready:
                    {
                        State = WorkloadState.Idle;
                        break;
                    }
                #endregion
                #region Errors
                    /* A command has failed; the service is back to idle. */
                    case WorkloadResponseCode.SettingsError:
                    case WorkloadResponseCode.InitError:
                    case WorkloadResponseCode.SingleInitError:
                    case WorkloadResponseCode.WorkError:
                    case WorkloadResponseCode.DeinitError:
                    case WorkloadResponseCode.WatchdogFailed:
                    {
                        State = WorkloadState.Idle;
                        break;
                    }
                #endregion
                #region WorkExtra
                    /* Service is scheduling work extra. */
                    case WorkloadResponseCode.WorkExtra:
                    {
                        State = WorkloadState.WorkExtra;
                        break;
                    }
                #endregion
                #region Results
                    /* Start of result stream. */
                    case WorkloadResponseCode.ResultBegin:
                    {
                        // ResultLine appends messages with no separator, so the stream must start
                        // with ResultBegin to drop older text.
                        m_Results = "";
                        break;
                    }

                    /* Results are being sent. */
                    case WorkloadResponseCode.ResultLine:
                    {
                        // Remember results.
                        m_Results += m_LastResponse;
                        break;
                    }
                    /* End of results stream. */
                    case WorkloadResponseCode.ResultEnd:
                    {
                        // This is auto-reset, so one waiting Results read is released per result
                        // stream.
                        ResultEvent.Set();

                        break;
                    }
                #endregion
                #region ResultsError
                    /* Service failed to send more results. */
                    case WorkloadResponseCode.ResultFail:
                    {
                        State = WorkloadState.Idle;
                        break;
                    }
                #endregion
                #region Exit
                    /* Service is about to exit. */
                    case WorkloadResponseCode.ExitOK:
                    {
                        State = WorkloadState.Exit;
                        break;
                    }
                #endregion

                    case WorkloadResponseCode.Unknown:
                    default:
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
                m_LastResponseCode = WorkloadResponseCode.Unknown;
                m_LastResponse = ((outLine.Data == null) ? "" : outLine.Data);
            }

            // Signal waiting threads.
            ResponseEvent.Set();
        }

        /// <summary>
        /// Callback for when data is received from workload stderr.
        /// </summary>
        /// <param name="sendingProcess">The responsible process.</param>
        /// <param name="outLine">Event args.</param>
        private void OnReadError(Object sendingProcess,
            DataReceivedEventArgs outLine)
        {
            return;
        }

        /// <summary>
        /// Callback for when workload process exits.
        /// </summary>
        /// <param name="sender">The responsible process.</param>
        /// <param name="e">Event args.</param>
        private void OnExit(Object sender, EventArgs e)
        {
            /* When the process exits (we did not request it), report an exit state. */
            if (State != WorkloadState.Exit)
            {
                    // Runs only when no ExitOK was seen, so a requested exit keeps its own
                    // response code.
                    m_LastResponseCode = WorkloadResponseCode.ProcessExited;
                    m_LastResponse = "Process exited unexpectedly";
                    State = WorkloadState.Exit;
            }
        }

        /// <summary>
        /// Write a command to the workload process.
        /// </summary>
        /// <param name="command">UTF-8 encoded command string.</param>
        private void WriteCommand(string command)
        {
            // Serializes writes from concurrent pool threads. The command goes as raw UTF-8 bytes,
            // then the writer adds the newline and flushes.
            lock (m_Process)
            {
                if (m_ProcessSpawned && !m_Process.HasExited)
                {
                    byte[] buf = Encoding.UTF8.GetBytes(command);
                    m_Process.StandardInput.BaseStream.Write(buf, 0, buf.Length);
                    m_Process.StandardInput.WriteLine();
                    m_Process.StandardInput.Flush();
                }
            }
        }

        /// <summary>
        /// Send a command to the workload.
        /// </summary>
        /// <param name="state">The command.</param>
        /// <param name="command">Command parameter.</param>
        public void SendCommandThreaded(WorkloadState state, string command)
        {
            ThreadPool.QueueUserWorkItem(SendCommand, new EnterStateParameters(state, command));
        }

        /// <summary>
        /// Actually send the command.
        /// </summary>
        /// <param name="pars_">The state and command to send.</param>
        public void SendCommand(object pars_)
        {
            EnterStateParameters pars = (EnterStateParameters)pars_;

            // Can't enter if we have exited...
            if (State == WorkloadState.Exit)
            {
                return;
            }

            // Idle and Exit commands are always written. State-specific commands are dropped if
            // the state moved on before the thread pool ran them. WorkExtra never writes anything.
            switch (pars.m_state)
            {
                case WorkloadState.Idle:
                case WorkloadState.Exit:
                {
                    WriteCommand(pars.m_command);
                    break;
                }
                // These commands are only sent while the current state still matches the requested one.
                case WorkloadState.SingleInit:
                case WorkloadState.Init:
                case WorkloadState.Work:
                case WorkloadState.Deinit:
                {
                    if (State != pars.m_state)
                    {
                        break;
                    }
                    WriteCommand(pars.m_command);
                    break;
                }
                // Settings are sent line by line, only while in the settings state.
                case WorkloadState.Settings:
                {
                    /* Make sure we are in correct state. */
                    if (State == pars.m_state)
                    {
                        /* Start send. */
                        WriteCommand(pars.m_command + "_begin");

                        /* Split settings into lines. Empty lines are skipped. */
                        char[] delimiter = { '\r', '\n' };
                        // Sends "settings_begin", then one "settings_more <line>" per non-empty
                        // settings line, then "settings_end".
                        string[] lines = m_SettingsParser.ToString().Split(delimiter, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string line in lines)
                        {
                            WriteCommand(pars.m_command + "_more " + line);
                        }

                        /* End send. */
                        WriteCommand(pars.m_command + "_end");
                    }

                    break;
                }
                case WorkloadState.WorkExtra:
                default:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Waits for benchmark "settings" request to finish and trigger the "singleinit" command.
        /// This should take not very long time.
        /// </summary>
        public void SingleInit()
        {
            m_Results = "";

            if (InitProcess())
            {
                // The state must be Settings before queueing, because SendCommand drops the
                // settings command otherwise.
                State = WorkloadState.Settings;
                SendCommandThreaded(WorkloadState.Settings, "settings");
                while (!WaitForIdle(100));
                // Only SettingsOK goes on to singleinit. Any other reply leaves the state Idle
                // with the code kept for GetLastError.
                WorkloadResponseCode settingsResponse = GetLastError();

                // This tells us it the caller should wait for initOK, or error trying to initialize.
                if (WorkloadResponseCode.SettingsOK == settingsResponse)
                {
                    State = WorkloadState.SingleInit;
                    SendCommandThreaded(WorkloadState.SingleInit, "singleinit");
                }
            }
            else
            {
                // Process initialization error
                m_LastResponseCode = WorkloadResponseCode.SingleInitError;
                m_LastResponse = "Initializing process failed.";
                State = WorkloadState.Exit;
            }
        }

        // Here we instantiate a new benchmark process.
        private bool InitProcess()
        {
            // A process already spawned is reused. Its settings, environment and handlers are not
            // reapplied.
            if (m_ProcessSpawned)
            {
                // We should not get here ever, because we should check
                // this above and report to client, but lets be on the safe side here...
                return true;
            }

            bool status = true;

            /* We spawn the process in silent mode. */
            int previousErrorMode = SetErrorMode(SEM_FAILCRITICALERRORS | SEM_NOGPFAULTERRORBOX);

            /* Write settings to environment so that the application can read it quickly. */
            string binAppPath = m_SettingsParser.GetBinFilePath(SettingName.Binary);
            string wrapperExePath = m_SettingsParser.GetValue(SettingName.WorkloadWrapperBinary);
            // These are set before ExpandEnvironmentVariables below, so wrapper arguments can
            // refer to them. The child also inherits them.
            System.Environment.SetEnvironmentVariable("PCMARK_WORKLOAD_BIN", binAppPath);
            System.Environment.SetEnvironmentVariable("PCMARK_WRAPPER_BIN", wrapperExePath);

            /* Where to find the executable and what arguments it'll get. */
            string spawnAppPath = "";
            string spawnAppArgs = "";

            // Without a wrapper, the binary is started directly with no arguments.
            if (wrapperExePath != "")
            {
                spawnAppPath = wrapperExePath;
                spawnAppArgs = m_SettingsParser.GetValue(SettingName.WorkloadWrapperArguments);
                spawnAppArgs = Environment.ExpandEnvironmentVariables(spawnAppArgs);
            }
            else
            {
                spawnAppPath = binAppPath;
            }

            /* Set the process to run in silent mode and redirect it's std I/O streams. */
            ProcessStartInfo args = m_Process.StartInfo;

            args.CreateNoWindow = true;
            args.FileName = spawnAppPath;
            args.Arguments = spawnAppArgs;

            args.UseShellExecute = false;
            args.RedirectStandardInput = true;
            args.RedirectStandardOutput = true;
            args.RedirectStandardError = true;
            // Output is decoded as UTF-8 without a byte order mark.
            args.StandardOutputEncoding = new System.Text.UTF8Encoding(false);

            /* Setup callbacks for certain events. */
            m_Process.OutputDataReceived += OnReadStdout;
            m_Process.ErrorDataReceived += OnReadError;
            m_Process.Exited += OnExit;
            // Without this, Exited is never raised and OnExit never runs.
            m_Process.EnableRaisingEvents = true;

            if (m_Process.Start()) // Really running it.
            {
                // This must be set before ReadResponse and WriteCommand, because both do nothing
                // useful while it is false.
                m_ProcessSpawned = true;

                // This is here so the debugger can attach.
                int delay = (int)m_SettingsParser.GetLongValue(SettingName.DebugSleep, 0);
                if (delay != 0)
                {
                    System.Threading.Thread.Sleep(delay);
                }

                /* Read responses asynchronously. */
                m_Process.BeginOutputReadLine();
                m_Process.BeginErrorReadLine();

                /* Wait for ready. */
                if (WorkloadResponseCode.Ready == ReadResponse())
                {
                    /* Start watchdog. */
                    WriteCommand("watchdog " + Process.GetCurrentProcess().Id);

                    if (WorkloadResponseCode.WatchdogOK != ReadResponse())
                    {
                        m_LastResponseCode = WorkloadResponseCode.SingleInitError;
                        m_LastResponse = "Workload watchdog did not start properly";
                        status = false;
                    }
                }
                else
                {
                    m_LastResponseCode = WorkloadResponseCode.SingleInitError;
                    m_LastResponse = "Workload did not salute properly";
                    status = false;
                }
            }
            else
            {
                m_LastResponseCode = WorkloadResponseCode.SingleInitError;
                m_LastResponse = "Workload process did not start properly";
                status = false;
            }

            SetErrorMode(previousErrorMode);

            return status;
        }

        /// <summary>
        /// Allocate resources needed for benchmarking.
        /// </summary>
        public void Init()
        {
            // The state is set before queueing so SendCommand's state check lets the command
            // through. The same holds for Work and Deinit.
            State = WorkloadState.Init;
            SendCommandThreaded(WorkloadState.Init, "init");
        }

        /// <summary>
        /// Run main benchmark workload.
        /// </summary>
        public void Work()
        {
            State = WorkloadState.Work;
            SendCommandThreaded(WorkloadState.Work, "work");
        }

        /// <summary>
        /// Free allocated resources.
        /// </summary>
        public void Deinit()
        {
            State = WorkloadState.Deinit;
            SendCommandThreaded(WorkloadState.Deinit, "deinit");
        }

        /// <summary>
        /// Cancel the current operation.
        /// </summary>
        public void Cancel()
        {
            // Sent as Idle so the command bypasses the state check and is written in any state
            // except Exit.
            SendCommandThreaded(WorkloadState.Idle, "cancel");
        }

        /// <summary>
        /// Finish the current benchmarking.
        /// </summary>
        public void Finish()
        {
            SendCommandThreaded(WorkloadState.Idle, "finish");
        }

        /// <summary>
        /// Exit the benchmarking process.
        /// </summary>
        public void Exit()
        {
            SendCommandThreaded(WorkloadState.Exit, "exit");
        }
    }
}
