/*
 * Tests thread-aware storage and lock classes, whose calls take a timeout in milliseconds and
 * return whether they succeeded. The lock tests rely on ownership being held per thread, so
 * OnOtherThread runs the competing call on a new thread. The shared-dictionary test clears the
 * singleton first, because its contents last for the whole process.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace RALRIZA.Common.Tests
{
    public class StoreAndLockTests
    {
        public class Item
        {
            public string Name;
        }

        private static Item Of(string name)
        {
            return new Item { Name = name };
        }

        /// <summary>Runs the call on a thread of its own, since a mutex held here would let it in.</summary>
        private static T OnOtherThread<T>(System.Func<T> call)
        {
            // The lambda writes result from the new thread, and Join finishes before it is read.
            T result = default(T);
            Thread thread = new Thread(() => result = call());
            thread.Start();
            thread.Join();
            return result;
        }

        [Fact]
        public void QueueDrainsInOrder()
        {
            SynchronizedStorageQueueT<Item> queue = new SynchronizedStorageQueueT<Item>();
            // One item and then a list are added, so the queue holds three.
            Assert.True(queue.SetData(Of("a"), 100));
            Assert.True(queue.SetData(new List<Item> { Of("b"), Of("c") }, 100));
            Assert.Equal(3, queue.CurrentSize);

            List<Item> drained = null;
            // GetData takes everything in insertion order and leaves the queue empty.
            Assert.True(queue.GetData(ref drained, 100));
            Assert.Equal(new[] { "a", "b", "c" }, drained.ConvertAll(i => i.Name));
            Assert.Equal(0, queue.CurrentSize);
            // Draining an empty queue still succeeds and gives an empty list.
            Assert.True(queue.GetData(ref drained, 100));
            Assert.Empty(drained);

            queue.SetData(Of("d"), 100);
            Assert.True(queue.Clear(100));
            Assert.Equal(0, queue.CurrentSize);
        }

        [Fact]
        public void DictionaryOverwritesReadsAndRemoves()
        {
            SynchronizedStorageDictionaryT<string, Item> store = SingletonT<SynchronizedStorageDictionaryT<string, Item>>.Instance;
            // The singleton may still hold entries from another test, so it is emptied first.
            Assert.True(store.Clear(100));
            store.SetData("k1", Of("first"), 100);
            // Writing to an existing key replaces its value, so the size stays at two.
            store.SetData("k1", Of("second"), 100);
            store.SetData("k2", Of("other"), 100);
            Assert.Equal(2, store.CurrentSize);

            Item one = null;
            Assert.True(store.GetData("k1", ref one, 100));
            Assert.Equal("second", one.Name);
            Item missing = null;
            // A missing key still returns true and a new Item whose Name is null, not a null
            // reference.
            Assert.True(store.GetData("none", ref missing, 100));
            Assert.Null(missing.Name);

            Dictionary<string, Item> all = null;
            Assert.True(store.GetData(ref all, 100));
            // The keys are expected in the order they were added.
            Assert.Equal(new[] { "k1", "k2" }, new List<string>(all.Keys));

            Assert.True(store.RemoveData("k1", 100));
            Assert.Equal(1, store.CurrentSize);
            Assert.True(store.Clear(100));
            Assert.Equal(0, store.CurrentSize);
        }

        [Fact]
        public void MuLockerExBlocksOthersUntilUnlockedUnlessDisabled()
        {
            MuLockerEx locker = new MuLockerEx();
            Assert.True(locker.Lock(100));
            // While this thread holds the lock, another thread gives up after 50 ms.
            Assert.False(OnOtherThread(() => locker.Lock(50)));
            locker.Unlock();
            Assert.True(OnOtherThread(() => { bool got = locker.Lock(50); locker.Unlock(); return got; }));

            // The constructor argument true turns locking off, so a second thread gets in while
            // the first holds the lock.
            MuLockerEx disabled = new MuLockerEx(true);
            Assert.True(disabled.Lock(100));
            Assert.True(OnOtherThread(() => disabled.Lock(50)));

            MuLockerEx forced = new MuLockerEx(false);
            Assert.True(forced.Lock(100));
            // SetLockDisableForce turns locking off even while the lock is held, which lets the
            // other thread in.
            forced.SetLockDisableForce();
            Assert.True(OnOtherThread(() => forced.Lock(50)));
        }

        [Fact]
        public void RWLockerReadersShareAndAWriterExcludes()
        {
            RWLocker locker = new RWLocker();
            Assert.True(locker.LockRead(100));
            // Readers on separate threads share the lock.
            Assert.True(OnOtherThread(() => { bool got = locker.LockRead(50); locker.Unlock(); return got; }));
            // The same thread cannot take a second read lock while it already holds one.
            Assert.False(locker.LockRead(50));
            Assert.False(OnOtherThread(() => locker.LockWrite(50)));
            locker.Unlock();

            Assert.True(locker.LockWrite(100));
            // A held write lock blocks a second write from its own thread and any reader
            // elsewhere.
            Assert.False(locker.LockWrite(50));
            Assert.False(OnOtherThread(() => locker.LockRead(50)));
            locker.Unlock();
            // The other thread releases its write lock with UnlockWrite.
            Assert.True(OnOtherThread(() => { bool got = locker.LockWrite(50); locker.UnlockWrite(); return got; }));
        }
    }
}
