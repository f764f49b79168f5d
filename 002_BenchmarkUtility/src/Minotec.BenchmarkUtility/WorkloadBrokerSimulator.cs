/*
 * Runs a workload through its stages in this process and reports on them over standard input and
 * output. Start hooks WorkloadStateChanged to the workload and opens the console streams. It then
 * runs SingleInit, Init, Work and Deinit in that order, writes the workload's Results and calls
 * CleanUp. While the stages run, each state change the workload raises becomes one numbered
 * response line through SendResponse. m_Output is shared by the handler and Start, so it is opened
 * before the first stage begins.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// This class simulates the functionality of classes IWorkloadControler, IWorkloadBroker, IWorkloadBrokerGenerator, IWorkloadProcessControler and IWorkloadState.
	/// 
	/// Functionally this class makes a simple communications merely handling input and output of streams. 
	/// It runs the workload through its stages and reports state changes and results to standard output.
	/// </summary>
	class WorkloadBrokerSimulator : IWorkloadBrokerSimulator
	{
		private IWorkload m_Workload = null;
		/// <summary>
		/// Last state seen. It starts as workload.State and is updated at the end of every handler
		/// call.
		/// </summary>
		private WorkloadState m_WorkloadState;

		//Streams for communicating with control process.
		private StreamReader m_Input = null;
		private StreamWriter m_Output = null;
		private bool m_Exit = false;
		private bool m_Watchdog = false;

		public WorkloadBrokerSimulator()
		{
		}

		public void Start(IWorkloadContent workloadContent, string settings)
		{
			// Wrapping bare content in WorkloadSkeleton lets both overloads run the same stage
			// sequence.
			IWorkload workload = new WorkloadSkeleton(workloadContent);
			Start(workload, settings);
		}

		public void Start(IWorkload workload, string settings)
		{
			m_Workload = workload;
			m_WorkloadState = workload.State;

			// Subscribed before any stage starts, so the begin and result lines for SingleInit are
			// reported too.
			m_Workload.StateChanged += new WorkloadStateChangedHandler(WorkloadStateChanged);

			//Open streams for communicating with control logic.
			m_Input = new StreamReader(Console.OpenStandardInput(), new UTF8Encoding(false));
			// UTF8Encoding(false) writes no byte order mark ahead of the first response line.
			m_Output = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false));

			m_Workload.Settings = settings;

			//SingleInit.
			m_Workload.SingleInit();
			// Each setup stage gets up to 120 s (120 * 1000 ms) to go idle. The return value is
			// ignored, so the next stage starts even after a timeout.
			m_Workload.WaitForIdle(120 * 1000);
			//Init.
			m_Workload.Init();
			m_Workload.WaitForIdle(120 * 1000);
			//Work.
			m_Workload.Work();

			//Workload loop.
			for (; ; )
			{
				// Polls in 100 ms slices. Going idle ends the loop, and a WorkExtra request seen
				// in its slice makes the workload Finish. Each pass therefore waits at most about
				// 200 ms.
				if (m_Workload.WaitForIdle(100))
					break;
				//Check if extra work was requested.
				if (m_Workload.WaitForWorkExtra(100))
					m_Workload.Finish();
			}
			m_Workload.Deinit();
			m_Workload.WaitForIdle(120 * 1000);
			// Written after Deinit has gone idle, so the results line follows the response lines
			// of the earlier stages.
			string results = m_Workload.Results;
			m_Output.WriteLine(results);
			m_Output.Flush();
			m_Workload.CleanUp();
		}

		private void SendResponse(WorkloadResponseCode code, string msg)
		{
			// Each line is the numeric code, a space, then the message. For example, a code of 5
			// with "Init OK" gives "5 Init OK". The line is flushed at once so the reader sees it
			// immediately.
			m_Output.WriteLine("{0} {1}", (long)code, msg);
			m_Output.Flush();
		}

		public void WorkloadStateChanged(object sender, WorkloadStateChangedArgs args)
		{
			switch (args.State)
			{
				case WorkloadState.Idle:
					WorkloadResponseCode response;
					string reason;
					// On Idle, the last error code tells which stage ended and how. A reason is
					// appended only when non-empty, so InitError with "no disk" gives "Init error:
					// no disk". Codes not listed send nothing.
					response = m_Workload.GetLastError(out reason);
					switch (response)
					{
						case WorkloadResponseCode.SingleInitOK:
							SendResponse(WorkloadResponseCode.SingleInitOK,
								"SingleInit OK");
							break;
						case WorkloadResponseCode.SingleInitCancel:
							SendResponse(WorkloadResponseCode.SingleInitCancel,
								"SingleInit cancel");
							break;
						case WorkloadResponseCode.SingleInitError:
							SendResponse(WorkloadResponseCode.SingleInitError,
								"SingleInit Error" + (reason == "" ? "" : ": " + reason));
							break;
						case WorkloadResponseCode.InitOK:
							SendResponse(WorkloadResponseCode.InitOK, "Init OK");
							break;
						case WorkloadResponseCode.InitCancel:
							SendResponse(WorkloadResponseCode.InitCancel, "Init cancel");
							break;
						case WorkloadResponseCode.InitError:
							SendResponse(WorkloadResponseCode.InitError,
								"Init error" + (reason == "" ? "" : ": " + reason));
							break;
						case WorkloadResponseCode.WorkOK:
							SendResponse(WorkloadResponseCode.WorkOK, "Work OK");
							break;
						case WorkloadResponseCode.WorkCancel:
							SendResponse(WorkloadResponseCode.WorkCancel, "Work cancel");
							break;
						case WorkloadResponseCode.WorkError:
							SendResponse(WorkloadResponseCode.WorkError,
								"Work error" + (reason == "" ? "" : ": " + reason));
							break;
						case WorkloadResponseCode.WorkExtra:
							SendResponse(WorkloadResponseCode.WorkExtra, "Work extra");
							break;
						case WorkloadResponseCode.WorkBatteryDepleted:
							SendResponse(WorkloadResponseCode.WorkBatteryDepleted, "Battery depleted");
							break;
						case WorkloadResponseCode.DeinitOK:
							SendResponse(WorkloadResponseCode.DeinitOK, "Deinit ok");
							break;
						case WorkloadResponseCode.DeinitError:
							SendResponse(WorkloadResponseCode.DeinitError,
								"Deinit Error" + (reason == "" ? "" : ": " + reason));
							break;
						default:
							break;
					}
					break;
				case WorkloadState.Exit:
					SendResponse(WorkloadResponseCode.ExitOK, "Exit OK");
					break;
				case WorkloadState.SingleInit:
					SendResponse(WorkloadResponseCode.SingleInitBegin, "Begin SingleInit");
					break;
				case WorkloadState.Init:
					SendResponse(WorkloadResponseCode.InitBegin, "Begin Init");
					break;
				case WorkloadState.Work:
					SendResponse(WorkloadResponseCode.WorkBegin, "Begin Work");
					break;
				case WorkloadState.WorkExtra:
					SendResponse(WorkloadResponseCode.WorkExtra, "Work extra");
					break;
				case WorkloadState.Deinit:
					SendResponse(WorkloadResponseCode.DeinitBegin, "Begin Deinit");
					break;
			}
			// Recorded only after the response has been sent.
			m_WorkloadState = args.State;
		}
	}
}
