/*
 * Runs caller delegates inside try/catch and turns any exception either into a chosen exception
 * type or into a failure callback. The two Capture methods rethrow as a TException built by
 * reflection. Watch never rethrows.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace MidaZa.Domain.Helpers
{
    public static class ExceptionHelper
    {
        public static TResult CaptureAnyFailureAs<TException, TResult>(Func<TResult> watchFunc, string exMessage = "Unexpected failure")
            where TException : Exception
        {
            try
            {
                return watchFunc.Invoke();
            }
            catch (Exception ex)
            {
                // Activator needs a public TException constructor taking (string, Exception).
                // Without one it throws MissingMethodException instead of the wrapped error. The
                // caught exception becomes the inner exception.
                throw (Exception)Activator.CreateInstance(typeof(TException), exMessage, ex);
            }
        }

        public static async Task<TResult> CaptureAsyncAnyFailureAs<TException, TResult>(Func<Task<TResult>> watchFunc, string exMessage = "Unexpected failure")
            where TException : Exception
        {
            try
            {
                // Awaiting inside the try means a fault in the returned task is wrapped too, not
                // only an exception thrown before the task is returned.
                return await watchFunc.Invoke();
            }
            catch (Exception ex)
            {
                throw (Exception)Activator.CreateInstance(typeof(TException), exMessage, ex);
            }
        }

        public static void Watch(Action watchOn, Action<string, Exception> onFailure)
        {
            try
            {
                watchOn.Invoke();
            }
            catch (Exception ex)
            {
                // A null onFailure drops the error silently. If onFailure itself throws, only the
                // original exception is traced, and nothing propagates to the caller.
                try
                {
                    onFailure?.Invoke("Unexpected failure", ex);
                }
                catch (Exception)
                {
                    // Se o próprio tratamento de falha falhar, apenas registra a falha original.
                    Trace.TraceError(ex.ToString());
                }
            }
        }
    }
}
