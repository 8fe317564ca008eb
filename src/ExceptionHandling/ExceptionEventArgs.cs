/*
 * Carries the exception passed to UnhandledExceptionThrown subscribers.
 */
using System;

namespace Evberen.XO.Utility.ExceptionHandling
{
    public class ExceptionEventArgs: EventArgs
    {
        public Exception Exception;
    }
}
