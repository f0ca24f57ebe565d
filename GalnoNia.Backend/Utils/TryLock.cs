/*
 * Takes a Monitor lock on an object without blocking and releases it on Dispose, so it can be used
 * with a using block.
 */
using System;
using System.Threading;

namespace GalnoNia.Backend.Utils
{
    public class TryLock : IDisposable
    {
        object locked;

        public bool LockAcquired { get; private set; }

        public TryLock(object obj)
        {
            // TryEnter returns at once; when the lock is busy, LockAcquired stays false and the
            // caller should skip the guarded work.
            if (Monitor.TryEnter(obj))
            {
                LockAcquired = true;
                locked = obj;
            }
        }

        public void Dispose()
        {
            if (LockAcquired)
            {
                // Monitor.Exit must run on the thread that acquired the lock. Resetting the fields
                // afterwards makes a second Dispose do nothing.
                Monitor.Exit(locked);

                locked = null;
                LockAcquired = false;
            }
        }
    }
}
