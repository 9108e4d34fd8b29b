/*
 * Declares the delegate type for handlers told that a tree node was selected.
 */
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	public delegate void AfterNodeSelectedEventHandler(object sender , TreeViewEventArgs e);
}
