/*
 * Buffers records in a list behind a MuLockerEx lock, so producers can append single records or
 * batches and a consumer drains everything at once, in arrival order. Each operation first takes
 * the lock with a caller timeout and returns false if that fails; appends and clears can retry the
 * wait. The size counter follows every append, clear and drain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;


namespace RALRIZA.Common
{
    /// <summary>
    /// 논리 저장소
    /// </summary>
    public class SynchronizedStorageQueueT<T> where T : new()
    {
        /// <summary>
        /// This value changes only through Interlocked calls made while the lock is held, and the
        /// getter reads it without locking.
        /// </summary>
        private long _currentSize;

        public long CurrentSize
        {
            get
            {
                return _currentSize;
            }
        }

        /// <summary>
        /// Forwards straight to the lock object, and that object decides what the call changes.
        /// </summary>
        public void SetLockDisableForce()
        {
            _dataStorageLock.SetLockDisableForce();
        }

        private MuLockerEx _dataStorageLock = null;
        private List<T> _dataStorage = null;

        /// <summary>
        /// Starts with an empty list and a size of zero.
        /// </summary>
        public SynchronizedStorageQueueT()
        {
            _dataStorageLock = new MuLockerEx();
            _dataStorage = new List<T>();
            _currentSize = 0;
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
            // Up to Times waits of lockTimeout ms each, stopping at the first lock that is taken.
            // With Times 0, false is returned at once.
            for (int i = 0; i < Times; i++)
            {
                if (_dataStorageLock.Lock(lockTimeout))
                {
                    try
                    {
                        _dataStorage.Clear();
                        Interlocked.Exchange(ref _currentSize, 0);
                        ret = true;
                        // A break inside try still runs the finally block, so Unlock happens
                        // before the loop is left.
                        break;
                    }
                    finally
                    {
                        _dataStorageLock.Unlock();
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
        public bool SetData(T record, int lockTImeout)
        {
            return SetData(record, lockTImeout, 1);
        }

        /// <summary>
        /// 데이터 저장
        /// </summary>
        /// <param name="record">데이터</param>
        /// <param name="lockTimeout">대기시간(ms)</param>
        /// <returns>성공시 true, 실패시 false</returns>
        public bool SetData(T record, int lockTimeout, int Times)
        {
            bool ret = false;
            for (int i = 0; i < Times; i++)
            {
                //잠금
                if (_dataStorageLock.Lock(lockTimeout))
                {
                    try
                    {
                        // Records are appended at the end, so GetData later returns them in the
                        // order they were stored.
                        _dataStorage.Add(record);
                        Interlocked.Increment(ref _currentSize);
                        ret = true;
                    }
                    finally
                    {
                        _dataStorageLock.Unlock();
                    }
                    // One locked attempt is enough, and only a failed Lock leads to another pass.
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// 데이터 저장(여러건)
        /// </summary>
        /// <param name="records">데이터</param>
        /// <param name="lockTimeout">대기시간(ms)</param>
        /// <returns>성공시 true, 실패시 false</returns>
        public bool SetData(List<T> records, int lockTimeout)
        {
            return SetData(records, lockTimeout, 1);
        }

        /// <summary>
        /// 데이터 저장
        /// </summary>
        /// <param name="records">데이터</param>
        /// <param name="lockTimeout">대기시간(ms)</param>
        /// <returns>성공시 true, 실패시 false</returns>
        public bool SetData(List<T> records, int lockTimeout, int Times)
        {
            bool ret = false;
            for (int i = 0; i < Times; i++)
            {
                //잠금
                if (_dataStorageLock.Lock(lockTimeout))
                {
                    try
                    {
                        // A null list makes AddRange throw before the size changes. Otherwise the
                        // size grows by the batch count, so a batch of 3 added to a size of 2
                        // gives CurrentSize 5.
                        _dataStorage.AddRange(records);
                        Interlocked.Add(ref _currentSize, records.Count);
                        ret = true;
                    }
                    finally
                    {
                        // In this class, only this overload swallows errors from Unlock, so the
                        // method still returns its result after a failed release.
                        try { _dataStorageLock.Unlock(); }
                        catch { }
                    }
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// 데이터 읽음(전체)
        /// </summary>
        /// <param name="outRecords">출력데이터</param>
        /// <returns>성공시 true, 실패시 false</returns>
        public bool GetData(ref List<T> outRecords, int lockTimeout)
        {
            bool ret = false;
            if (null == outRecords) outRecords = new List<T>();
            // The output is emptied before waiting, so a lock timeout returns false with an empty
            // list.
            outRecords.Clear();
            if (_dataStorageLock.Lock(lockTimeout))
            {
                try
                {
                    // The copy and the clear happen in one Lock/Unlock pair shared with the
                    // appends, so a record is not dropped between them as long as the lock
                    // excludes other holders.
                    outRecords.AddRange(_dataStorage);
                    _dataStorage.Clear();
                    // After each successful drain the size drops to zero; for example, 5 stored
                    // records come back as a list of 5 and CurrentSize becomes 0.
                    Interlocked.Exchange(ref _currentSize, 0);
                    ret = true;
                }
                finally
                {
                    _dataStorageLock.Unlock();
                }
            }
            return ret;
        }

    }    
}
