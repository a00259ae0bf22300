using System;
using System.Linq;

namespace AN.Drivers.Variable.Validators
{
    /// <summary>
    /// The instrument keeps a worklist name and each label in 30 single-byte characters, so text
    /// longer than that or outside ASCII is refused before anything is sent.
    /// </summary>
    internal static class WorklistInputValidator
    {
        public const int MaximumTextLength = 30;

        public static void ValidateAndThrowCreateWorklistItem(string name, string label1, string label2)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("A worklist item needs a name.", nameof(name));
            }
            ValidateAndThrowUpdateWorklistItem(name, label1, label2);
        }

        /// <summary>
        /// Null leaves a value unchanged; a new name must not be blank.
        /// </summary>
        public static void ValidateAndThrowUpdateWorklistItem(string name, string label1, string label2)
        {
            if (name != null && name.Trim().Length == 0)
            {
                throw new ArgumentException("A worklist item name must not be blank.", nameof(name));
            }
            ValidateText(name, nameof(name));
            ValidateText(label1, nameof(label1));
            ValidateText(label2, nameof(label2));
        }

        /// <summary>
        /// An empty list is allowed: it leaves the worklist empty.
        /// </summary>
        public static void ValidateAndThrowSetWorklist(string[] names)
        {
            if (names == null)
            {
                throw new ArgumentNullException(nameof(names));
            }
            foreach (var name in names)
            {
                ValidateAndThrowCreateWorklistItem(name, null, null);
            }
        }

        private static void ValidateText(string text, string parameterName)
        {
            if (text == null)
            {
                return;
            }
            if (text.Length > MaximumTextLength)
            {
                throw new ArgumentException($"'{text}' is longer than {MaximumTextLength} characters.", parameterName);
            }
            if (text.Any(c => c > 127))
            {
                throw new ArgumentException($"'{text}' holds characters outside ASCII.", parameterName);
            }
        }
    }
}
