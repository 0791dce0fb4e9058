/*
 * Wraps a List<T> so that reads take a shared lock and changes take an exclusive one, through Read
 * and Write, which always release the lock in finally. Enumeration hands the list and the same
 * lock to ConcurrentEnumerator.
 */
using System.Collections;

namespace Client.Infrastructure.Classes
{
    /// <summary>
    /// A list guarded by a ReaderWriterLockSlim; enumeration goes through ConcurrentEnumerator
    /// with the same lock.
    /// </summary>
    public class ConcurrentList<T> : IEnumerable<T>
    {
        private readonly List<T> _list = new();
        private readonly ReaderWriterLockSlim _lock = new();

        public int Count => Read(() => _list.Count);

        /// <summary>
        /// An index out of range throws from List, and finally still releases the lock.
        /// </summary>
        public T this[int index] => Read(() => _list[index]);

        public void Add(T item) => Write(() => _list.Add(item));

        /// <summary>
        /// Removing an item that is not in the list changes nothing, and the List result is
        /// discarded.
        /// </summary>
        public void Remove(T item) => Write(() => _list.Remove(item));

        /// <summary>
        /// Uses the default comparer, which throws InvalidOperationException when T has no
        /// comparison.
        /// </summary>
        public void Sort() => Write(() => _list.Sort());

        public IEnumerator<T> GetEnumerator() => new ConcurrentEnumerator<T>(_list, _lock);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// The lock uses the default ReaderWriterLockSlim policy, which allows no recursion, so
        /// calling Read or Write from inside a delegate throws LockRecursionException.
        /// </summary>
        private TResult Read<TResult>(Func<TResult> read)
        {
            _lock.EnterReadLock();
            try { return read(); }
            finally { _lock.ExitReadLock(); }
        }

        private void Write(Action write)
        {
            _lock.EnterWriteLock();
            try { write(); }
            finally { _lock.ExitWriteLock(); }
        }
    }
}
