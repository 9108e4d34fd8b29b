/*
 * Models the nodes of an object tree, such as the root, groups, sites and logged data, built
 * through static Create methods that attach each new node to its parent and re-sort the siblings.
 * Setting the selected start or end date pushes the value down to every descendant through a
 * depth-first walk. Nodes can carry map coordinates, custom values, links to derived sites and
 * referenced children. Selection helpers gather nodes by predicate, along either the ordinary
 * children or the forward derived-site links. Static helpers read and write named sections under
 * the LoggerConfig element of an XML document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Valmebex.Utilities;

namespace DalleRex.CommonData
{
	/// <summary>
	/// PWObject: this object contains all the functionality of a PW object
    /// </summary>
    [Serializable]
	public class PWObject : BasePWObject
	{
        public static bool M_bIsDalleRex = false;

		#region Private Variables and Properties
        /// <summary>
        /// Tick zero, equal to DateTime.MinValue, is the value held before any range is selected.
        /// </summary>
        DateTime m_dtSelectedDataStart  = new DateTime(0);
		DateTime m_dtSelectedDataEnd    = new DateTime(0);
        GenericDictionary m_CustomValues;
        /// <summary>
        /// The forward list is walked in place of Children when a selection asks for derived sites.
        /// </summary>
        public ArrayList m_ForwardDerivedSites    = new ArrayList();
        public ArrayList m_BackwardDerivedSites   = new ArrayList();

        private bool m_bIsDerivedSite = false;

        /// <summary>
        /// Null means the node has no map position, and the map checks below rely on that.
        /// </summary>
        ValmebexPoint m_Cordinates = null;
		#endregion 

        #region Constructor
        protected PWObject(ObjectType a_enuObjectType, string a_strName, PWObject a_objParentPWObject)
            : base(a_enuObjectType, a_strName, a_objParentPWObject)
        {
            // Created here and never replaced, since the setter is private, so
            // HasReferencedChildren can read Count without a null check.
            ReferencedChildren = new List<PWObject>();
        }
        #endregion

        #region Propeties
        public string Location { get; set; }

        public PWObject ReferencedParent { get; set; }
        public List<PWObject> ReferencedChildren { get; private set; }

        /// <summary>
        /// A node counts as referenced as soon as ReferencedParent is set.
        /// </summary>
        public bool IsReferenced { get { return ReferencedParent != null; } }
        public bool HasReferencedChildren { get { return ReferencedChildren.Count > 0; } }
        #endregion
        
        #region On Event
        public delegate void OnEventDelegate(PWObject pwObject, EventData eventData);

        public event OnEventDelegate OnEvent;



        public void CallOnEvent(EventData eventData)
        {
            // Handlers receive this object as the sender of the event data.
            if (OnEvent != null)
                OnEvent(this, eventData);
        }
        #endregion

        #region On DragStart
        public delegate void OnDragStartDelegate(PWObject pwObject);

        /// <summary>
        /// Static, so subscribers hear drag starts from every PWObject and stay referenced by the
        /// event until they unsubscribe.
        /// </summary>
        public static event OnDragStartDelegate OnDragStart;

        public static void CallOnDragStart(PWObject pwObject)
        {
            if (OnDragStart != null)
                OnDragStart(pwObject);
        }
        #endregion

        #region Point Cordinates

        public void SetCoordinates(ValmebexPoint point) 
        {
            m_Cordinates = point;
        }

        public ValmebexPoint GetCoordinates() 
        {
            return m_Cordinates; 
        }
        #endregion

        #region CustomValues
        public GenericDictionary CustomValues
        {
            set { m_CustomValues = value; }
            get
            {
                // Created on first read; setting null makes the next read create a fresh, empty
                // dictionary.
                if (m_CustomValues == null)
                    m_CustomValues = new GenericDictionary();
                return m_CustomValues; 
            }
        }
        #endregion

        #region Logic functions

        public bool IsFromDerivedSite()
        {
            // False when there is no parent or the parent is not a PWObject.
            PWObject pwobject = Parent != null ? Parent as PWObject : null;
            return (pwobject != null && pwobject.IsDerivedSite);
        }

        //Return true if site is object
        public bool IsSite()
        {
            return DataObjectType == ObjectType.Site;
        }

        //Return true if data logging function is object
        public bool IsLoggingFunction()
        {
            return DataObjectType == ObjectType.LoggedData;
        }

        //Is the object a leaf node in the tree
        public bool IsLeafNode()
        {
            // Setup, logged and event data nodes are leaves; every other type may have children.
            return (DataObjectType == ObjectType.SetupData) || (DataObjectType == ObjectType.LoggedData) || (DataObjectType == ObjectType.EventData);
        }

        //Get the fileName of both DalleRex and Yukon derived sites
        public static string GetDerivedSiteFileName(string name)
        {
            // A name of Site1 gives Site1.DerivedSite.xml.
            return name + ".DerivedSite.xml";
        }
        #endregion

        public override string ToolTipText
        {
            get
            {
                String strTooltip = base.ToolTipText;
                if (GetCoordinates() != null)
                {
                    // The coordinates go on a new line beneath the base tooltip.
                    strTooltip += "\n" + GetCoordinates().ToString();
                }
                return strTooltip;
            }
        }

        #region IsDerivedSite
        // used to controll if a site should write data to file or not, a derived site should not write to file it it is not created
        //direclty from the data in a derived file

        public bool IsDerivedSite
        {
            get { return m_bIsDerivedSite; }
            set { m_bIsDerivedSite = value; }
        }
        #endregion

		#region SelectedDataStart
		/// <summary>
		/// Start of data selection
        /// </summary>
        public override DateTime SelectedDataStart
        {
            get { return m_dtSelectedDataStart; }
            set 
            { 
                m_dtSelectedDataStart = value;
                // The walk calls SetSelectedDataStart on this node and then on every descendant,
                // passing this node each time, so the whole subtree takes the same start.
                RecurseObjects(SetSelectedDataStart, this);
            }
        }
        #endregion

        #region SelectedDataEnd
        /// <summary>
        /// End of data selection
        /// </summary>
        public override DateTime SelectedDataEnd
        {
            get { return m_dtSelectedDataEnd; }
            set
            {
                m_dtSelectedDataEnd = value;
                // Runs the same walk as for the start, copying the end date to every descendant.
                RecurseObjects(SetSelectedDataEnd, this);
            }
        }
        #endregion

        #region Static method: Create
		/// <summary>
		/// Create new PWObject
		/// </summary>
		/// <param name="a_enuObjectType">ObjectType of the new object</param>
		/// <param name="a_strName">Name of new object</param>
		/// <param name="a_objParentPWObject">Parent of the new object</param>
        public static PWObject Create(ObjectType a_enuObjectType, string a_strName, PWObject a_objParentPWObject)
        {
            // New objects start collapsed.
            return Create(a_enuObjectType, a_strName, a_objParentPWObject, false);
        }


        // Overload to creation method so that an extra/optiona parameter can be passed to set the isExpanded property
        public static PWObject Create(ObjectType a_enuObjectType, string a_strName, PWObject a_objParentPWObject, bool isExpanded)
        {
            PWObject objPWObject = new PWObject(a_enuObjectType, a_strName, a_objParentPWObject);
            objPWObject.IsExpanded = isExpanded;
            if (objPWObject.Parent != null)
            {
                // The child is added without a duplicate check, so creating the same name twice
                // under one parent yields two entries. The following Sort uses the default
                // comparer, so the order comes from the comparison the objects themselves
                // implement.
                objPWObject.Parent.Children.Add(objPWObject);
                // sort the children on creation, so that all objects are in name order.
                objPWObject.Parent.Children.Sort();
            }
            return objPWObject;
        }
        #endregion

        /// <summary>
        /// Find the object of one of the given types that is this pwObject or one of its ancestors
        /// </summary>
        /// <returns></returns>
        public PWObject GetObjectOfType(object[] types)
        {
            return GetObjectOfType(this, types);
        }

        public bool IsEqualTo(PWObject pwObject)
        {
            // Identity rests on FullName; a null argument gives false.
            return pwObject != null && this.FullName == pwObject.FullName;
        }

        public PWObject GetObjectOfType(PWObject pwObject, object[] types)
        {
            if (pwObject == null)
                return null;

            // Elements of types must be ObjectType values, since foreach casts each one. The first
            // match wins, on this node or else its nearest ancestor, so a logged data node asked
            // for Site returns its site.
            foreach (ObjectType type in types)
                if (pwObject.DataObjectType == type)
                    return pwObject;

            // The walk stops with null at the root or at a parent that is not a PWObject.
            return GetObjectOfType(pwObject.Parent as PWObject, types);
        }

        public override string ToString()
        {
            return FullName;
        }

        public PWObject Clone()
        {
            // MemberwiseClone is shallow: the clone shares child lists, derived-site lists,
            // coordinates, custom values and event subscribers with the original.
            return (PWObject)this.MemberwiseClone();
        }


        #region Tree Traversal
        public delegate bool PredicateDelegate(PWObject pwObject);

        public List<PWObject> Select(PredicateDelegate Predicate, bool bDerivedSites)
        {
            List<PWObject> list = new List<PWObject>();
            // This node is tested and added first, ahead of its descendants.
            if (Predicate(this))
                list.Add(this);
            SelectChildren(Predicate, bDerivedSites, list);
            return list;
        }

        public PWObject SelectChild(PredicateDelegate Predicate)
        {
            // Only direct children are tested, in their stored order.
            foreach (PWObject pwObject in Children)
            {
                if (Predicate(pwObject))
                    return pwObject;
            }
            return null;
        }

        private void SelectChildren(PredicateDelegate Predicate, bool bDerivedSites, List<PWObject> list)
        {
            // With bDerivedSites set, a logging function follows its parent's forward derived-site
            // list and any other node follows its own; otherwise the ordinary Children are used.
            ArrayList children = bDerivedSites ? IsLoggingFunction() ? (Parent as PWObject).m_ForwardDerivedSites : m_ForwardDerivedSites : Children;
            
            foreach (PWObject pwObject in children)
            {
                // The Contains check stops duplicates when a node is reached along more than one
                // path, but that node's subtree is still walked again.
                if (Predicate(pwObject) && !list.Contains(pwObject))
                    list.Add(pwObject);
                pwObject.SelectChildren(Predicate, bDerivedSites, list);
            }
        }

        public delegate PWObject RecurseObjectsHandler(PWObject a_objPWObject, object a_objData);
        public PWObject RecurseObjects(RecurseObjectsHandler OnRecurseObjectsHandler, object a_objData)
        {
            // Pre-order: the handler sees this node before its children.
            PWObject objPWObject = OnRecurseObjectsHandler(this, a_objData);
            // A non-null result from the handler stops the whole walk and is passed back up the
            // chain; handlers that always return null visit every node.
            if (objPWObject == null && m_Children != null)
            {
                foreach (PWObject pwobject in m_Children)
                {
                    objPWObject = pwobject.RecurseObjects(OnRecurseObjectsHandler, a_objData);
                    if (objPWObject != null)
                        break;
                }
            }
            return objPWObject;
        }
        #endregion

        #region Tree manipulation
        //This function is a callback from RecurseObjects() when the start time of the parent object is set.
        PWObject SetSelectedDataStart(PWObject a_objPWObject, Object a_objOriginatingPWObject)
        {
            // Writes the field rather than the property, so each descendant does not start a walk
            // of its own.
            a_objPWObject.m_dtSelectedDataStart = (a_objOriginatingPWObject as PWObject).SelectedDataStart;
            return null;
        }

        //This function is a callback from RecurseObjects() when the end time of the parent object is set.
        PWObject SetSelectedDataEnd(PWObject a_objPWObject, Object a_objOriginatingPWObject)
        {
            a_objPWObject.m_dtSelectedDataEnd = (a_objOriginatingPWObject as PWObject).SelectedDataEnd;
            return null;
        }

        /// <summary>
        /// Used to reset selected date ranges for objects.
        /// </summary>
        public void UpdateSelectedChildDates()
        {
            // Assigning each value to itself runs the setters, which push the current dates to all
            // descendants again, including children added after the dates were set.
            SelectedDataStart = SelectedDataStart;
            SelectedDataEnd = SelectedDataEnd;
        }
        #endregion

        #region Load/Save
        public void OnLoad(XmlDocument xmlDocument)
        {
            // Only sites load coordinates.
            if (DataObjectType == ObjectType.Site)
            {
                m_Cordinates = ValmebexPoint.OnLoad(xmlDocument);
            }
        }

        public void OnSave(XmlDocument xmlDocument)
        {
            // Without coordinates, any stale coordinate section is removed so the document matches
            // this object.
            if (m_Cordinates != null)
                m_Cordinates.OnSave(xmlDocument);
            else
                RemoveSiteProperty(xmlDocument, ValmebexPoint.M_ConfigSectionName);
        }
        #endregion

        #region Aux methods
        public static Dictionary<string, string> LoadProperties(XmlDocument doc, string sectionName, bool bAttributes)
        {
            // Only the first matching section is returned; the result is null when the document
            // has no element with that name.
            List<Dictionary<string, string>> sections = BaseLoadProperties(doc, sectionName, bAttributes);
            if (sections == null)
                return null;
            return sections[0];
        }

        public static List<Dictionary<string, string>> BaseLoadProperties(XmlDocument doc, string sectionName, bool bAttributes)
        {
            // GetElementsByTagName searches the whole document, but values are then taken only
            // from direct children of the first LoggerConfig element, which must exist once the
            // section is found.
            XmlNodeList nodeList = doc.GetElementsByTagName(sectionName);

            //If the XmlDocument doesn't contain the section
            if (nodeList == null || nodeList.Count == 0)
                return null;

            List<Dictionary<string, string>> sections = new List<Dictionary<string, string>>();
            XmlElement node = doc.GetElementsByTagName("LoggerConfig")[0] as XmlElement;
            // Each child node is cast to XmlElement, so comments or text directly under
            // LoggerConfig make the loop throw.
            foreach (XmlElement childNode in node)
            {
                if (childNode.Name == sectionName)
                {
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    if (bAttributes)
                    {
                        foreach (XmlNode attribute in childNode.Attributes)
                        {
                            // Undoes the extra escaping done on save: a value A&B is saved as
                            // A&amp;B, serialised as A&amp;amp;B, read back as A&amp;B and turned
                            // into A&B here.
                            properties[attribute.Name] = attribute.Value.Replace("&amp;", "&");
                        }
                    }
                    else
                    {
                        foreach (XmlNode valueNode in childNode)
                        {
                            // Maps each child element's name to its text; a repeated name keeps
                            // the last value.
                            properties[valueNode.Name] = valueNode.InnerText.Replace("&amp;", "&");
                        }
                    }
                    sections.Add(properties);
                }
            }
            return sections;
        }

        public static void SaveSiteProperties(XmlDocument doc, Dictionary<string, string> properties, string sectionName, bool bAttributes)
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            // Wraps the single property set so it goes through the same replace-all path as
            // multiple sections.
            list.Add(properties);
            BaseSaveSiteProperties(doc, list, sectionName, bAttributes);
        }

        public static void RemoveSiteProperty(XmlDocument doc, string sectionName)
        {
            XmlElement xmlElement = doc.GetElementsByTagName("LoggerConfig")[0] as XmlElement;
            // Matches are gathered first and removed afterwards, so the child collection is not
            // changed while it is being enumerated.
            List<XmlElement> elementsToRemove = new List<XmlElement>();
            foreach (XmlElement element in xmlElement)
            {
                if (element.Name == sectionName)
                {
                    elementsToRemove.Add(element);
                }
            }
            foreach (XmlElement element in elementsToRemove)
            {
                xmlElement.RemoveChild(element);
            }
        }

        public static void BaseSaveSiteProperties(XmlDocument doc, List<Dictionary<string, string>> properties, string sectionName, bool bAttributes)
        {
            XmlElement node = doc.GetElementsByTagName("LoggerConfig")[0] as XmlElement;
            // Every existing section with this name is removed before the new ones are appended,
            // so saving replaces sections instead of adding to them.
            RemoveSiteProperty(doc, sectionName);

            foreach (Dictionary<string, string> tmpProperties in properties)
            {

                XmlElement newChildNode = doc.CreateElement(sectionName);
                // New sections go at the end of LoggerConfig, one per dictionary, in list order.
                node.AppendChild(newChildNode);
                foreach (string key in tmpProperties.Keys)
                {
                    // Each value is escaped here before the XML writer escapes it again;
                    // LoadProperties reverses this step.
                    string value = tmpProperties[key].Replace("&", "&amp;");
                    if (bAttributes)
                    {
                        // Keys become attribute or element names, so they must be valid XML names.
                        XmlAttribute newAttribute = doc.CreateAttribute(key);
                        newAttribute.Value = value;
                        newChildNode.Attributes.Append(newAttribute);
                    }
                    else
                    {
                        XmlElement newRawTextNode = doc.CreateElement(key);
                        newRawTextNode.InnerText = value;
                        newChildNode.AppendChild(newRawTextNode);
                    }
                }
            }
        }
        #endregion

        #region Get methods
        public List<PWObject> GetMappedLoggers()
        {
            // Returns the sites in this subtree, this node included, that have coordinates.
            List<PWObject> list = GetLoggers();
            return list.FindAll(delegate(PWObject pwObject)
            {
                return pwObject.GetCoordinates() != null;
            });
        }

        public List<PWObject> GetLoggers()
        {
            // Follows ordinary children only, not derived-site links.
            return Select(delegate(PWObject pwObject)
            {
                return (pwObject.DataObjectType == ObjectType.Site);
            }, false);
        }

        public ValmebexPoint GetMapCentre()
        {
            List<PWObject> list = GetMappedLoggers();
            // Null when no site in the subtree has coordinates.
            if (list.Count == 0)
            {
                return null;
            }
            // The extremes start at the opposite limits, so the first logger sets both bounds.
            double maxLongitude = double.MinValue;
            double maxLatitude = double.MinValue;
            double minLongitude = double.MaxValue;
            double minLatitude = double.MaxValue;
            foreach (PWObject logger in list)
            {
                maxLongitude = (logger.GetCoordinates().m_x > maxLongitude) ? logger.GetCoordinates().m_x : maxLongitude;
                maxLatitude = (logger.GetCoordinates().m_y > maxLatitude) ? logger.GetCoordinates().m_y : maxLatitude;
                minLongitude = (logger.GetCoordinates().m_x < minLongitude) ? logger.GetCoordinates().m_x : minLongitude;
                minLatitude = (logger.GetCoordinates().m_y < minLatitude) ? logger.GetCoordinates().m_y : minLatitude;
            }
            // The result is the centre of the bounding box, not the average of the points: loggers
            // at (1, 50), (2, 51) and (3, 54) give (2, 52).
            return new ValmebexPoint(minLongitude + ((maxLongitude - minLongitude) / 2.0), minLatitude + ((maxLatitude - minLatitude) / 2.0));
        }
        #endregion

        #region Menu support
        public bool CanDragToMap()
        {
            // Only a non-derived site that has no coordinates yet may be dragged onto the map.
            return DataObjectType == ObjectType.Site && !IsDerivedSite && m_Cordinates == null;
        }
        
        public bool CanMap()
        {
            bool blnMap = false;
            // The root can always be mapped. A group or subgroup can be mapped only when something
            // in its subtree has coordinates, and a non-derived site only when it has coordinates
            // itself. All other types cannot be mapped.
            if (this.DataObjectType == ObjectType.Root)
            {
                blnMap = true;
            }
            else if (DataObjectType == ObjectType.Group || DataObjectType == ObjectType.SubGroup)
            {
                blnMap = Select(delegate(PWObject pwObject)
                {
                    return pwObject.GetCoordinates() != null;
                }, false).Count > 0;
            }
            else if (DataObjectType == ObjectType.Site && !IsDerivedSite)
            {
                blnMap = !(m_Cordinates == null);
            }
            return blnMap;
        }
        #endregion
    }
}
