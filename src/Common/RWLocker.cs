using System.Threading;

namespace RALRIZA.Common
{
    public class RWLocker
    {
        private ReaderWriterLockSlim m_SynchObj = null;
        private enum mode { none, read, write };
        /// <summary>
        /// A single mode field is shared by all threads, so it records the last lock taken by any
        /// thread, not necessarily the caller's.
        /// </summary>
        private mode m_Mode = mode.none;


        public RWLocker()
        {
            m_SynchObj = new ReaderWriterLockSlim();
            m_Mode = mode.none;
        }

        public bool LockRead(int timeout)
        {
            bool doProgram = false;
            try
            {
                // Returns false on timeout. Recursive entry throws with the default recursion
                // policy; the catch releases only a lock taken by this call, so one already held
                // stays held.
                if (m_SynchObj.TryEnterReadLock(timeout))
                {
                    m_Mode = mode.read;
                    doProgram = true;
                }
            }
            catch
            {
                if (doProgram) UnlockRead();
            }
            return doProgram;
        }

        public bool LockWrite(int timeout)
        {
            bool doProgram = false;
            try
            {
                if (m_SynchObj.TryEnterWriteLock(timeout))
                {
                    m_Mode = mode.write;
                    doProgram = true;
                }
            }
            catch
            {
                if (doProgram) UnlockWrite();
            }
            return doProgram;
        }

        public void UnlockRead()
        {
            // Calls from a thread that holds no read lock are ignored.
            if (m_SynchObj.IsReadLockHeld)
            {
                try
                {
                    m_SynchObj.ExitReadLock();
                    m_Mode = mode.none;
                }
                catch
                {
                }
            }
        }
        public void UnlockWrite()
        {
            if (m_SynchObj.IsWriteLockHeld)
            {
                try
                {
                    m_SynchObj.ExitWriteLock();
                    m_Mode = mode.none;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Releases the lock the calling thread holds.
        /// </summary>
        public void Unlock()
        {
            if (m_SynchObj.IsReadLockHeld)
            {
                UnlockRead();
            }
            if (m_SynchObj.IsWriteLockHeld)
            {
                UnlockWrite();
            }
        }
    }
}
