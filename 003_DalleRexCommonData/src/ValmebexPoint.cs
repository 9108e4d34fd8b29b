/*
 * A pair of double coordinates that can be loaded from and saved to a "Coordinates" section of an
 * XML document through PWObject's property helpers. Latitude is kept in m_x and longitude in m_y.
 * A value of -1 in both marks a point that has no coordinates.
 */
using System;
using System.Collections.Generic;
using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
    [Serializable]
    public class ValmebexPoint
	{
        public static string M_ConfigSectionName = "Coordinates";
        static string M_LatitudeKey = "latitude";
        static string M_LongitudeKey = "longitude";

        /// <summary>
        /// The value both fields take in a point made with the parameterless constructor.
        /// </summary>
        public static double M_NoCordinate = -1;

        public double m_x;
        public double m_y;

        public ValmebexPoint()
        {
            m_x = M_NoCordinate;
            m_y = M_NoCordinate;
        }
        public ValmebexPoint(double x, double y)
		{
            m_x = x;
            m_y = y;
		}
        
        static public ValmebexPoint OnLoad(System.Xml.XmlDocument xmlDocument)
        {
            ValmebexPoint point = null;

            Dictionary<string, string> properties =  PWObject.LoadProperties(xmlDocument,
                                                                                          M_ConfigSectionName ,
                                                                                           true);
            // Returns null when LoadProperties finds no section; otherwise both keys must be
            // present, because the dictionary indexer throws for a missing key.
            if (properties != null)
            {
                point = new ValmebexPoint();
                // Parsed with the same LanguageConversion number format that OnSave writes with.
                point.m_x = double.Parse(properties[M_LatitudeKey], new LanguageConversion().NumberFormat);
                point.m_y = double.Parse(properties[M_LongitudeKey], new LanguageConversion().NumberFormat);
            }
            return point;
        }

        public void OnSave(System.Xml.XmlDocument xmlDocument)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();

            properties[M_LatitudeKey] = m_x.ToString(new LanguageConversion().NumberFormat);
            properties[M_LongitudeKey] = m_y.ToString(new LanguageConversion().NumberFormat);

            // Uses the same section name and flag as OnLoad, so a saved point can be read back.
            PWObject.SaveSiteProperties(xmlDocument, 
                                               properties,
                                               M_ConfigSectionName ,
                                                true);


        }

        public Dictionary<string, string> ToProperties()
        {
            Dictionary<string, string> properties = new Dictionary<string,string>();

            // Unlike OnSave, formats with the current culture, so the decimal separator may differ
            // from the one in a saved file.
            properties[M_LatitudeKey] = m_x.ToString();
            properties[M_LongitudeKey] = m_y.ToString();

            return properties;
        }

        public override string ToString()
        {
            // Rounds each value to six decimal places; under a culture with a point for decimals,
            // (1.5, 2.1234567) shows as "(1.5,2.123457)".
            return  "(" + Math.Round(m_x,6).ToString() + "," + Math.Round(m_y,6).ToString() + ")";
        }
    }
}
