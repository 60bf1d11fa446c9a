/*
 * Holds a manual-reset stop signal that callers set, reset and poll, either with a timeout or
 * through the console, and can run one registered stop callback when a stop is forced.
 */
using System;
using System.Threading;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;

namespace RALRIZA.Common
{
    public sealed class StopProcessHandler : CriticalFinalizerObject
    {
        public delegate void StopRoutineEvent();
        private StopRoutineEvent _stopRoutine = null;
        public StopRoutineEvent OnStopRoutine
        {
            // Only an assignment made while no callback is held takes effect, so the first
            // callback registered cannot be replaced.
            set { if (null == _stopRoutine)_stopRoutine = value; }
        }
        private void InvokeOnStopRoutineEvent()
        {
            if (null != _stopRoutine)
            {
                // Exceptions from the callback are swallowed, so a failing callback does not reach
                // the caller.
                try { _stopRoutine(); }
                catch { }
            }
        }

        private EventWaitHandle _stopProcess = null;


        private StopProcessHandler()
        {
            // Manual reset means that once the signal is set, it stays set for every waiter until
            // ResetStopProcess runs.
            _stopProcess = new EventWaitHandle(false, EventResetMode.ManualReset, "");
        }

        public void SetStopProcess()
        {
            _stopProcess.Set();
        }


        public void ForceStopProcess()
        {
            // The signal is set before the callback runs, so the callback and any poller already
            // see the stopped state.
            SetStopProcess();
            InvokeOnStopRoutineEvent();
        }

        public void ResetStopProcess()
        {
            _stopProcess.Reset();
        }

        public bool IsStopProcess(int Timeout)
        {
            return _stopProcess.WaitOne(Timeout, true);
        }

        public bool WaitStopProcess()
        {
            try
            {
                // Console errors are swallowed, so without a usable console only the signal itself
                // is checked; a key with character 27 sets the signal.
                if (Console.KeyAvailable)
                {
                    if (27 == Console.ReadKey(true).KeyChar)
                        SetStopProcess();
                }
            }
            catch
            {
            }
            return IsStopProcess(0);
        }
    }
}
