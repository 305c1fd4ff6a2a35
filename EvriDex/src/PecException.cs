/*
 * Two message-only exception types; the second derives from the first, so catching PecException
 * catches both.
 */
using System;

namespace EvriDex
{
    public class PecException : Exception
    {
        public PecException(string msg) : base(msg) { }
    }

    public class PecControlPorpertyNotImplemented : PecException
    {
        public PecControlPorpertyNotImplemented(string msg) : base(msg) { }
    }

}
