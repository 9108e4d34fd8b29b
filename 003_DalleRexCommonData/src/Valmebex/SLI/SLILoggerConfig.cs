/*
 * Configuration whose custom section is always an element named SLI, whatever the logger family.
 * The base load and save hand that element to the two overrides, which read and write its SiteID
 * attribute. The value is kept in a field separate from the inherited SiteID property.
 */
using System;
using System.Xml;
using DalleRex.CommonData;


namespace Valmebex.SLI
{
	public class SLILoggerConfig : LoggerConfig 
	{	
		public string SiteID = "";
		
		public SLILoggerConfig()
		{
		}

		
		public SLILoggerConfig(PWObject objPWObject)
		{
			if (objPWObject.DataObjectType == ObjectType.Site)
			{
				SiteName = objPWObject.Name;
			}
			else
			{
				throw new Exception("Not a site object");
			}
		}

		public override string GetCustomSectionName()
		{
			return "SLI";
		}

		protected override void SaveXMLLoggerConfigSection(
							XmlElement objSLIXMLElement)
		{
			objSLIXMLElement.SetAttribute(
								"SiteID",
								SiteID);

		}

		protected override void LoadXMLLoggerConfigSection(
							XmlElement objSLIXMLElement)
		{
			SiteID = GetXMLAttributeString(
											objSLIXMLElement,
											"SiteID",
											"");

		}
	}
}
