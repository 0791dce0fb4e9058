/*
 * Wraps a sequence's enumerator so that each move, reset and read of the current item runs under a
 * read lock on a ReaderWriterLockSlim that the caller supplies and shares. Many readers can step
 * at once, while a writer holding the write lock on the same instance blocks them. The lock is
 * held only for one call, not across the whole enumeration.
 */
using System.Collections;

namespace Client.Infrastructure.Classes
{
    public class ConcurrentEnumerator<T> : IEnumerator<T>
    {
        private readonly IEnumerator<T> _inner;
        private readonly ReaderWriterLockSlim _lock;

        public ConcurrentEnumerator(IEnumerable<T> inner, ReaderWriterLockSlim @lock)
        {
            // The inner enumerator is created here, outside the lock, so it is built when the
            // wrapper is constructed rather than on the first MoveNext.
            _inner = inner.GetEnumerator();
            _lock = @lock;
        }

        public void Dispose()
        {
        }

        public bool MoveNext()
        {
            var more = false;
            _lock.EnterReadLock();
            try
            {
                // The result is read inside the try so the read lock is released in the finally
                // even if the inner MoveNext throws.
                more = _inner.MoveNext();
            }
            finally
            {
                _lock.ExitReadLock();
            }
            return more;
        }

        public void Reset()
        {
            _lock.EnterReadLock();
            try
            {
                _inner.Reset();
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        public T Current
        {
            get
            {
                var current = default(T);
                _lock.EnterReadLock();
                try
                {
                    current = _inner.Current;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
                return current;
            }
        }

        /// <summary>
        /// Non-generic access takes the same locked read; a value-type T is boxed when it is
        /// returned as object.
        /// </summary>
        object IEnumerator.Current
        {
            get
            {
                var current = default(T);
                _lock.EnterReadLock();
                try
                {
                    current = _inner.Current;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
                return current;
            }
        }
    }
}
