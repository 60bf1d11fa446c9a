/*
 * Runs a subclass's Process method in a loop on one background thread. Start creates the thread,
 * and Svc calls Prologue once, then Process repeatedly until the stop event is set, then Epilogue
 * once. Stop sets that event, clears any suspend and joins the thread, so it returns only after
 * Epilogue has run. Two ManualResetEvents carry the control state, and subclasses use
 * IsStoped(timeout) as a sleep that ends early when stopping.
 */
using System;
using System.Linq;

namespace RALRIZA.Common
{
    public abstract class ThreadBase
    {
        // for System.Threading;
        private System.Threading.Thread                 _instanceThread = null;
        private System.Threading.ManualResetEvent       _eventStop;               // 생성자 코드에서 Non-Signal 상태로 생성됨.
        private System.Threading.ManualResetEvent       _eventSuspend;            // 생성자 코드에서 Non-Signal 상태로 생성됨.
        private object                                  _params = null;

        public bool IsThreadAllocated { get { return !(null == _instanceThread); } }

        #region Constructor & Destructor
        public ThreadBase()
        {
            _eventStop = new System.Threading.ManualResetEvent(false);
            _eventSuspend = new System.Threading.ManualResetEvent(false);
        }
        #endregion
        // 외부 제어 명령
        public virtual void Start(object parameters)
        {
            // Checked once without and once with the Monitor on this instance, so concurrent
            // callers create at most one thread; a call made while a thread exists does nothing.
            if (null == _instanceThread)
            {
                bool locktaken = false;
                try
                {
                    System.Threading.Monitor.Enter(this, ref locktaken);
                    if (null == _instanceThread)
                    {
                        // The stop event is reset so that a thread started after Stop does not see
                        // the old stop at once.
                        _eventStop.Reset();
                        System.Threading.Interlocked.Exchange(ref _instanceThread, new System.Threading.Thread(Svc));
                        _instanceThread.IsBackground = true;
                        _instanceThread.Start(parameters);
                    }
                }
                finally { if (locktaken)System.Threading.Monitor.Exit(this); }
            }
        }
        public virtual void Stop()
        {
            if (false == (null == _instanceThread))
            {
                bool locktaken = false;
                try
                {
                    System.Threading.Monitor.Enter(this, ref locktaken);
                    if (false == (null == _instanceThread))
                    {
                        _eventStop.Set();
                        if (_eventSuspend.WaitOne(0,true)) _eventSuspend.Reset(); // 일시정지 풀어주기 (Deadlock 방지)
                        // Join also waits for Epilogue. Stop must not be called from the worker
                        // thread itself, since Join would then wait on the calling thread.
                        _instanceThread.Join();      // user tread join()
                        _instanceThread = null;
                        System.Threading.Interlocked.Exchange(ref _instanceThread, null);
                    }
                }
                finally { if (locktaken)System.Threading.Monitor.Exit(this); }
            }
        }
        /// <summary>
        /// Suspend pauses only between passes: a Process call already running finishes, and the
        /// loop then polls every 100 ms until Resume or Stop is called.
        /// </summary>
        public virtual void Suspend()
        {
            _eventSuspend.Set();
        }
        public bool IsSuspend()
        {
            return _eventSuspend.WaitOne(0,true);           //  non- blocking state entry
        }
        public virtual void Resume()
        {
            _eventSuspend.Reset();
        }

        // job abstract queue
        protected abstract bool Process( object param);
        protected virtual void Epilogue() { }
        protected virtual bool Prologue(object param) { return true; }

        // state
        public bool IsStoped()      // non-blocking state check
        {
            return _eventStop.WaitOne(0,true);
        }
        /// <summary>
        /// Waits up to Timeout milliseconds and returns true at once when Stop is set, so a worker
        /// can pause without delaying shutdown.
        /// </summary>
        public bool IsStoped( int Timeout)
        {
            return _eventStop.WaitOne(Timeout);
        }

        /// <summary>
        /// When set to a non-null value, Svc passes it to Process in place of the Start argument,
        /// from the next pass on.
        /// </summary>
        protected object ChangeParameters
        {
            get
            {
                return _params;
            }
            set
            {
                _params = value;
            }
        }

        protected void ForceStop()
        { _eventStop.Set(); }

        /// <summary>
        /// thread main funtion for start()
        /// </summary>
        protected virtual void Svc(object param)
        {
            bool bReturn = true;
            try {bReturn = Prologue(param);}
                catch {bReturn = false;}
            // When Prologue returns false or throws, Process never runs, but Epilogue still does.
            if (bReturn)
            {
                while (!_eventStop.WaitOne(0))
                {
                    if (_eventSuspend.WaitOne(0))
                    {
                        _eventStop.WaitOne(100);
                    }
                    else
                    {
                        // An exception from Process is swallowed and leaves bReturn as it was. A
                        // false result sets the stop event, which ends the loop but leaves the
                        // thread field set until Stop is called, so Start does nothing in the
                        // meantime.
                        try {bReturn = this.Process(null == _params ? param : _params);}
                        catch (Exception){}
                        if (false == bReturn) _eventStop.Set();
                    }
                }
            }
            try {Epilogue();}
                catch {}
        }
    }
}
