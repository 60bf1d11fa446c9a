/*
 * Keeps a key-to-record map behind one mutex, so every clear, write, read and remove first waits
 * for the lock up to a caller-given timeout and returns false if it never gets the lock. Clears,
 * writes and removes can retry that wait several times, while reads try only once. CurrentSize is
 * set from the map's count after each change, or to zero on a clear.
 */
using System.Collections.Generic;
using System.Threading;


namespace RALRIZA.Common
{
    /// <summary>
    /// 논리 저장소
    /// </summary>
    public class SynchronizedStorageDictionaryT<U, T> where T : new()
    {
        /// <summary>
        /// 현재 저장 건수
        /// </summary>
        public long CurrentSize { get; private set; }

        /// <summary>
        /// A mutex is owned by the thread that acquires it, so each method releases it in a finally
        /// block on that same thread.
        /// </summary>
        private Mutex _dataStorageLock = null;
        private Dictionary<U, T> _dataStorage = null;

        /// <summary>
        /// Starts with an empty map, a size of zero and a mutex that no thread owns.
        /// </summary>
        private SynchronizedStorageDictionaryT()
        {
            _dataStorageLock = new Mutex();
            _dataStorage = new Dictionary<U, T>();
            CurrentSize = 0;
        }

        /// <summary>
        /// 초기화
        /// </summary>
        /// <param name="lockTimeout"></param>
        /// <returns></returns>
        public bool Clear(int lockTimeout)
        {
            return Clear(lockTimeout, 1);
        }
        /// <summary>
        /// 초기화
        /// </summary>
        /// <param name="lockTimeout"></param>
        /// <param name="Times">재시도횟수</param>
        /// <returns></returns>
        public bool Clear(int lockTimeout, int Times)
        {
            bool ret = false;
            // Each pass waits up to lockTimeout ms, and the loop ends at the first success. With
            // Times 3 and lockTimeout 100, a caller can wait about 300 ms before getting false.
            // With Times 0 the method returns false without waiting.
            for (int i = 0; i < Times; i++)
            {
                if (_dataStorageLock.WaitOne(lockTimeout, true))
                {
                    try
                    {
                        _dataStorage.Clear();
                        CurrentSize = 0;
                        ret = true;
                        // A break inside try still runs the finally block, so the mutex is
                        // released before the loop is left.
                        break;
                    }
                    finally
                    {
                        _dataStorageLock.ReleaseMutex();
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 데이터 저장
        /// </summary>
        /// <param name="record">데이터</param>
        /// <param name="lockTimeout">대기시간(ms)</param>
        /// <returns>성공시 true, 실패시 false</returns>
        public bool SetData(U key, T record, int lockTImeout)
        {
            return SetData(key, record, lockTImeout, 1);
        }

        /// <summary>
        /// 데이터 저장
        /// </summary>
        /// <param name="record">데이터</param>
        /// <param name="lockTimeout">대기시간(ms)</param>
        /// <returns>성공시 true, 실패시 false</returns>
        public bool SetData(U key, T record, int lockTimeout, int Times)
        {
            bool ret = false;
            for (int i = 0; i < Times; i++)
            {
                //잠금
                if (_dataStorageLock.WaitOne(lockTimeout, true))
                {
                    try
                    { 
                        // The indexer adds or overwrites, so storing key A twice leaves one entry
                        // and CurrentSize 1; a null key makes the dictionary throw, and the
                        // finally block still releases the mutex.
                        _dataStorage[key] = record;
                        CurrentSize = _dataStorage.Count;
                        ret = true;
                    }
                    finally
                    {
                        _dataStorageLock.ReleaseMutex();
                    }
                    // One locked attempt is enough, and only a timed-out wait leads to another
                    // pass.
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// 데이터 읽음(전체)
        /// </summary>
        /// <param name="outRecords">출력데이터</param>
        /// <param name="lockTimeout">대기시간(ms)</param>
        /// <returns>성공시 true, 실패시 false</returns>
        public bool GetData(ref Dictionary<U, T> outRecords, int lockTimeout)
        {
            bool ret = false;
            if (null == outRecords) outRecords = new Dictionary<U,T>();
            // The output is emptied before waiting, so on a lock timeout the caller gets false and
            // an empty dictionary instead of old contents.
            outRecords.Clear();
            if (_dataStorageLock.WaitOne(lockTimeout, true))
            {
                try
                {
                    // Entries are copied into the caller's dictionary; when T is a reference type,
                    // the records themselves are shared, not cloned.
                    foreach (KeyValuePair<U, T> i in _dataStorage)
                    {
                        outRecords[i.Key] = i.Value;
                    }
                    ret = true;
                }
                finally
                {
                    _dataStorageLock.ReleaseMutex();
                }
            }
            return ret;
        }
        /// <summary>
        /// 데이터 읽음(1개)
        /// </summary>
        /// <param name="outRecord">출력데이터</param>
        /// <param name="lockTimeout">대기시간(ms)</param>
        /// <returns>성공시 true, 실패시 false</returns>
        public bool GetData(U key, ref T outRecord, int lockTimeout)
        {
            bool ret = false;
            // For a value type T this null test is never true, so the caller's own value stays as
            // the default.
            if (null == outRecord) outRecord = new T();
            if (_dataStorageLock.WaitOne(lockTimeout, true))
            {
                try
                {
                    // A missing key still gives true and leaves outRecord as it was, so true means
                    // the lock was taken, not that the key exists.
                    if(_dataStorage.ContainsKey(key))
                        outRecord = _dataStorage[key];
                    ret = true;
                }
                finally
                {
                    _dataStorageLock.ReleaseMutex(); 
                }
            }
            return ret;
        }
        /// <summary>
        /// 데이터 삭제(1개)
        /// </summary>
        /// <param name="key">데이터번호</param>
        /// <param name="lockTimeout">대기시간(ms)</param>
        /// <returns>성공시 true, 실패시 false</returns>
        public bool RemoveData(U key, int lockTimeout)
        {
            return RemoveData(key, lockTimeout, 1);
        }

        /// <summary>
        /// 데이터 삭제(1개)
        /// </summary>
        /// <param name="key">데이터번호</param>
        /// <param name="lockTimeout">대기시간(ms)</param>
        /// <returns>성공시 true, 실패시 false</returns>
        public bool RemoveData(U key, int lockTimeout, int Times)
        {
            bool ret = false;
            for (int i = 0; i < Times; i++)
            {
                //잠금
                if (_dataStorageLock.WaitOne(lockTimeout, true))
                {
                    try
                    {
                        // Removing an absent key is not an error: the method still returns true,
                        // and CurrentSize is refreshed from the count.
                        if (_dataStorage.ContainsKey(key))
                        {
                            _dataStorage.Remove(key);
                        }
                        CurrentSize = _dataStorage.Count;
                        ret = true;
                    }
                    finally
                    {
                        _dataStorageLock.ReleaseMutex();
                    }
                    break;
                }
            }
            return ret;
        }


    }    
}
