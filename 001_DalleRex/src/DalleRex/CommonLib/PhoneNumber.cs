/*
 * Holds one phone number together with a dialing code whose CountryCode, NDD and IDD strings drive
 * every conversion between local and international forms. The string constructor picks the dialing
 * code from a settings object's SelectedDialingCode through the shared static DialingCodes list.
 * It then strips a leading country code, IDD or NDD so only the rest is stored, and LocalNumber
 * and InternationalNumber add a prefix back on read. The parameterless constructor leaves the
 * dialing code unset, so SelectedDialingCode must be assigned before SetNumber or any property
 * that reads it. ToInternationalFormat and ToLocalFormat ignore the stored number and convert only
 * the strings they are given.
 */
using System;

namespace DalleRex
{
    namespace CommonLib
    {
        [Serializable]
        public class PhoneNumber
        {
            /// <summary>
            /// One lookup table shared by every instance and reached through DialingCodesList.
            /// </summary>
            static DialingCodes m_DialingCodes = new DialingCodes();
            const string IDD_SYMBOL = "+";
            const string NUMERIC_DIGITS = "0123456789";

            DialingCode m_DialingCode;
            /// <summary>
            /// Stored after TrimPhoneNumber has removed whichever leading prefix it recognised; an
            /// empty input stores an empty string.
            /// </summary>
            string m_strPhoneNumber = "";


            public PhoneNumber()
            {
            }

            public PhoneNumber(string phoneNumber)
            {
                SMSProperties sms_properties = new SMSProperties();

                if (string.IsNullOrEmpty(phoneNumber))
                {
                    // Null or empty input skips the settings lookup and the trimming, since
                    // TrimPhoneNumber dereferences the number.
                    m_DialingCode = DialingCodesList.GetDialingCode("");
                    m_strPhoneNumber = "";
                    return;
                }

                m_DialingCode = DialingCodesList.GetDialingCode(sms_properties.SelectedDialingCode);
                m_strPhoneNumber = TrimPhoneNumber(phoneNumber);
            }

            public void SetNumber(string phoneNumber)
            {
                // The dialing code must already be set and phoneNumber must not be null;
                // TrimPhoneNumber reads both.
                m_strPhoneNumber = TrimPhoneNumber(phoneNumber);
            }

            /// <summary>
            /// past country code and NDD values
            /// </summary>
            private string TrimPhoneNumber(string phoneNumber)
            {
                // remove ndd and idd
                if (phoneNumber.StartsWith(m_DialingCode.CountryCode))
                {
                    // The full country code is tried first: with CountryCode "+44", the input
                    // "+441234" becomes "1234".
                    phoneNumber = phoneNumber.Remove(0, m_DialingCode.CountryCode.Length);
                }
                else if (phoneNumber.StartsWith(m_DialingCode.CountryCode.Remove(0, 1)))
                {
                    // Next comes the country code without its first character, so with "+44" the
                    // input "441234" also becomes "1234".
                    phoneNumber = phoneNumber.Remove(0, m_DialingCode.CountryCode.Remove(0, 1).Length);
                }
                else if (m_DialingCode.NDD == m_DialingCode.IDD)
                {
                    // When NDD and IDD are equal, the leading NDD characters are removed first,
                    // followed by a bare country code if one comes next.
                    phoneNumber = phoneNumber.TrimStart(m_DialingCode.NDD.ToCharArray());

                    string countrycode = m_DialingCode.CountryCode.Remove(0, 1);

                    if (phoneNumber.StartsWith(countrycode))
                    {
                        phoneNumber = phoneNumber.TrimStart(countrycode.ToCharArray());
                    }
                }
                else if (m_DialingCode.IDD != "" && phoneNumber.StartsWith(m_DialingCode.IDD))
                {
                    // Tried before the NDD, which is often the IDD's first character; the IDD
                    // characters are removed, then a bare country code that follows them.
                    phoneNumber = phoneNumber.TrimStart(m_DialingCode.IDD.ToCharArray());

                    string countrycode = m_DialingCode.CountryCode.Remove(0, 1);

                    if (phoneNumber.StartsWith(countrycode))
                    {
                        phoneNumber = phoneNumber.TrimStart(countrycode.ToCharArray());
                    }
                }
                else if (m_DialingCode.NDD != "" && phoneNumber.StartsWith(m_DialingCode.NDD))
                {
                    // A leading NDD when no IDD leads, e.g. NDD "0" turns "01234" into "1234".
                    phoneNumber = phoneNumber.TrimStart(m_DialingCode.NDD.ToCharArray());
                }

                return phoneNumber;
            }

            /// <summary>
            /// Converts a_strNumber to "+" form, using a_strPrefix as the country code where
            /// needed. With IDD "00" and NDD "0", "001234" becomes "+1234" and "01234" with prefix
            /// "+44" becomes "+441234". A number like "1234", with neither NDD nor IDD, just gets
            /// "+" and becomes "+1234".
            /// </summary>
            public string ToInternationalFormat(string a_strPrefix, string a_strNumber)
            {
                string strNumber = a_strNumber;

                if (strNumber.StartsWith(m_DialingCode.IDD))
                {
                    strNumber = strNumber.Substring(m_DialingCode.IDD.Length).TrimStart();
                    // An IDD written out as digits is replaced by the "+" symbol.
                    strNumber = IDD_SYMBOL + strNumber;
                }
                else if (!strNumber.StartsWith(m_DialingCode.NDD) &&
                    !strNumber.StartsWith(m_DialingCode.IDD) &&
                    !strNumber.StartsWith(IDD_SYMBOL))
                {
                    strNumber = IDD_SYMBOL + strNumber;
                }

                if (!strNumber.StartsWith(IDD_SYMBOL))
                {
                    string strPrefix = a_strPrefix;

                    // A leading "+" and then the IDD are removed so only the digits of the country
                    // code remain.
                    if (strPrefix.Length > 0)
                    {
                        if (strPrefix.StartsWith(IDD_SYMBOL))
                        {
                            strPrefix = strPrefix.Substring(IDD_SYMBOL.Length).TrimStart();
                        }

                        if (strPrefix.StartsWith(m_DialingCode.IDD))
                        {
                            strPrefix = strPrefix.Substring(m_DialingCode.IDD.Length).TrimStart();
                        }
                    }

                    // The prefix is used only when it is non-empty and made entirely of digits
                    // (trimming digits off both ends leaves nothing); otherwise the number comes
                    // back without "+".
                    if (strPrefix.Length > 0 &&
                        strPrefix.Trim(NUMERIC_DIGITS.ToCharArray()).Length == 0)
                    {
                        if (strNumber.StartsWith(m_DialingCode.NDD))
                        {
                            strNumber = strNumber.Substring(m_DialingCode.NDD.Length).TrimStart();
                        }
                        strNumber = IDD_SYMBOL + strPrefix + strNumber;
                    }
                }

                return strNumber;
            }

            /// <summary>
            /// True only when every character is a digit, except that the first may be '+'. For
            /// example, "+12a" is false at 'a' and "" is false. A null argument throws when Length
            /// is read.
            /// </summary>
            public static bool VerifyMobileNumber(string mobilenumber)
            {
                bool result = true;

                if (mobilenumber == "")
                {
                    result = false;
                }

                for (int i = 0; i < mobilenumber.Length; i++)
                {
                    if (!(char.IsDigit(mobilenumber[i])))
                    {
                        if (!(i == 0 && mobilenumber[i] == '+'))
                        {
                            result = false;
                            break;
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// Converts to local form by stripping "+" or the IDD from prefix and number, then
            /// swapping a leading country code for the NDD. With prefix "+44", IDD "00" and NDD
            /// "0", both "+441234" and "00441234" become "01234".
            /// </summary>
            public string ToLocalFormat(string a_strPrefix, string a_strPhoneNumber)
            {
                string strPrefix = a_strPrefix;

                // Prefixes of two characters or fewer are used unchanged, so "44" works directly.
                if (a_strPrefix.Length > 2)
                {
                    // remove prefix of the prefix
                    if (a_strPrefix.StartsWith(IDD_SYMBOL))
                    {
                        strPrefix = a_strPrefix.Substring(1); // 1 because of single character for IDD_SYMBOL
                    }
                    else if (a_strPrefix.StartsWith(m_DialingCode.IDD))
                    {
                        strPrefix = a_strPrefix.Substring(2); // 2 because of two digits of IDD are "00"
                    }
                    else
                    {
                        strPrefix = a_strPrefix;
                    }
                }

                // Numbers of three characters or fewer keep any leading "+" or IDD.
                if (a_strPhoneNumber.Length > 3)
                {
                    if (a_strPhoneNumber.StartsWith(IDD_SYMBOL))
                    {
                        a_strPhoneNumber = a_strPhoneNumber.Substring(1); // 1 because of single character for IDD_SYMBOL
                    }
                    else if (a_strPhoneNumber.StartsWith(m_DialingCode.IDD))
                    {
                        a_strPhoneNumber = a_strPhoneNumber.Substring(2); // 2 because of two digits of IDD are "00"
                    }
                }

                // Numbers that do not start with the prefix, such as ones already in local form,
                // come back unchanged apart from the stripping above.
                if (a_strPhoneNumber.StartsWith(strPrefix))
                {
                    a_strPhoneNumber = m_DialingCode.NDD + a_strPhoneNumber.Substring(strPrefix.Length);
                }

                return a_strPhoneNumber;
            }

            public static DialingCodes DialingCodesList
            {
                get
                {
                    return m_DialingCodes;
                }
            }

            public string CountryCode
            {
                get
                {
                    return m_DialingCode.CountryCode;
                }
            }

            public string OriginalNumber
            {
                get
                {
                    return m_strPhoneNumber;
                }
            }

            /// <summary>
            /// Adds the NDD in front unless the number already starts with it or with "+"; with NDD
            /// "0", "1234" gives "01234".
            /// </summary>
            public string LocalNumber
            {
                get
                {
                    if (!m_strPhoneNumber.StartsWith(IDD_SYMBOL))
                    {
                        if (m_strPhoneNumber.StartsWith(m_DialingCode.NDD))
                        {
                            return m_strPhoneNumber;
                        }
                        else
                        {
                            return string.Format("{0}{1}", m_DialingCode.NDD, m_strPhoneNumber);
                        }
                    }
                    else
                    {
                        return m_strPhoneNumber;
                    }
                }
            }

            /// <summary>
            /// Puts CountryCode in front unless the stored number already starts with "+"; with
            /// CountryCode "+44", "1234" gives "+441234".
            /// </summary>
            public string InternationalNumber
            {
                get
                {
                    if (!m_strPhoneNumber.StartsWith(IDD_SYMBOL))
                    {
                        return string.Format("{0}{1}" ,
                            m_DialingCode.CountryCode ,
                            m_strPhoneNumber);
                    }

                    return m_strPhoneNumber;
                }
            }

            public DialingCode SelectedDialingCode
            {
                get
                {
                    return m_DialingCode;
                }
                set
                {
                    // Changing this does not re-trim a number already stored; call SetNumber
                    // afterwards to apply the new code.
                    m_DialingCode = value;
                }
            }
        }
    }
}
