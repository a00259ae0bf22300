/*
 * Converts a dynamic value to a requested type T and reports success, returning false rather than
 * throwing on failure. A value already of type T is returned unchanged. Otherwise the value's
 * ToString text is parsed for a fixed set of primitive, date, string and enum types. Nullable
 * targets are handled through their underlying type.
 */
using System;
using System.Globalization;

namespace AN.Serialization.Measurement
{
    public static class Conversion
    {
        public static bool TryConvert<T>(dynamic value, out T result)
        {
            // Return the value if it's already the target type.
            if (value is T)
            {
                result = (T)value;
                return true;
            }

            Type targetType = typeof(T);

            // Nullable value types need to be coerced to their non-nullable equivalent before being converted.
            Type underlyingTargetType = Nullable.GetUnderlyingType(targetType);
            // A null value succeeds only for Nullable targets, giving null; any other T, reference
            // types included, fails with default.
            if (value == null)
            {
                if (underlyingTargetType != null)
                {
                    result = default(T);
                    return true;
                }
                else
                {
                    result = default(T);
                    return false;
                }
            }

            // If Nullable value, convert to none nullable equivalent.
            if (underlyingTargetType != null)
            {
                // From here on, an int? target is parsed exactly as int.
                targetType = underlyingTargetType;
            }

            // Seeding result with default means every failed parse, and any unlisted type, leaves
            // result at default(T).
            result = default(T);
            if (targetType == typeof(Int32))
            {
                int retVal;
                // Parsing goes through the string form, so a string "12" or an int 12 both yield
                // 12, while a string "abc" falls through to return false.
                if (Int32.TryParse(value.ToString(), out retVal))
                {
                    // ChangeType boxes the parsed value as the underlying type, and the cast to T
                    // then also succeeds when T is the Nullable form.
                    result = (T)Convert.ChangeType(retVal, targetType, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            else if (targetType == typeof(Boolean))
            {
                bool retVal;
                if (Boolean.TryParse(value.ToString(), out retVal))
                {
                    result = (T)Convert.ChangeType(retVal, targetType, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            else if (targetType == typeof(Double))
            {
                Double retVal;
                if (Double.TryParse(value.ToString(), out retVal))
                {
                    result = (T)Convert.ChangeType(retVal, targetType, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            else if (targetType == typeof(Single))
            {
                Single retVal;
                if (Single.TryParse(value.ToString(), out retVal))
                {
                    result = (T)Convert.ChangeType(retVal, targetType, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            else if (targetType == typeof(Decimal))
            {
                Decimal retVal;
                if (Decimal.TryParse(value.ToString(), out retVal))
                {
                    result = (T)Convert.ChangeType(retVal, targetType, CultureInfo.InvariantCulture);
                    return true;
                }

            }
            else if (targetType == typeof(DateTime))
            {
                DateTime retVal;
                if (DateTime.TryParse(value.ToString(), out retVal))
                {
                    result = (T)Convert.ChangeType(retVal, targetType, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            else if (targetType == typeof(String))
            {
                // Any non-null value converts to string, so this branch never fails.
                result = value.ToString();
                return true;
            }
            else if(targetType.IsEnum)
            {
                string text = value.ToString();
                try
                {
                    // Case-insensitive, and numeric text such as "2" is also accepted as an enum
                    // value.
                    result = (T)Enum.Parse(targetType, text, true);
                    return true;
                }
                catch (ArgumentException)
                {
                    return false;
                }
                catch (OverflowException)
                {
                    return false;
                }
            }
            // Types outside the listed set, and unparseable text, end here.
            return false;
        }
    }
}
