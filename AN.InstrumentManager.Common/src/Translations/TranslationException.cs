/*
 * Signals translation failures, carrying either a numeric error code or an inner exception; with
 * the second constructor, ErrorCode stays 0.
 */
using System;

namespace AN.InstrumentManager.Common.Translations
{
    public class TranslationException : Exception
    {
        public int ErrorCode { get; set; }

        public TranslationException(string message, int errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }

        public TranslationException(string message, Exception ex) : base(message, ex)
        {

        }
    }
}
