/*
 * Validators for sign-in fields: each returns null when the value is acceptable and a localized
 * error message otherwise.
 */
using System;
using System.Text.RegularExpressions;

namespace IxdaLin.Utils
{
    public class DataValidator
    {
        /// <summary>
        /// Accepts 3 to 20 letters, digits, '-', '.' or '_'; \z, unlike $, also rejects a trailing
        /// newline.
        /// </summary>
        public static Regex useridRegex = new Regex(@"^[A-Za-z0-9\u002D\u002E\u005F]{3,20}\z");

        public static String validUserid(String userid)
        {
            if(userid == null) 
            { 
                return Properties.strings.ErrorMsgInvalidUserid;
            }
            // The pattern is anchored at both ends, so it matches the whole string or nothing, and
            // a length of 0 means no match.
            int matchLength = useridRegex.Match(userid).Length;
            if(matchLength == 0)
            {
                return Properties.strings.ErrorMsgInvalidUserid;
            }
            // Exact, case-sensitive check: "all" is refused, but "All" passes.
            if(String.Equals(userid,"all"))
            {
                return Properties.strings.ErrorMsgInvalidUserid;
            }
            return null;
        }

        public static String validPd(String pd)
        {
            if (pd == null || pd.Length == 0)
            {
                return  Properties.strings.ErrorMsgInvalidPd;
            }
            return null;
        }

        public static String ValidUsername(String username)
        {
            if (username == null || username.Length == 0)
            {
                return Properties.strings.ErrorMsgInvalidUsername;
            }
            return null;
        }

    }

}
