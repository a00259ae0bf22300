/*
 * Sorts strings in natural order by splitting each into alternating runs of digits and non-digits
 * and comparing the runs pairwise from the left. Digit runs compare by numeric value and other
 * runs ordinally, so "file9" sorts before "file10". The first unequal pair decides the result.
 */
using System.Collections.Generic;
using System.Text;

namespace AN.InstrumentManager.UI.Helpers
{
    public class AlphanumComparer : IComparer<string>
    {
        /// <summary>
        /// Numeric marks a run of digits; Alphanumeric marks a run of any other characters.
        /// </summary>
        private enum ChunkType { Alphanumeric, Numeric };

        /// <summary>
        /// Returns true when ch is in the same class as otherCh, the first character of the run
        /// being built, so for otherCh '4', '7' gives true and 'x' gives false.
        /// </summary>
        private static bool InChunk(char ch, char otherCh)
        {
            ChunkType type = ChunkType.Alphanumeric;

            if (char.IsDigit(otherCh))
            {
                type = ChunkType.Numeric;
            }

            if ((type == ChunkType.Alphanumeric && char.IsDigit(ch))
                || (type == ChunkType.Numeric && !char.IsDigit(ch)))
            {
                return false;
            }

            return true;
        }

        public int Compare(string x, string y)
        {
            string s1 = x;
            string s2 = y;

            if (s1 == null || s2 == null)
            {
                return 0;
            }

            if (s1.Length == 0 && s2.Length == 0)
            {
                return 0;
            }

            int thisMarker = 0;
            int thatMarker = 0;

            // Each pass consumes one whole run from each string, so the two markers advance run by
            // run rather than character by character.
            while ((thisMarker < s1.Length) || (thatMarker < s2.Length))
            {
                // One string has no runs left while the other still has some, so the shorter one
                // sorts first: "a1" comes before "a1b".
                if (thisMarker >= s1.Length)
                {
                    return -1;
                }

                if (thatMarker >= s2.Length)
                {
                    return 1;
                }

                char thisCh = s1[thisMarker];
                char thatCh = s2[thatMarker];

                StringBuilder thisChunk = new StringBuilder();
                StringBuilder thatChunk = new StringBuilder();

                // Takes the longest run starting at the marker; the first character is always
                // taken, and later ones only while they match its class.
                while ((thisMarker < s1.Length) && (thisChunk.Length == 0 || InChunk(thisCh, thisChunk[0])))
                {
                    thisChunk.Append(thisCh);
                    thisMarker++;

                    if (thisMarker < s1.Length)
                    {
                        thisCh = s1[thisMarker];
                    }
                }

                while ((thatMarker < s2.Length) && (thatChunk.Length == 0 || InChunk(thatCh, thatChunk[0])))
                {
                    thatChunk.Append(thatCh);
                    thatMarker++;

                    if (thatMarker < s2.Length)
                    {
                        thatCh = s2[thatMarker];
                    }
                }

                int result = 0;
                // If both chunks contain numeric characters, sort them numerically
                if (char.IsDigit(thisChunk[0]) && char.IsDigit(thatChunk[0]))
                {
                    // Digit runs compare by value without converting to a number, so runs of any
                    // length work. Leading zeros compare equal, so "a01" and "a1" give 0.
                    string thisDigits = thisChunk.ToString().TrimStart('0');
                    string thatDigits = thatChunk.ToString().TrimStart('0');

                    // After trimming, more digits means a larger value, so "9" against "10" gives
                    // -1; runs of equal length compare digit by digit.
                    if (thisDigits.Length != thatDigits.Length)
                    {
                        result = thisDigits.Length < thatDigits.Length ? -1 : 1;
                    }
                    else
                    {
                        result = System.Math.Sign(string.CompareOrdinal(thisDigits, thatDigits));
                    }
                }
                else
                {
                    // Ordinal comparison is case-sensitive and compares char codes, so a digit run
                    // against a letter run, as in "1a" against "a1", puts the digit first.
                    result = string.Compare(thisChunk.ToString(), thatChunk.ToString(), System.StringComparison.Ordinal);
                }

                if (result != 0)
                {
                    return result;
                }
            }

            return 0;
        }
    }
}
