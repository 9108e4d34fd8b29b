/*
 * Tree object that links to a parent, a list of children and file information, and carries a name
 * and an object type that are fixed at construction. The shorter constructor takes the name from
 * the file information's FileName, so it needs non-null file information. Constructing a node sets
 * its Parent but does not add it to that parent's Children, so callers must add it there
 * themselves.
 */
using System.Collections;

namespace DalleRex.CommonData
{
    #region PWBase
    public class PDAPWObject
    {
        #region De/Constructors
        /// <summary>
        /// Construct PWBase
        /// </summary>
        public PDAPWObject(PDAPWObject a_objParentObject, FileInformation a_objFileInformation, ObjectType a_objDataObjectType)
            : this(a_objParentObject, a_objFileInformation, a_objDataObjectType, a_objFileInformation.FileName)
        {
        }

        public PDAPWObject(PDAPWObject a_objParentObject, FileInformation a_objFileInformation, ObjectType a_objDataObjectType, string a_strName)
        {
            Parent = a_objParentObject;
            FileInfo = a_objFileInformation;
            m_objDataObjectType = a_objDataObjectType;
            m_strName = a_strName;
        }
        #endregion

        #region Class members
        /// <summary>
        /// Starts empty. The Children setter replaces the whole list instead of merging into it.
        /// </summary>
        ArrayList        m_objChildObject = new ArrayList();
        PDAPWObject      m_objParentObject = null;
        FileInformation  m_objFileInformation = null;
        /// <summary>
        /// Readonly and assigned only in the constructor, so this Site default is always
        /// overwritten.
        /// </summary>
        readonly ObjectType  m_objDataObjectType = ObjectType.Site;
        private string   m_strName = "";

        public PDAPWObject Parent
        {
            set
            {
                m_objParentObject = value;
            }
            get
            {
                return m_objParentObject;
            }
        }

        public ArrayList Children
        {
            set
            {
                m_objChildObject = value;
            }
            get
            {
                return m_objChildObject;
            }
        }

        public FileInformation FileInfo
        {
            set
            {
                m_objFileInformation = value;
            }
            get
            {
                return m_objFileInformation;
            }
        }

        public string Name
        {
            get { return m_strName; }
        }

        public ObjectType DataObjectType
        {
            get
            {
                return m_objDataObjectType;
            }
        }

        #endregion Class members 
    }
    #endregion
}
