using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace AN.InstrumentManager.UI.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Cuts the text to at most maxLength characters; null stays null.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value) || value.Length <= maxLength)
            {
                return value;
            }

            return value.Substring(0, maxLength);
        }

        /// <summary>
        /// Drops the accents of each letter ("é" gives "e") and replaces what has no ASCII form
        /// with "?"; null stays null.
        /// </summary>
        public static string ToASCII(this string value)
        {
            if (value == null)
            {
                return null;
            }

            var chars = value.Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                .Select(c => c < 128 ? c : '?');

            return new string(chars.ToArray());
        }

        /// <summary>
        /// The enum member's [Description], or its name when it has none.
        /// </summary>
        public static string ToDescription(this Enum value)
        {
            var member = value.GetType().GetMember(value.ToString()).FirstOrDefault();
            var attribute = member?.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;

            return attribute?.Description ?? value.ToString();
        }
    }
}
