/*
 * Formats a nullable DateTime with the invariant culture, by default as an ISO-8601-style
 * timestamp with milliseconds. It returns null for a null value, a null format or a format that
 * fails.
 */
using System;

namespace IxdaLin.Utils
{
    public class DateTimeUtil
    {
        public static String ToStr(DateTime? datetime, String format= "yyyy-MM-dd'T'HH:mm:ss.fff")
        {
            String dt = null;

            if (datetime != null)
            {
                if (datetime.HasValue && format != null)
                {
                    try
                    {
                        dt = datetime.Value.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (Exception e)
                    {
                        // An invalid format string lands here, and dt stays null.
                        Console.WriteLine("DateTimeUtil ToString error: " + e.Message);
                    }
                }
            }

            return dt;
        }
    }
}
