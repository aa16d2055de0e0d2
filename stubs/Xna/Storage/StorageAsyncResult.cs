// Part of the stand-in for XNA's storage (Microsoft.Xna.Framework.Storage): the result of a
// storage call, which completes at once.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    internal class StorageAsyncResult : IAsyncResult
    {
        private ManualResetEvent _waitHandle;

        public object AsyncState { get; private set; }

        /// <summary>
        /// What the call produced (a StorageDevice or a StorageContainer).
        /// </summary>
        public object Result { get; private set; }

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        public bool IsCompleted
        {
            get { return true; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (_waitHandle == null)
                {
                    _waitHandle = new ManualResetEvent(true);
                }
                return _waitHandle;
            }
        }

        /// <summary>
        /// Completes with the result and runs the callback, if any.
        /// </summary>
        public static IAsyncResult Complete(object result, AsyncCallback callback, object state)
        {
            StorageAsyncResult asyncResult = new StorageAsyncResult { Result = result, AsyncState = state };
            if (callback != null)
            {
                callback(asyncResult);
            }
            return asyncResult;
        }
    }
}
