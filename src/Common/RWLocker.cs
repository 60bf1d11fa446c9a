/*
 * Wraps a ReaderWriterLockSlim so that callers take read or write access with a timeout and get a
 * bool back instead of an exception. Unlock releases whichever lock the calling thread holds.
 */
using System.Threading;

namespace RALRIZA.Common
{
    public class RWLocker
    {
        private ReaderWriterLockSlim m_SynchObj = null;


        public RWLocker()
        {
            m_SynchObj = new ReaderWriterLockSlim();
        }

        public bool LockRead(int timeout)
        {
            bool locktaken = false;
            try
            {
                // Returns false on timeout. Recursive entry throws with the default recursion
                // policy; the catch releases only a lock taken by this call, so one already held
                // stays held.
                if (m_SynchObj.TryEnterReadLock(timeout))
                {
                    locktaken = true;
                }
            }
            catch
            {
                if (locktaken) UnlockRead();
            }
            return locktaken;
        }

        /// <summary>
        /// Returns false when the write lock is not obtained within timeout milliseconds. Asking
        /// while this thread already holds a lock throws inside under the default recursion policy;
        /// the exception is caught, and the method also returns false.
        /// </summary>
        public bool LockWrite(int timeout)
        {
            bool locktaken = false;
            try
            {
                if (m_SynchObj.TryEnterWriteLock(timeout))
                {
                    locktaken = true;
                }
            }
            catch
            {
                if (locktaken) UnlockWrite();
            }
            return locktaken;
        }

        /// <summary>
        /// Checks IsReadLockHeld first, so calling this on a thread that holds no read lock does
        /// nothing instead of throwing.
        /// </summary>
        public void UnlockRead()
        {
            if (m_SynchObj.IsReadLockHeld)
            {
                try
                {
                    m_SynchObj.ExitReadLock();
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
