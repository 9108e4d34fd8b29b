/*
 * Base of a tree of named objects such as root, groups, sub groups, sites and their data. Each
 * object holds its parent and a lazily created Children list, and setting Parent moves it from the
 * old parent's list to the new one's. Path, FullName, LongName, ToolTipText and GetAssociatedSite
 * are read off this tree. CompareTo defers to a shared static CompareEvent when one is attached
 * and otherwise compares names. BaseFileNode and EventNode attach a file to nodes made through
 * BaseNode.Create.
 */
using System;
using System.Collections;

namespace DalleRex.CommonData
{
	[System.Serializable]
	public abstract class BasePWObject : IComparable
	{
		#region Private Member Data for Setting and Property
        /// <summary>
        /// The result is returned straight from CompareTo, so it follows IComparable's sign
        /// convention.
        /// </summary>
        public delegate int CompareEventHandler(BasePWObject objPWObject1, BasePWObject objPWObject2);

        private string				m_LoggerFamily           =	"";
		private string				m_phoneNumber			 =	"";
		private BasePWObject		m_Parent;
		private ObjectType			m_DataType;
		private ObjectType			m_SubDataType;
		/// <summary>
		/// Protected and possibly null: subclasses reading the field directly can see null, while
		/// the Children getter creates the list on first use.
		/// </summary>
		protected ArrayList			m_Children;
		private string				m_strName				 =	"";
		/// <summary>
		/// Both dates start at new DateTime(0), which equals DateTime.MinValue, until set.
		/// </summary>
		private DateTime			m_DataStart				 =	new DateTime(0);
		private DateTime			m_DataEnd				 =	new DateTime(0);
		private string				m_SerialNumber			 =  string.Empty;
		private string				m_SiteID				 =	string.Empty;
		private bool				m_IsExpanded			 =  false;
		private string				m_Notes;
		#endregion

		#region Constructors
		/// <summary>
		/// The parent is stored directly, not through the Parent setter, so the new object is not
		/// added to the parent's Children.
		/// </summary>
		protected	BasePWObject(			ObjectType	a_enuObjectType	,
											  string	a_strName		,
											  BasePWObject	a_objParentPWObject
										)
		{
			m_DataType											=	a_enuObjectType;
			m_strName											=	a_strName;
			m_Parent											=	a_objParentPWObject;
		}
		#endregion

        #region Events
        /// <summary>
        /// Static, so one handler orders every BasePWObject. With several subscribers, CompareTo
        /// gets the last one's result.
        /// </summary>
        public static event CompareEventHandler CompareEvent;
        #endregion
        #region Properties
        public abstract DateTime SelectedDataStart { get; set; }
        public abstract DateTime SelectedDataEnd { get; set; }
        public BasePWObject Parent                      { get { return m_Parent;  } set { 
            // Removing before adding moves the object between parents. Reassigning the same parent
            // puts it at the end of that list.
            if (m_Parent != null) m_Parent.Children.Remove(this);
            m_Parent = value;
            if (m_Parent != null) m_Parent.Children.Add(this);
                 } }
		public ObjectType DataObjectType				{ get { return m_DataType;  } }
		public ObjectType SubDataObjectType    			{ get { return m_SubDataType;} set { m_SubDataType = value; } }
		public string Notes								{ get { return m_Notes;  } set { m_Notes = value; } }
		public DateTime DataStart						{ get { return m_DataStart;  } set { m_DataStart = value; } }
		public DateTime DataEnd							{ get { return m_DataEnd;  } set { m_DataEnd = value; } }
        public virtual string ToolTipText
        {
            get
            {
                // For a site, a LoggerFamily of exactly "DeltaSeries" shows the localised text,
                // and any other family shows as stored. LoggerFamily must not be null here, since
                // Equals is called on it.
                string logger = this.DataObjectType == ObjectType.Site ? (this.LoggerFamily.Equals("DeltaSeries") ? Language.srDeltaSeries : this.LoggerFamily) : string.Empty;
                string name = this.DataObjectType == ObjectType.Site ? string.Format("{0} {1}", logger, this.Name) : string.Empty;
                string mob = this.DataObjectType == ObjectType.Site ? (!string.IsNullOrEmpty(this.PhoneNumber) ? string.Format("\r\n {0}\t : {1}", Language.srMob, this.PhoneNumber) : string.Empty) : string.Empty;
                string siteID = this.DataObjectType == ObjectType.Site ? (!string.IsNullOrEmpty(this.SiteID) ? string.Format("\r\n {0}\t : {1}", Language.srSiteID, this.SiteID) : string.Empty) : string.Empty;
                string serial = this.DataObjectType == ObjectType.Site ? (!string.IsNullOrEmpty(this.SerialNumber) ? string.Format("\r\n {0}\t : {1}", Language.srSerial, this.SerialNumber) : string.Empty) : string.Empty;
                // Non-site objects show only their name. A site shows family and name, then one
                // tab-aligned line each for a non-empty phone, site ID and serial.
                return this.DataObjectType == ObjectType.Site ? string.Format("{0}{1}{2}{3}", name, mob, siteID, serial) : this.Name;
            }
        }
		public string DataObjectTypeDesc
		{
			get
			{
				string strDesc						=						"";
				// Any type not listed gives an empty description.
				switch(this.DataObjectType)
				{
					case ObjectType.Root:						strDesc			   = "Root";					break;
					case ObjectType.Group:						strDesc			   = "Group";					break;
					case ObjectType.SubGroup:					strDesc			   = "Sub Group";				break;
					case ObjectType.Site:						strDesc			   = "Site";					break;
					case ObjectType.LoggedData:					strDesc			   = "Logged Data";				break;
					case ObjectType.SetupData:					strDesc			   = "Setup Data";				break;
					case ObjectType.EventData:					strDesc			   = "Event Data";				break;
				}

				return strDesc;
			}
		}
		public string Name												{ get { return m_strName; }
																		  set { m_strName = value; } }
		public string Path
		{
			get
			{
				string strPath					                        = "";
				BasePWObject						objPWObject					= this.Parent;

				while(objPWObject != null)
				{
					// An ancestor whose type value is above SubGroup adds its Name, while others
					// add their type description. Each is prepended with a trailing backslash, so
					// nearer ancestor X under Y gives "Y\X\", and an object without a parent gets
					// "".
					strPath			= string.Format("{0}\\{1}", 
						(int)objPWObject.DataObjectType > (int)ObjectType.SubGroup ? objPWObject.Name : objPWObject.DataObjectTypeDesc,
						strPath);
					objPWObject		= objPWObject.Parent;
				}

				return strPath;
			}
		}
		/// <summary>
		/// A non-empty Path already ends with a backslash, so the name follows it directly.
		/// </summary>
		public string FullName											{ get { return this.Path + this.Name; }	}
		public string LongName											{ get { return GetLongName();										} }
		public string LoggerFamily                                      { get { return this.m_LoggerFamily;                                 } 
                                                                          set { this.m_LoggerFamily = value;                                } }
		public string PhoneNumber                                       { get { return this.m_phoneNumber;                                  } 
                                                                          set { this.m_phoneNumber = value;                                 } }
        public string SerialNumber                                      { get { return this.m_SerialNumber;                                 } 
                                                                          set { this.m_SerialNumber = value;                                } }
        public string SiteID                                            { get { return this.m_SiteID;                                       } 
                                                                          set { this.m_SiteID = value;                                      } }
        public ArrayList Children                                       { get { if (m_Children == null) m_Children = new ArrayList();
                                                                                return m_Children;                                          }
                                                                          set { m_Children = value;                                         } }
        public bool IsExpanded                                          { get { return m_IsExpanded;                                        }
                                                                          set { m_IsExpanded = value;                                       } }
		#endregion

        #region Member Functions
        public BasePWObject GetAssociatedSite()
		{
			BasePWObject	objPWObject						=				null;

			// Types valued above Site return only the immediate parent, which may be null. Site
			// returns itself, and all other types return null.
			if((int)this.DataObjectType > (int)ObjectType.Site)
			{
				objPWObject									=				this.Parent;
			}
			else if(this.DataObjectType == ObjectType.Site)
			{
				objPWObject									=				this;
			}

			return objPWObject;
		}
		#endregion

		#region override System.Obect
		public override string ToString()
		{
			return this.Name;
		}
		public int CompareTo(object obj)
        {
            // With no handler, the ToString values, that is the Names, are compared with
            // string.CompareTo. A non-BasePWObject argument throws InvalidCastException here,
            // while the handler path receives null for it through the as-cast.
            if (CompareEvent == null)
                return this.ToString().CompareTo(((BasePWObject)obj).ToString());

            return CompareEvent(this, obj as BasePWObject);
        }
		#endregion
		
		protected virtual string GetLongName()
		{
			string name							   = this.Name;
			if((int)this.DataObjectType > (int)ObjectType.Site)
			{
				// Objects valued above Site get their parent's name in front, for example "North -
				// Flow", so their Parent must be set.
				name							   = string.Format("{0} - {1}", this.Parent.Name, name);
			}
			return name;
		}

        /// <summary>
        /// Matches by reference, not by name, and searches every level below this object
        /// depth-first.
        /// </summary>
        public bool ChildExists(BasePWObject child)
        {
            foreach (BasePWObject item in this.Children)
            {
                if (item == child)
                    return true;
                else if (item.ChildExists(child))
                    return true;
            }

            return false;
        }
    }

    public class BaseFileNode : BaseNode
    {
        public System.IO.FileInfo FileLocation { get; set; }
        protected BaseFileNode(NodeType type, string name, BaseNode parent)
            : base(type, name, parent)
        {
        }
        static protected BaseFileNode Create(System.Type reflectionType, string name, BaseNode parent, bool isExpanded, System.IO.FileInfo relatedfile)
        {
            // reflectionType must yield a BaseFileNode, since the as-cast result is used without a
            // null check.
            BaseFileNode bfn = BaseNode.Create(reflectionType, name, parent, isExpanded) as BaseFileNode;
            bfn.FileLocation = relatedfile;
            return bfn;
        }
    }

    public class EventNode : BaseFileNode
    {
        protected EventNode(string name, BaseNode parent)
            : base(NodeType.EventData, name, parent)
        {
        }
        /// <summary>
        /// The constructor is protected, so instances come from this factory, which passes
        /// typeof(EventNode) so that the created node can be cast back to EventNode.
        /// </summary>
        static public EventNode Create(string name, BaseNode parent, bool isExpanded, System.IO.FileInfo relatedfile)
        {
            return BaseFileNode.Create(typeof(EventNode), name, parent, isExpanded, relatedfile) as EventNode;
        }
    }

}
