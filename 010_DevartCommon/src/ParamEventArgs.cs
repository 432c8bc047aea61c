/*
 * Generic EventArgs carriers that hold one or two readonly values fixed at construction, plus a
 * cancellable one-value variant. The non-generic ParamEventArgs.From overloads build them through
 * type inference, so callers need not spell out type arguments.
 */
using System;

namespace Devart.Common
{
    public static class ParamEventArgs
    {
        public static ParamEventArgs<T> From<T>(T param)
        {
            return new ParamEventArgs<T>(param);
        }

        public static ParamEventArgs<T1, T2> From<T1, T2>(T1 param1, T2 param2)
        {
            return new ParamEventArgs<T1, T2>(param1, param2);
        }
    }

    public class ParamEventArgs<T> : EventArgs
    {
        public readonly T Param;

        public ParamEventArgs(T param)
        {
            Param = param;
        }
    }

    public class ParamEventArgs<T1, T2> : EventArgs
    {
        public readonly T1 Param1;
        public readonly T2 Param2;

        public ParamEventArgs(T1 param1, T2 param2)
        {
            Param1 = param1;
            Param2 = param2;
        }
    }
}

namespace Devart.Common
{
    /// <summary>
    /// Inherits the Cancel flag from CancelEventArgs, so a handler can both read Param and ask the
    /// code raising the event to stop.
    /// </summary>
    public class CancelParamEventArgs<T> : System.ComponentModel.CancelEventArgs
    {
        public readonly T Param;

        public CancelParamEventArgs(T param)
        {
            Param = param;
        }
    }
}
