using System;
using System.Diagnostics;

namespace Belvador
{
    public static class RendaDex
    {
        /// <summary>
        /// Logs an exception thrown by an event handler, with the type of the object that raised
        /// the event, to System.Diagnostics.Trace.
        /// </summary>
        public static void WriteExceptionToLog(object sender, Exception ex)
        {
            Trace.WriteLine(string.Format("{0}: {1}", sender == null ? "null" : sender.GetType().FullName, ex));
        }
    }
}
