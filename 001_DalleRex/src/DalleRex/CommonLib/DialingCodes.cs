/*
 * Loads a table of country dialing codes from an XML file beside the executable and offers lookup
 * by code or country name. The DialingCodes constructor reads every DialingCode element into a
 * list and sorts it by each entry's localized country name, which DialingCode fetches from the
 * Language resources. GetDialingCode and AvailableCodes both work on that sorted list, so "first"
 * always means first by display name. DialingCode entries are immutable once built.
 */
using System;
using System.Resources;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;

namespace DalleRex.CommonLib
{
    public class DialingCodes
    {

        /// <summary>
        /// Each name must equal, ignoring case, a Country attribute in the XML, and with "sr" in
        /// front it must be a key in the Language resources.
        /// </summary>
        public enum Countries
        {
            Afghanistan,
            Albania,
            Algeria,
            American_Samoa,
            Andorra,
            Angola,
            Anguilla,
            Antigua_and_Barbuda,
            Argentina,
            Armenia,
            Aruba,
            Australia,
            Austria,
            Azerbaijan,
            Bahamas,
            Bahrain,
            Bangladesh,
            Barbados,
            Belarus,
            Belgium,
            Belize,
            Benin,
            Bermuda,
            Bhutan,
            Bolivia,
            Bosnia_and_Herzegovina,
            Botswana,
            Brazil,
            Brunei,
            Bulgaria,
            Burkina_Faso,
            Burundi,
            Cambodia,
            Cameroon,
            Canada,
            Cape_Verde,
            Cayman_Islands,
            Central_African_Republic,
            Chad,
            Chile,
            China,
            Christmas_Island,
            Cocos_Islands,
            Colombia,
            Comoros,
            Congo,
            Congo_DRC,
            Cook_Islands,
            Costa_Rica,
            Cote_DIvoire,
            Croatia,
            Cuba,
            Cyprus,
            Czech_Republic,
            Denmark,
            Djibouti,
            Dominica,
            Dominican_Republic,
            Ecuador,
            Egypt,
            El_Salvador,
            Equatorial_Guinea,
            Eritrea,
            Estonia,
            Ethiopia,
            Falkland_Islands,
            Faroe_Islands,
            Fiji,
            Finland,
            France,
            French_Guiana,
            French_Polynesia,
            Gabon,
            Gambia,
            Georgia,
            Germany,
            Ghana,
            Gibraltar,
            Greece,
            Greenland,
            Grenada,
            Guadeloupe,
            Guam,
            Guatemala,
            Guinea,
            Guinea_Bissau,
            Guyana,
            Haiti,
            Honduras,
            Hong_Kong,
            Hungary,
            Iceland,
            India,
            Indonesia,
            Iran,
            Iraq,
            Ireland,
            Israel,
            Italy,
            Jamaica,
            Japan,
            Jordan,
            Kazakhstan,
            Kenya,
            Kiribati,
            Korea_North,
            Korea_South,
            Kuwait,
            Kyrgyzstan,
            Laos,
            Latvia,
            Lebanon,
            Lesotho,
            Liberia,
            Libya,
            Liechtenstein,
            Lithuania,
            Luxembourg,
            Macau,
            Macedonia,
            Madagascar,
            Malawi,
            Malaysia,
            Maldives,
            Mali,
            Malta,
            Marshall_Islands,
            Martinique,
            Mauritania,
            Mauritius,
            Mayotte,
            Mexico,
            Micronesia,
            Midway_Islands,
            Moldova,
            Monaco,
            Mongolia,
            Montenegro,
            Montserrat,
            Morocco,
            Mozambique,
            Myanmar,
            Namibia,
            Nauru,
            Nepal,
            Netherlands,
            Netherlands_Antilles,
            New_Caledonia,
            New_Zealand,
            New_Zealand_Chatham_Islands,
            Nicaragua,
            Niger,
            Nigeria,
            Niue,
            Norfolk_Island,
            Northern_Mariana_Islands,
            Norway,
            Oman,
            Pakistan,
            Palau,
            Palestinian_Authority,
            Panama,
            Papua_New_Guinea,
            Paraguay,
            Peru,
            Philippines,
            Pitcairn_Islands,
            Poland,
            Portugal,
            Puerto_Rico,
            Qatar,
            Reunion,
            Romania,
            Russia,
            Rwanda,
            Saint_Helena,
            Saint_Kitts_and_Nevis,
            Saint_Lucia,
            Saint_Pierre_and_Miquelon,
            Saint_Vincent_and_The_Grenadines,
            Samoa,
            San_Marino,
            Sao_Tome_and_Principe,
            Saudi_Arabia,
            Senegal,
            Serbia,
            Seychelles,
            Sierra_Leone,
            Singapore,
            Slovakia,
            Slovenia,
            Solomon_Islands,
            Somalia,
            South_Africa,
            Spain,
            Sri_Lanka,
            Sudan,
            Suriname,
            Svalbard,
            Swaziland,
            Sweden,
            Switzerland,
            Syria,
            Taiwan,
            Tajikistan,
            Tanzania,
            Thailand,
            Timor_Leste,
            Togo,
            Tokelau,
            Tonga,
            Trinidad_and_Tobago,
            Tunisia,
            Turkey,
            Turkmenistan,
            Turks_and_Caicos_Islands,
            Tuvalu,
            Uganda,
            Ukraine,
            United_Arab_Emirates,
            United_Kingdom,
            United_States,
            Uruguay,
            Uzbekistan,
            Vanuatu,
            Venezuela,
            Vietnam,
            Virgin_Islands,
            Wake_Island,
            Wallis_and_Futuna,
            Yemen,
            Zambia,
            Zimbabwe,
        }

        /// <summary>
        /// Resolved against Application.StartupPath, so the file must sit beside the running
        /// executable, not the current directory.
        /// </summary>
        private const string m_strFileName = "SMSDialing.xml";
        private string strFilePath = "";
        private string strVersion = "";
        /// <summary>
        /// Filled and sorted once in the constructor and never changed afterwards.
        /// </summary>
        private List<DialingCode> m_arDialingCodes = new List<DialingCode>();

        public DialingCodes()
        {
            try
            {
                strFilePath = Path.Combine(System.Windows.Forms.Application.StartupPath, m_strFileName);
                XmlDocument doc = new XmlDocument();
                // A missing file raises the file-system exception from Load, which is not caught
                // here; only malformed XML is rewrapped below.
                doc.Load(strFilePath);
                strVersion = doc.DocumentElement.GetAttribute("Version");
                XmlNodeList xList = doc.GetElementsByTagName("DialingCode");
                foreach (XmlElement el in xList)
                {
                    // Enum.Parse ignores case but throws ArgumentException for a Country value
                    // that names no enum member, and that exception also escapes the constructor.
                    DialingCode objCode = new DialingCode( (DialingCodes.Countries) Enum.Parse(typeof(DialingCodes.Countries), el.GetAttribute("Country"), true), el.GetAttribute("Code"), el.GetAttribute("NDD"), el.GetAttribute("IDD"));
                    m_arDialingCodes.Add(objCode);
                }
                // Sort calls DialingCode.CompareTo, which compares resource display names, so the
                // order follows the current UI language rather than the enum.
                m_arDialingCodes.Sort();
            }
            catch (System.Xml.XmlException ex)
            {
                // Keeps the parser's line and position so the message names the file while still
                // pointing at the bad spot.
                throw new System.Xml.XmlException(string.Format("{0} {1}", "Failed to load data from", m_strFileName), ex, ex.LineNumber, ex.LinePosition);
            }
        }

        public DialingCode[] AvailableCodes
        {
            get 
            {
                // ToArray copies the list, so callers can reorder or drop items without affecting
                // later lookups, though the DialingCode objects themselves are shared.
                return m_arDialingCodes.ToArray();
            }
        }

        /// <summary>
        /// A null argument throws on Length. Matching is exact and case-sensitive against either
        /// the code string or the enum name, such as "United_Kingdom", and Find returns null when
        /// nothing matches.
        /// </summary>
        public DialingCode GetDialingCode(string a_strDialingCode)
        {
            // An empty string selects the first entry by display name; with an empty list it falls
            // through to Find, which then returns null.
            if (a_strDialingCode.Length == 0 && m_arDialingCodes.Count > 0)
            {
                return m_arDialingCodes[0];
            }
            DialingCode objRetVal = m_arDialingCodes.Find(delegate(DialingCode compareCode)
            {
                // When several countries share a code, the first one in sorted order wins.
                return (compareCode.CountryCode.ToString() == a_strDialingCode || compareCode.Country.ToString() == a_strDialingCode);
            });
            return objRetVal;
        }
    }

    /// <summary>
    /// One row of the table: a country with its code, NDD and IDD strings exactly as read from the
    /// XML.
    /// </summary>
    public class DialingCode : IComparable
    {
        private DialingCodes.Countries m_eCountry;
        private string m_strCountryCode;
        private string m_strNDD;
        private string m_strIDD;

        #region Language

        /// <summary>
        /// Each instance creates its own ResourceManager for the Language resources in this
        /// assembly.
        /// </summary>
        private ResourceManager resources = new ResourceManager("DalleRex.CommonLib.Language", System.Reflection.Assembly.GetExecutingAssembly());

        #endregion

        public DialingCode(DialingCodes.Countries eCountry, string strCode, string strNDD, string strIDD)
        {
            m_eCountry = eCountry;
            m_strCountryCode = strCode;
            m_strNDD = strNDD;
            m_strIDD = strIDD;
        }

        public DialingCodes.Countries Country
        {
            get
            {
                return m_eCountry;
            }
        }

        public string CountryCode
        {
            get
            {
                return m_strCountryCode;
            }
        }

        public string NDD
        {
            get
            {
                return m_strNDD;
            }
        }

        public string IDD
        {
            get
            {
                return m_strIDD;
            }
        }

        public override string ToString()
        {
            // Looks up "sr" plus the enum name, such as "srUnited_Kingdom"; GetString returns null
            // when the key is absent.
            return resources.GetString(string.Format("sr{0}", m_eCountry.ToString()));
        }

        #region IComparable Members

        /// <summary>
        /// Throws InvalidCastException for anything other than a DialingCode; the culture-aware
        /// string.Compare sorts a null name before any other.
        /// </summary>
        public int CompareTo(object obj)
        {
            DialingCode objCompare = (DialingCode)obj;
            return string.Compare(this.ToString(), objCompare.ToString());
        }

        #endregion
    }
}
