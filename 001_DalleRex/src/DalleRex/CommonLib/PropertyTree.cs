using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// PropertyTree provides an extension to the standard TreeView control. 
	/// The primary purpose of this control is to allow you to treat node expansion
	/// much more like a typical property editor. In essence it causes the node to 
	/// “accordion” open and closed as it is selected. This is accomplished by listening 
	/// to the "AfterSelect" event and collapsing previously expanded nodes. If a node is
	/// selected that is expanded then it is collapsed.
	/// </summary>
	public class PropertyTree : TreeView
	{
		public PropertyTree() : base()
		{
			this.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnAfterSelect);	
		}

		/// <summary>
		/// Listens for selection in order to collapse/expand nodes
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAfterSelect(object sender, TreeViewEventArgs e)
		{
			// Allow property like editing
			// 0 & 1 are reserved for the open and closed node images
			if(e.Node.ImageIndex <= 1) 
			{
				// Look at the parent. If no parent then we are a root node.
				// Root walk Nodes collection else walk Parent nodes collection
				TreeNodeCollection nodes = (e.Node.Parent != null) ? e.Node.Parent.Nodes : this.Nodes;
            
				// Loop through all of the peer nodes
				foreach(TreeNode peerNode in nodes)
				{
					// if this peer node is not me then collapse it
					if(peerNode != e.Node)
						peerNode.Collapse();
				}

				// if I am expanded then you collapse me; otherwise expand me 
				if( e.Node.IsExpanded ) 
				{
					e.Node.Collapse();
				}
				else 
				{
					e.Node.Expand();

					// then set me to the first child
					this.SelectedNode = e.Node.FirstNode;
				}
			}
		}		
	}
}
