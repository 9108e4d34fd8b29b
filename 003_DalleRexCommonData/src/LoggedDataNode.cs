/*
 * Tree node for logged data tied to a file. Create passes this type to BaseFileNode.Create and
 * casts the node it returns.
 */
using System.IO;

namespace DalleRex.CommonData
{
    public class LoggedDataNode : BaseFileNode
    {
        protected LoggedDataNode(string name, BaseNode parent)
            : base(NodeType.LoggedData, name, parent)
        {
        }

        public static LoggedDataNode Create(string name, BaseNode parent, bool isExpanded, FileInfo relatedfile)
        {
            LoggedDataNode node = (LoggedDataNode)BaseFileNode.Create(typeof(LoggedDataNode), name, parent, isExpanded, relatedfile);
            return node;
        }
    }
}
