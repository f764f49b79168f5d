/*
 * Runs a workload as a line-based command server over standard input and output. Start wraps or
 * takes an IWorkload, subscribes to its StateChanged event and announces Ready. It then reads one
 * command per line and dispatches it until "exit", the end of input, or the exit of a watched
 * process. Commands such as init or work only start a phase, and their outcome reaches the client
 * later through WorkloadStateChanged, which turns state changes and the last error code into
 * response lines. Every response is one line holding the numeric code, a space and a message, and
 * CleanUp runs when the loop ends.
 */
using System.IO;
using System.Text;
using System.Diagnostics;

namespace Minotec.BenchmarkUtility
{
    internal class WorkloadBrokerServer : IWorkloadBrokerServer
    {
        private IWorkload m_Workload;
        private WorkloadState m_WorkloadState;

        private StreamReader m_Input;
        private StreamWriter m_Output;

        private bool m_Exit;
        /// <summary>
        /// Set from a process Exited event, but the loop only sees it after the pending ReadLine
        /// returns.
        /// </summary>
        private bool m_Watchdog;

        public WorkloadBrokerServer()
        {
        }

        public void Start(IWorkloadContent workloadContent)
        {
            // A bare content object is wrapped in WorkloadSkeleton, which runs its phases on the
            // thread pool and raises the state changes.
            IWorkload workload = new WorkloadSkeleton(workloadContent);
            Start(workload);
        }

        public void Start(IWorkload workload)
        {
            m_Workload = workload;
            m_WorkloadState = workload.State;
            // Subscribed before any command is read, so no state change from a started phase is
            // missed.
            m_Workload.StateChanged += new WorkloadStateChangedHandler(WorkloadStateChanged);

          //  StreamReader structure use UTF-8 without BOM
          //  StreamWriter structure use UTF-8 without BOM
            m_Input = new StreamReader(System.Console.OpenStandardInput(), 
               new System.Text.UTF8Encoding(false));
          
            // Both streams use UTF-8 with no byte order mark, so the first line carries no extra
            // leading bytes.
            m_Output = new StreamWriter(System.Console.OpenStandardOutput(),
                                        new System.Text.UTF8Encoding(false));

            // The client receives this line before any command is handled.
            SendResponse(WorkloadResponseCode.Ready, "Ready");

            while (!m_Exit && !m_Watchdog)
            {
                string cmd = ReceiveCommand();
                // Commands match by prefix, so trailing text after the keyword is ignored. A null
                // line means standard input closed and is treated like exit.
                if (cmd == null || cmd.StartsWith("exit"))
                {
                    m_Exit = true;
                }
                else if (cmd.StartsWith("singleinit"))
                {
                    // Returns as soon as the phase is queued, and the OK, cancel or error line is
                    // sent later from WorkloadStateChanged.
                    m_Workload.SingleInit();
                }
                else if (cmd.StartsWith("init"))
                {
                    m_Workload.Init();
                }
                else if (cmd.StartsWith("work"))
                {
                    m_Workload.Work();
                }
                else if (cmd.StartsWith("deinit"))
                {
                    m_Workload.Deinit();
                }
                else if (cmd.StartsWith("status"))
                {
                    // Status replies at once without touching the workload.
                    SendResponse(WorkloadResponseCode.Status, "OK");
                }
                else if (cmd.StartsWith("cancel"))
                {
                    m_Workload.Cancel();
                }
                else if (cmd.StartsWith("finish"))
                {
                    m_Workload.Finish();
                }
                else if (cmd.StartsWith("results"))
                {
                    string results = m_Workload.Results;

                    char[] separator = { '\r', '\n' };
                    // Splitting on both CR and LF and dropping empty entries means blank lines
                    // never reach the client and mixed line endings give the same lines.
                    string[] lines = results.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);

                    // The client reads ResultLine responses between the begin and end markers. For
                    // results "a\r\n\r\nb" it gets begin, "a", "b", end.
                    SendResponse(WorkloadResponseCode.ResultBegin, "Results coming up");

                    foreach (string line in lines)
                    {
                        SendResponse(WorkloadResponseCode.ResultLine, line);
                    }

                    SendResponse(WorkloadResponseCode.ResultEnd, "Results finished");
                }
                else if (cmd.StartsWith("settings_begin"))
                {
                    // Each "settings_more" line adds the text after that keyword as one line of
                    // settings. The first line that lacks this prefix ends the block.
                    StringBuilder settings = new StringBuilder();
                    string more;
                    //receive settings until settings_end
                    while (true)
                    {
                        more = ReceiveCommand();

                        if (more == null || !more.StartsWith("settings_more"))
                        {
                            break;
                        }

                        settings.AppendLine(more.Substring("settings_more".Length));
                    }

                    // The block is accepted only if it ended with "settings_end". Any other line,
                    // or the end of input, discards the gathered text and reports an error.
                    if (more != null && more.StartsWith("settings_end"))
                    {
                        // The OK reply goes out before the text is handed to the workload's
                        // Settings setter.
                        SendResponse(WorkloadResponseCode.SettingsOK, "Settings OK");
                        m_Workload.Settings = settings.ToString();
                    }
                    else
                    {
                        SendResponse(WorkloadResponseCode.SettingsError, "Settings failed");
                    }
                }
                else if (cmd.StartsWith("watchdog"))
                {
                    // For "watchdog 1234", int.Parse accepts the leading space and yields 1234. A
                    // bad number, or a pid with no running process, throws and lands in the catch,
                    // which reports failure.
                    try
                    {
                        // watchdog <pid>
                        int pid = int.Parse(cmd.Substring("watchdog".Length));
                        Process process = Process.GetProcessById(pid);
                        if (process != null)
                        {
                            // Exited is only raised when EnableRaisingEvents is on, and its
                            // handler sets m_Watchdog so the loop stops.
                            process.EnableRaisingEvents = true;
                            process.Exited += new System.EventHandler(WatchdogProcessExited);
                            SendResponse(WorkloadResponseCode.WatchdogOK, "Watchdog OK");
                        }
                        else
                        {
                            SendResponse(WorkloadResponseCode.WatchdogFailed, "Watchdog failed");
                        }
                    }
                    catch (System.Exception)
                    {
                        SendResponse(WorkloadResponseCode.WatchdogFailed, "Watchdog failed");
                    }
                    
                }
                else 
                {
                    // Any unrecognised line gets an Unknown reply, and the loop goes on.
                    SendResponse(WorkloadResponseCode.Unknown, "Unknown command");
                }
            }

            // Runs once after exit, end of input or the watchdog ends the loop.
            m_Workload.CleanUp();
        }

        public void WatchdogProcessExited(System.Object sender, System.EventArgs e)
        {
            m_Watchdog = true;
        }

        private void SendResponse(WorkloadResponseCode code, string msg)
        {
            // The code is written as its numeric value followed by the message, for example
            // "<number> Ready".
            m_Output.WriteLine("{0} {1}", (long)code, msg);
            // Flushed per line so the client sees each response at once instead of when the buffer
            // fills.
            m_Output.Flush();
        }

        private string ReceiveCommand()
        {
            return m_Input.ReadLine();
        }

        /// <summary>
        /// Called by the workload whenever its state is set, which for WorkloadSkeleton happens on
        /// thread pool threads as phases end. Entering a phase sends a Begin line, and returning to
        /// Idle sends the outcome of the phase that just ended.
        /// </summary>
        public void WorkloadStateChanged(object sender, WorkloadStateChangedArgs args)
        {
            string err;
  
            WorkloadState newState = args.State;
            switch (newState)
            {
                case WorkloadState.Idle:       

                    // This overload also clears the stored message in WorkloadSkeleton, so an
                    // error text is reported only once. Codes not listed below send nothing.
                    WorkloadResponseCode code = m_Workload.GetLastError(out err);
                    switch (code)
                    {
                        //Singleinit
                        case WorkloadResponseCode.SingleInitOK:
                            SendResponse(WorkloadResponseCode.SingleInitOK, "SingleInit OK");
                            break;
                        case WorkloadResponseCode.SingleInitCancel:
                            SendResponse(WorkloadResponseCode.SingleInitCancel, "SingleInit cancel");
                            break;
                        case WorkloadResponseCode.SingleInitError:
                            // The error text is appended after a colon only when it is non-empty,
                            // for example "SingleInit Error: <exception text>".
                            SendResponse(WorkloadResponseCode.SingleInitError, "SingleInit Error" + (err=="" ? "" : ": " + err));
                            break;

                        //Init
                        case WorkloadResponseCode.InitOK:
                            SendResponse(WorkloadResponseCode.InitOK, "Init OK");
                            break;
                        case WorkloadResponseCode.InitCancel:
                            SendResponse(WorkloadResponseCode.InitCancel, "Init cancel");
                            break;
                        case WorkloadResponseCode.InitError:
                            SendResponse(WorkloadResponseCode.InitError, "Init error"+(err=="" ? "" : ": " + err));
                            break;

                        //Work
                        case WorkloadResponseCode.WorkOK:
                            SendResponse(WorkloadResponseCode.WorkOK, "Work OK");
                            break;

                        case WorkloadResponseCode.WorkCancel:
                            SendResponse(WorkloadResponseCode.WorkCancel, "Work cancel");
                            break;

                        case WorkloadResponseCode.WorkError:
                            SendResponse(WorkloadResponseCode.WorkError, "Work error" + (err=="" ? "" : ": " + err));
                            break;

                        case WorkloadResponseCode.WorkExtra:
                            SendResponse(WorkloadResponseCode.WorkExtra, "Work extra");
                            break;

                        case WorkloadResponseCode.WorkBatteryDepleted:
                            SendResponse(WorkloadResponseCode.WorkBatteryDepleted, "Battery depleted");
                            break;

                        //Deinit
                        case WorkloadResponseCode.DeinitOK:
                            SendResponse(WorkloadResponseCode.DeinitOK, "Deinit ok");
                            break;

                        case WorkloadResponseCode.DeinitError:
                            SendResponse(WorkloadResponseCode.DeinitError, "Deinit Error" + (err=="" ? "" : ": " + err));
                            break;
                    }
                    break;

                case WorkloadState.Exit:
                    SendResponse(WorkloadResponseCode.ExitOK, "Exit OK");
                    break;

                //SingleInit
                case WorkloadState.SingleInit:
                    SendResponse(WorkloadResponseCode.SingleInitBegin, "Begin SingleInit");
                    break;

                //Init
                case WorkloadState.Init:
                    SendResponse(WorkloadResponseCode.InitBegin, "Begin Init");
                    break;

                //Work
                case WorkloadState.Work:
                    SendResponse(WorkloadResponseCode.WorkBegin, "Begin Work");
                    break;

                case WorkloadState.WorkExtra:
                    SendResponse(WorkloadResponseCode.WorkExtra, "Work extra");
                    break;

                //Deinit
                case WorkloadState.Deinit:
                    SendResponse(WorkloadResponseCode.DeinitBegin, "Begin Deinit");
                    break;
            }

            // Records the last state the workload reported.
            m_WorkloadState = args.State;
        }   
    }
}
