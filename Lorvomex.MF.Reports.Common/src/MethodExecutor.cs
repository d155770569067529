using System;
using System.Diagnostics;
using System.Linq;

namespace Lorvomex.MF.Reports.Common
{
    /// <summary>
    /// The services' try/catch wrapper: runs a method body, and when it throws writes the method
    /// tag, its arguments and the exception to the trace and returns the default value.
    /// </summary>
    public class MethodExecutor<TEnum> where TEnum : struct
    {
        public TResult ExecuteMethod<TResult>(Func<TResult> body, TEnum method, params object[] arguments)
        {
            try
            {
                return body();
            }
            catch (Exception exception)
            {
                WriteError(method, arguments, exception);
                return default;
            }
        }

        public void ExecuteMethod(Action body, TEnum method, params object[] arguments)
        {
            try
            {
                body();
            }
            catch (Exception exception)
            {
                WriteError(method, arguments, exception);
            }
        }

        private static void WriteError(TEnum method, object[] arguments, Exception exception)
        {
            var args = string.Join(", ", (arguments ?? new object[0]).Select(x => x?.ToString() ?? "null"));
            Trace.TraceError($"{typeof(TEnum).Name}.{method}({args}): {exception}");
        }
    }
}
