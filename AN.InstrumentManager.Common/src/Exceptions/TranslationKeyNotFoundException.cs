/*
 * Takes the missing key and embeds it, quoted, in a fixed English message.
 */
using System;

namespace AN.InstrumentManager.Common.Exceptions
{
    public class TranslationKeyNotFoundException : Exception
    {
        public TranslationKeyNotFoundException(string key) : base($"The following '{key}' key was not found in the translations") { }
    }
}
