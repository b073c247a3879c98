// Stand-in for the product's logging and foundation library (PRIRETIA.ACE.LOG.Foundation),
// which can't be had here: only the members that PCKGHLP calls.
using System;

namespace PRIRETIA.ACE.LOG.Foundation
{
    public static class LogMessages
    {
        /// <summary>
        /// Writes the message to standard error and throws an exception that carries it.
        /// </summary>
        public static void ReportErrorAndThrowException(string message)
        {
            Console.Error.WriteLine("Error: " + message);
            throw new ApplicationException(message);
        }

        /// <summary>
        /// Writes the exception to standard error.
        /// </summary>
        public static void Exception(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }
}
