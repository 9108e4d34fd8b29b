/*
 * Builds a named tree of nodes, each with a type from a flag-style enumeration, a parent and a
 * child list. Derived nodes have protected constructors and are made through static Create
 * methods. These use reflection to call the constructor, set the expanded state and register the
 * node with its parent. A node's identity rests on its name plus its type name, which governs
 * equality, hashing and the duplicate check among children.
 */
using System;

namespace DalleRex.CommonData
{
    public class BaseNode
    {
        /// <summary>
        /// Each value is a separate bit, so values can be combined with a bitwise or.
        /// </summary>
        [Flags]
        public enum NodeType
        {
            Unknown = 0x00,
            Root = 0x01,
            Group = 0x02,
            SubGroup = 0x04,
            Site = 0x08,
            LoggedData = 0x10,
            SetupData = 0x20,
            EventData = 0x40,
            SignalTest = 0x80
        }

        public NodeType Type { get; private set; }
        public string Name { get; private set; }
        public BaseNode Parent { get; private set; }
        private System.Collections.Generic.List<BaseNode> Children { get; set; }
        public bool IsExpanded { get; private set; }

        protected BaseNode(NodeType type, string name, BaseNode parent)
        {
            Type = type;
            Name = name;
            Parent = parent;
            Children = new System.Collections.Generic.List<BaseNode>();
            IsExpanded = false;
        }
        static protected BaseNode Create(System.Type reflectionType, string name, BaseNode parent)
        {
            return BaseNode.Create(reflectionType, name, parent, false);
        }
        static protected BaseNode Create(System.Type reflectionType, string name, BaseNode parent, bool isExpanded)
        {
            // NonPublic is needed to reach the protected constructors of derived nodes.
            // reflectionType must derive from BaseNode and have a constructor taking a name and a
            // parent; otherwise this line or the next one throws.
            BaseNode bn = Activator.CreateInstance(reflectionType, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new object[] { name, parent }, null) as BaseNode;
            bn.IsExpanded = isExpanded;
            if (bn.Parent != null)
            {
                // AddChild skips the add when an equal child already exists, but the node is still
                // returned with its parent set.
                bn.Parent.AddChild(bn);
            }
            return bn;
        }

        public bool ChildExists(BaseNode child)
        {
            return Children.Exists(delegate(BaseNode node)
                                    {
                                        // Searches the whole subtree depth first, not only the
                                        // direct children.
                                        return node.Equals(child) || node.ChildExists(child);
                                    }
                                  );
        }
        public bool AddChild(BaseNode child)
        {
            bool success = false;
            // Contains uses the overridden Equals, so a second child with the same name and type
            // is refused and false is returned.
            if( success = !this.Children.Contains(child) )
            {
                this.Children.Add(child);
            }
            return success;
        }
        public bool RemoveChild(BaseNode child)
        {
            bool success = false;
            if( success = this.Children.Contains(child) )
            {
                this.Children.Remove(child);
            }
            return success;
        }

        public override bool Equals(object obj)
        {
            // Nodes are equal when name and type match, whatever their parents; obj must not be
            // null.
            return this.ToString().Equals(obj.ToString());
        }
        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }
        public override string ToString()
        {
            // A group named North gives "NorthGroup".
            return this.Name + this.Type.ToString();
        }
    }

    public class GroupNode : BaseNode
    {
        protected GroupNode(string name, BaseNode parent)
            : base(NodeType.Group, name, parent)
        {
        }
        /// <summary>
        /// The way to build a GroupNode outside derived classes, since its constructor is
        /// protected.
        /// </summary>
        static public GroupNode Create(string name, BaseNode parent, bool isExpanded)
        {
            return BaseNode.Create(typeof(GroupNode), name, parent, isExpanded) as GroupNode;
        }
    }

    public class SubGroupNode : BaseNode
    {
        protected SubGroupNode(string name, BaseNode parent)
            : base(NodeType.SubGroup, name, parent)
        {
        }
        static public SubGroupNode Create(string name, BaseNode parent, bool isExpanded)
        {
            return BaseNode.Create(typeof(SubGroupNode), name, parent, isExpanded) as SubGroupNode;
        }
    }
}
