using System.Threading;

namespace RALRIZA.Common
{
    /// <summary>
    /// Mutex wrapper that a force-disable flag can bypass. The mutex has thread affinity, so Unlock
    /// must run on the thread that locked.
    /// </summary>
    public class MuLockerEx
    {
        private int _isLockDisableForce;
        private bool IsLockDisableForce
        {
            get
            {
                return (_isLockDisableForce == 0 ? false : true);
            }
        }

        // 긴급하게 모든 잠금을 해제시키고, 이후 어떤 Transaction 도 전부 무시하도록 한다.
        // System Restart가 필요하다.
        public void SetLockDisableForce()
        {
            Interlocked.Exchange(ref _isLockDisableForce, 1);
            // Releasing fails unless the calling thread owns the mutex; the exception is
            // swallowed.
            try { _dataStorageLock.ReleaseMutex(); }
            catch { }
        }

        private Mutex _dataStorageLock = null;

        #region constructor
        public MuLockerEx()
        {
            _dataStorageLock = new Mutex();
            _isLockDisableForce = 0;    // as false
        }

        public MuLockerEx(bool disabled)
            : this()
        {
            // disabled=true sets the force-disable flag, so Lock never blocks.
            _isLockDisableForce = (disabled ? 1 : 0);
        }
        #endregion

        /// <summary>
        /// lock
        /// </summary>
        public bool Lock(int lockTimeout)
        {
            bool bReturn = true;
            if (!IsLockDisableForce)
                bReturn = _dataStorageLock.WaitOne(lockTimeout);
            return bReturn;
        }

        /// <summary>
        /// unlock
        /// </summary>
        public void Unlock()
        {
            if (!IsLockDisableForce)
            {
                try { _dataStorageLock.ReleaseMutex(); }
                catch { }
            }
        }
    }
}
