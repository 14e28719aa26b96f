/*
 * Tracing contract with messages at three severities, plus function-scope tracing by reflection
 * method or by name that returns a disposable.
 */
using System;
using System.Reflection;

namespace Welvidor.RevitAPI.Diagnostics
{
    public interface ITraceProvider
    {
        void Trace(String message);

        void TraceWarning(String message);

        void TraceError(String message);

        IDisposable TraceFunc(MethodBase func);

        IDisposable TraceFunc(String funcName);
    }
}
