/*
 * Cleans and encodes strings: it drops or percent-encodes characters that cannot appear in file
 * names, decodes that encoding, and turns backslash escape text into control characters. Every
 * method builds a new string and leaves its input unchanged.
 */
namespace Valmebex.Utilities
{
    public class StringUtilities
    {
        /// <summary>
        /// Pairs an escape spelling with the character it stands for; ConvertLiteralToRegular walks
        /// CharSubTable in its listed order.
        /// </summary>
        private class CharSub
        {
            public readonly string Literal = "";
            public readonly string Normal = "";
            public CharSub (string strLiteral, string strNormal)
            {
                Literal = strLiteral;
                Normal = strNormal;
            }
        }

        static CharSub[] CharSubTable = new CharSub[] {
            new CharSub ("\\a",  "\a"),
            new CharSub ("\\n",  "\n"),
            new CharSub ("\\r",  "\r"),
            new CharSub ("\\t",  "\t"),
            new CharSub ("\\\\", "\\"),
        };

        /// <summary>
        /// Removes each backslash, slash, colon, asterisk, question mark, quote, angle bracket and
        /// pipe; unlike Escape, it keeps control characters.
        /// </summary>
        public static string RemoveIllegalCharacterrs(string a_strValue)
        {
            string strResult = "";
            for (int idx = 0; idx < a_strValue.Length; idx++)
                if ("\\/:*?\"<>|".IndexOf (a_strValue [idx]) == -1)
                    strResult += a_strValue [idx];
            return strResult;
        }

        /// <summary>
        /// Replaces each control character, each file-name-illegal character and the percent sign
        /// itself with a percent sign and at least two uppercase hex digits, so ':' (0x3A) becomes
        /// "%3A" and Unescape gives back the original.
        /// </summary>
        public static string Escape (string strValue)
        {
            string strResult = "";
            for (int idx = 0; idx < strValue.Length; idx++)
                if (strValue [idx] >= ' ' && "\\/:*?\"<>|%".IndexOf (strValue [idx]) == -1)
                    strResult += strValue [idx];
                else
                    strResult += string.Format ("%{0:X2}", (int)strValue [idx]);
            return strResult;
        }

        public static string Unescape (string strValue)
        {
            string strResult = "";
            for (int idx = 0; idx < strValue.Length; idx++)
            {
                // A percent sign in the last position is copied as is, and "%%" yields a single
                // "%".
                if (strValue [idx] == '%' && idx < strValue.Length - 1)
                {
                    if (strValue [idx + 1] != '%')
                    {
                        // Reads up to two hex digits, so "%3A" gives ':'; a digit that is not hex
                        // makes Convert.ToUInt32 throw FormatException.
                        string strDigits = System.Convert.ToString (strValue [++idx]);
                        if (idx < strValue.Length - 1)
                            strDigits += strValue [++idx];
                        strResult += System.Convert.ToChar (System.Convert.ToUInt32 (strDigits, 16));
                    }
                    else
                        strResult += strValue [idx++];
                }
                else
                    strResult += strValue [idx];
            }
            return strResult;
        }

        /// <summary>
        /// Applies each CharSubTable replacement in turn, so a backslash followed by n becomes a
        /// newline.
        /// </summary>
        public static string ConvertLiteralToRegular (string strValue)
        {
            foreach (CharSub charSubInfo in CharSubTable)
                strValue = strValue.Replace (charSubInfo.Literal, charSubInfo.Normal);
            return strValue;
        }
    }
}
