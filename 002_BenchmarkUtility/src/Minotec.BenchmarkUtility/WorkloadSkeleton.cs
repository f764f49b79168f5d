/*
 * Drives a workload's content through its phases on background threads and reports every state
 * change. The public SingleInit, Init, Work and Deinit methods set the matching state, which
 * raises StateChanged and resets IdleEvent, and then queue an Async method on the thread pool.
 * That method checks the state is still the expected one and runs the content call. It maps the
 * result to a response code and sets the state back to Idle, which raises StateChanged again so a
 * listener can read the outcome through GetLastError. IdleEvent and WorkExtraEvent mirror the
 * state so callers can block until the workload is idle or enters work extra.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Minotec.BenchmarkUtility
{
    /// <summary>
    /// Carries the new state to StateChanged listeners.
    /// </summary>
    public class WorkloadStateChangedArgs : EventArgs
    {
        private WorkloadState m_State;
        
        public WorkloadStateChangedArgs(WorkloadState state)
        {
            m_State = state;
        }

        public WorkloadState State 
        {
            get {return m_State;} 
            set {m_State = value;} 
        }
    }
    
    internal class WorkloadSkeleton : IWorkload
    {
        private IWorkloadContent m_WorkloadContent;

        /// <summary>
        /// Starts signalled, so WaitForIdle returns at once before any phase has begun.
        /// </summary>
        public EventWaitHandle IdleEvent = new EventWaitHandle(true, EventResetMode.ManualReset);
        public EventWaitHandle WorkExtraEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

        /// <summary>
        /// Volatile because it is written on thread pool threads and read on the caller's thread.
        /// </summary>
        private volatile WorkloadState m_State;
       private WorkloadStateChangedHandler _stateChanged;

        /// <summary>
        /// Holds the text of the last caught exception until GetLastError(out) reads and clears it.
        /// </summary>
        private volatile string m_LastResponse = "";
        private  WorkloadResponseCode m_LastResponseCode;

        public WorkloadSkeleton(IWorkloadContent workloadContent)
        {
            m_WorkloadContent = workloadContent;
            // The content raises EnterWorkExtra, which moves the state to WorkExtra.
            m_WorkloadContent.EnterWorkExtra += OnEnterWorkExtra;
        }
        
        public WorkloadState State
        {
            get { return m_State; }
            set
            {
                bool call = false;

                //No action can bring us away from exit state
                if (m_State != WorkloadState.Exit)
                {
                    m_State = value;
                    call = true;
                }

                // Listeners are called with the new state even when it equals the old one. Once
                // the state is Exit, no event is raised.
                if (call && _stateChanged != null)
                {
                    _stateChanged(this, new WorkloadStateChangedArgs(m_State));
                }

                // The wait handles follow the state after every assignment, including ignored ones
                // in Exit, where IdleEvent stays set.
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
            }
        }

        /// <summary>
        /// Handlers are combined in a lock-free loop. Each attempt builds a new delegate from the
        /// current list and stores it only if no other thread changed the field in between;
        /// otherwise it retries with the newer list.
        /// </summary>
        public event WorkloadStateChangedHandler StateChanged
        {
            add
            {
                WorkloadStateChangedHandler sc = _stateChanged;
                WorkloadStateChangedHandler newEv;

                do
                {
                    newEv = sc;
                    WorkloadStateChangedHandler newEvCopy = (WorkloadStateChangedHandler)Delegate.Combine(newEv, value);
                    sc = Interlocked.CompareExchange(ref _stateChanged, newEvCopy, newEv);

                } while (sc != newEv);
            }
            remove
            {
                WorkloadStateChangedHandler sc = _stateChanged;
                WorkloadStateChangedHandler newEv;

                do
                {
                    newEv = sc;
                    WorkloadStateChangedHandler newEvCopy = (WorkloadStateChangedHandler)Delegate.Remove(newEv, value);
                    sc = Interlocked.CompareExchange(ref _stateChanged, newEvCopy, newEv);

                } while (sc != newEv);
            }
        }

        public bool WaitForIdle(int timeout)
        {
            return IdleEvent.WaitOne(timeout);
        }

        public bool WaitForWorkExtra(int timeout)
        {
            return WorkExtraEvent.WaitOne(timeout);
        }

        public WorkloadResponseCode GetLastError()
        {
            return m_LastResponseCode;
        }

        public WorkloadResponseCode GetLastError(out string errorMessage)
        {
            errorMessage = m_LastResponse;
            // Clears the message so that a later phase ending without an exception does not repeat
            // an old error. The code itself is kept.
            m_LastResponse = "";
            return m_LastResponseCode;
        }

        public string Settings
        {
            set
            {
                // The settings string is parsed as XML by a parser from the factory before the
                // content receives it.
                ISettingsParser parser = BenchmarkUtilityFactory.CreateSettingsParser();
                parser.SetXml(value);
                m_WorkloadContent.Settings(parser);
            }
        }

        public string Results
        {
            get { return m_WorkloadContent.Results(); }
        }

        #region Asynchronous work methods

        private void AsyncSingleInit(object stateInfo)
        {
            // The state may change between queuing and running, for example to WorkExtra or Exit.
            // The phase then does not run and reports an error.
            if (State == WorkloadState.SingleInit)
            {
                // Starts as Error, so an exception from the content is reported as SingleInitError
                // with its text in m_LastResponse.
                WorkloadContentResult result = WorkloadContentResult.Error;
                try
                {
                    result = m_WorkloadContent.SingleInit();
                }
                catch (Exception e)
                {
                    m_LastResponse = e.ToString();
                }

                switch (result)
                {
                    case WorkloadContentResult.OK:
                        m_LastResponseCode = WorkloadResponseCode.SingleInitOK;
                        break;
                    case WorkloadContentResult.Cancel:
                        m_LastResponseCode = WorkloadResponseCode.SingleInitCancel;
                        break;
                    case WorkloadContentResult.Error:
                        m_LastResponseCode = WorkloadResponseCode.SingleInitError;
                        break;
                }
            }
            else
            {
                m_LastResponseCode = WorkloadResponseCode.SingleInitError;
            }

            // The code must be stored before this line, since setting Idle makes listeners read it
            // at once.
            State = WorkloadState.Idle;
        }

        private void AsyncInit(object stateInfo)
        {
            if (State == WorkloadState.Init)
            {
                WorkloadContentResult result = WorkloadContentResult.Error;
                try
                {
                    result = m_WorkloadContent.Init();
                }
                catch (Exception e)
                {
                    m_LastResponse = e.ToString();
                }

                switch (result)
                {
                    case WorkloadContentResult.OK:
                        m_LastResponseCode = WorkloadResponseCode.InitOK;
                        break;
                    case WorkloadContentResult.Cancel:
                        m_LastResponseCode = WorkloadResponseCode.InitCancel;
                        break;
                    case WorkloadContentResult.Error:
                        m_LastResponseCode = WorkloadResponseCode.InitError;
                        break;
                }
            }
            else
            {
                m_LastResponseCode = WorkloadResponseCode.InitError;
            }

            State = WorkloadState.Idle;
        }

        private void AsyncWork(object stateInfo)
        {

            if (State == WorkloadState.Work)
            {
                WorkloadContentResult result = WorkloadContentResult.Error;
                try
                {
                    result = m_WorkloadContent.Work();
                }
                catch (Exception e)
                {
                    m_LastResponse = e.ToString();
                }

                switch (result)
                {
                    case WorkloadContentResult.OK:
                        m_LastResponseCode = WorkloadResponseCode.WorkOK;
                        break;
                    case WorkloadContentResult.Cancel:
                        m_LastResponseCode = WorkloadResponseCode.WorkCancel;
                        break;
                    case WorkloadContentResult.Error:
                        m_LastResponseCode = WorkloadResponseCode.WorkError;
                        break;
                    // Only the work phase maps BatteryDepleted. Content returning it makes the
                    // broker send the "Battery depleted" line on the return to Idle.
                    case WorkloadContentResult.BatteryDepleted:
                        m_LastResponseCode = WorkloadResponseCode.WorkBatteryDepleted;
                        break;
                }
            }
            else
            {
                m_LastResponseCode = WorkloadResponseCode.WorkError;
            }

            State = WorkloadState.Idle;
        }

        private void AsyncDeinit(object stateInfo)
        {
            if (State == WorkloadState.Deinit)
            {
                // Deinit reports success as a bool, so both false and an exception become
                // DeinitError.
                bool result = false;

                try
                {
                    result = m_WorkloadContent.Deinit();
                }
                catch (Exception e)
                {
                    m_LastResponse = e.ToString();
                }

                if (result)
                {
                    m_LastResponseCode = WorkloadResponseCode.DeinitOK;
                }
                else
                {
                    m_LastResponseCode = WorkloadResponseCode.DeinitError;
                }
            }
            else
            {
                m_LastResponseCode = WorkloadResponseCode.DeinitError;
            }

            State = WorkloadState.Idle;
        }

        //Asynchronous methods
        public void SingleInit() 
        {
            // The state is set before queuing so that AsyncSingleInit finds it and the Begin event
            // goes out before the outcome event.
            State = WorkloadState.SingleInit;
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(AsyncSingleInit));
        }

        public void Init() 
        {
            State = WorkloadState.Init;
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(AsyncInit));
        }

        public void Work()
        {
            State = WorkloadState.Work;
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(AsyncWork));
        }
        

        public void Finish()
        {
            // Finish, Cancel and CleanUp pass straight to the content on the caller's thread and
            // do not change the state.
            m_WorkloadContent.Finish();
        }

        public void Deinit() 
        {
            State = WorkloadState.Deinit;
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(AsyncDeinit));
        }

        #endregion

        public void Cancel()
        {
            m_WorkloadContent.Cancel();
        }

        public void CleanUp()
        {
            m_WorkloadContent.Cleanup();
        }

        public void OnEnterWorkExtra(Object sender, EventArgs args)
        {
            // Raises StateChanged with WorkExtra and sets WorkExtraEvent. The running AsyncWork
            // later sets Idle when Work returns.
            State = WorkloadState.WorkExtra;
        }
    }
}
