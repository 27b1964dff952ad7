/*
 * Wraps an underlying exception as the inner cause, with a message.
 */
using System;

namespace FenvaVia.ExportMethods.Exceptions
{
    class TomTomRiderException : Exception
    {
        public TomTomRiderException(String s, Exception e) : base(s, e)
        {

        }
    }
}
