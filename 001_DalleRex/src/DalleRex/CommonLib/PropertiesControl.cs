/*
 * Builds a two-pane settings view: a left-docked tree of category and page nodes, a splitter, and
 * a scrolling panel that holds every page control and shows one at a time. Category nodes have a
 * null Tag. A page node's Tag is its control, and that control's Tag points back to the node, so
 * lookups in either direction go through Tag. AddCategory and AddPage build the tree. Selecting a
 * page node hides the other pages in Pages, shows the chosen one and raises the subscriber event.
 * Lookups and removals walk the tree recursively, testing a whole level before descending into it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Xml.XPath;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Windows.Forms.Design;

namespace DalleRex.CommonLib
{
    /// <summary>
    /// Summary description for PropertiesControl.
    /// </summary>
    public class PropertiesControl : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        internal PropertyTree trvProperties;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel pnlTabs;
        /// <summary>
        /// Backing delegate for the event below; AfterSelect invokes it, and only for page nodes.
        /// </summary>
        private AfterNodeSelectedEventHandler m_AfterNodeSelected;

        private int m_iTreeViewWidth = 100;
        /// <summary>
        /// Holds each control passed to AddPage, in add order; AfterSelect hides all but the
        /// selected entry and FitPages sizes to the largest entries.
        /// </summary>
        public ArrayList Pages = new ArrayList();

        public event AfterNodeSelectedEventHandler OnAfterNodeSelectedEventHandler
        {
            add
            {
                m_AfterNodeSelected += value;
            }
            remove
            {
                m_AfterNodeSelected -= value;
            }
        }

        /// <summary>
        /// Only SetAutoSize writes this flag, which also sets the Dock of the pages already
        /// present, so the flag and their docking change together.
        /// </summary>
        bool m_blnAutoSizeControls = false;
        public bool DockFillPages
        {
            get
            {
                return m_blnAutoSizeControls;
            }
            set
            {
                SetAutoSize(value);
            }
        }

        public Control SelectedPage
        {
            get
            {
                // A category node has no Tag, so selecting one makes this return null.
                TreeNode trnSelected = this.trvProperties.SelectedNode;
                if (trnSelected != null)
                {
                    return trnSelected.Tag as Control;
                }
                return null;
            }
            set
            {
                //criteria for setting a particular page
                TreeNode trnSelected = FindNode(value);
                // FindNode returns null for a null or unknown control, leaving the selection as it
                // was; setting SelectedNode raises AfterSelect, which swaps the visible page.
                if (trnSelected != null)
                {
                    trvProperties.SelectedNode = trnSelected;
                }
            }
        }

        public int TreeWidth
        {
            get
            {
                return trvProperties.Width;
            }
            set
            {
                trvProperties.Width = value;
            }
        }

        public PropertiesControl()
        {
            InitializeComponent();
            m_iTreeViewWidth = trvProperties.Width;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Code for Designer
        /// <summary>
        /// The tree is added to Controls last, so it is docked first, then the splitter
        /// (left-docked by default), and the Fill panel takes the remaining width; reordering the
        /// Add calls changes this layout.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PropertiesControl));
            this.trvProperties = new DalleRex.CommonLib.PropertyTree();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.pnlTabs = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // trvProperties
            // 
            this.trvProperties.Dock = System.Windows.Forms.DockStyle.Left;
            this.trvProperties.HideSelection = false;
            this.trvProperties.HotTracking = true;
            this.trvProperties.ImageList = this.imageList1;
            this.trvProperties.Location = new System.Drawing.Point(0, 0);
            this.trvProperties.Name = "trvProperties";
            this.trvProperties.ShowLines = false;
            this.trvProperties.ShowPlusMinus = false;
            this.trvProperties.ShowRootLines = false;
            this.trvProperties.Size = new System.Drawing.Size(120, 288);
            this.trvProperties.TabIndex = 2;
            this.trvProperties.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.trvProperties_AfterExpand);
            this.trvProperties.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.trvProperties_AfterCollapse);
            this.trvProperties.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.trvProperties_AfterSelect);
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(120, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 288);
            this.splitter1.TabIndex = 3;
            this.splitter1.TabStop = false;
            // 
            // pnlTabs
            // 
            this.pnlTabs.AutoScroll = true;
            this.pnlTabs.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlTabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTabs.Location = new System.Drawing.Point(123, 0);
            this.pnlTabs.Name = "pnlTabs";
            this.pnlTabs.Size = new System.Drawing.Size(349, 288);
            this.pnlTabs.TabIndex = 4;
            // 
            // PropertiesControl
            // 
            this.Controls.Add(this.pnlTabs);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.trvProperties);
            this.Name = "PropertiesControl";
            this.Size = new System.Drawing.Size(472, 288);
            this.Load += new System.EventHandler(this.PropertiesControl_Load);
            this.ResumeLayout(false);
        }
        #endregion

        #region Public Methods

        //Add a category for properties
        public TreeNode AddCategory(string strCategory)
        {
            return AddCategory(strCategory, null);
        }
        public TreeNode AddCategory(string strCategory, TreeNode objParent)
        {
            // A null parent means the root level; Add does not check names, so duplicate category
            // names are possible.
            TreeNodeCollection nodes = (objParent != null) ? objParent.Nodes : this.trvProperties.Nodes;
            TreeNode trnNode = nodes.Add(strCategory);
            // Image 0 when unselected, 1 when selected; AfterExpand and AfterCollapse also switch
            // root ImageIndex between 1 and 0.
            trnNode.ImageIndex = 0;
            trnNode.SelectedImageIndex = 1;

            return trnNode;
        }

        //Add tab for a category
        public Control AddPage(TreeNode trnParent, Control objControl)
        {
            // The page goes into Pages, the panel and the tree, and it stays hidden until its node
            // is selected.
            Pages.Add(objControl);
            objControl.Top = 0;
            objControl.Left = 0;
            objControl.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            objControl.Visible = false;
            // Pages added after DockFillPages is set take the fill docking here; SetAutoSize
            // handles pages already present.
            if (DockFillPages)
                objControl.Dock = DockStyle.Fill;
            this.pnlTabs.Controls.Add(objControl);
            // The node text is the control's Text at this moment, and GetPageNode matches against
            // this node text.
            TreeNode objTreeNode = trnParent.Nodes.Add(objControl.Text);
            objTreeNode.ImageIndex = 3;
            objTreeNode.SelectedImageIndex = 2;

            objTreeNode.Tag = objControl;
            // Two-way link: the node's Tag is read by FindNode, GetCategoryPages and AfterSelect,
            // and the control's own Tag is overwritten with its node.
            objControl.Tag = objTreeNode;

            return objControl;
        }
        //Remove a page
        public void RemovePage(Control a_control)
        {
            // The control leaves the panel first; then each root subtree is searched, and the
            // search stops at the first node whose Tag is this control.
            this.pnlTabs.Controls.Remove(a_control);

            if (trvProperties.Nodes.Count > 0)
                foreach (TreeNode trnChild in trvProperties.Nodes)
                    if (RemovePageOrNode(trnChild, a_control, null))
                        return;

        }

        //Remove a category or child node from the current tree view.
        public void RemoveCategory(TreeNode nodeToRemove)
        {
            // TreeNode.Remove takes the whole subtree, so the pages under a removed category leave
            // the tree but stay in pnlTabs and Pages.
            if (trvProperties.Nodes.Count > 0)
                foreach (TreeNode trnChild in trvProperties.Nodes)
                    if (RemovePageOrNode(trnChild, null, nodeToRemove))
                        return;

        }
        //Find a child for a match and remove it.
        private bool RemovePageOrNode(TreeNode parent, Control controlToRemove, TreeNode nodeToRemove)
        {
            // The parent itself is tested first, then its direct children, then each child's
            // subtree; a true result stops every outer loop. With both arguments null nothing
            // matches.
            if (controlToRemove != null && parent.Tag == controlToRemove)
            {
                parent.Remove();
                return true;
            }
            else if (nodeToRemove != null && parent == nodeToRemove)
            {
                parent.Remove();
                return true;
            }

            //Test nodes of this parent.
            foreach (TreeNode child in parent.Nodes)
            {
                // When a control is given, only Tags are compared and node identity is not tested.
                if (controlToRemove != null)
                {
                    if (child.Tag == controlToRemove)
                    {
                        child.Remove();
                        // Returning right after Remove means the loop never advances over the
                        // collection it just changed.
                        return true;
                    }
                }
                else if (nodeToRemove != null)
                {
                    if (nodeToRemove == child)
                    {
                        child.Remove();
                        return true;
                    }
                }
            }
            //Test the children of every child.
            foreach (TreeNode child in parent.Nodes)
                if (RemovePageOrNode(child, controlToRemove, nodeToRemove))
                    return true;
            return false;
        }
        //Get the page node object for the control
        public Control GetPageNode(string name)
        {
            // Returns the first node whose text matches ignoring case; if that node is a category
            // (null Tag) or its Tag is not a Control, the result is null.
            TreeNode trnPage = FindNode(null, name, null);
            if (trnPage != null && trnPage.Tag != null)
            {
                return trnPage.Tag as Control;
            }
            return null;
        }
        private TreeNode FindNode(Control control)
        {
            // Passing null on would make FindNode match nothing anyway, because both criteria
            // would be null.
            if (control == null)
                return null;

            return FindNode(control, null, null);
        }
        private TreeNode FindNode(Control objToFind, string name, TreeNode objParent)
        {
            TreeNode objFoundTreeNode = null;

            // A name takes precedence, and when it is given, Tags are not examined. All nodes of a
            // level are tested before any child level. Example: roots A and B, where A has a child
            // "X" and B is named "x"; searching "X" returns B.
            TreeNodeCollection nodes = (objParent != null) ? objParent.Nodes : this.trvProperties.Nodes;
            foreach (TreeNode trnChildNode in nodes)
            {
                //Test node and objects of this parent.
                if (name != null)
                {
                    if (trnChildNode.Text.ToUpper() == name.ToUpper())
                    {
                        objFoundTreeNode = trnChildNode;
                        return objFoundTreeNode;
                    }
                }
                else if (objToFind != null)
                {
                    Control ctlTemp;
                    // Categories are skipped for the control comparison, but their children are
                    // still searched in the loop below.
                    if (trnChildNode.Tag == null)
                        continue;

                    ctlTemp = trnChildNode.Tag as Control;
                    if (ctlTemp != null)
                    {
                        if (objToFind == ctlTemp)
                        {
                            objFoundTreeNode = trnChildNode;
                            return objFoundTreeNode;
                        }
                    }
                }
            }
            //Test children.
            foreach (TreeNode trnChildNode in nodes)
            {
                TreeNode trnTemp = FindNode(objToFind, name, trnChildNode);
                if (trnTemp != null)
                    return trnTemp;
            }
            return null; //couldn't find the child
        }

        //Find a category node.
        public TreeNode GetCategoryNode(string strCategoryName)
        {
            return GetCategoryNode(strCategoryName, null);
        }
        public TreeNode GetCategoryNode(string strCategoryName, TreeNode objParent)
        {
            // The first node found in the subtree decides the result: if it is a page (non-null
            // Tag), null is returned even when a category of that name sits deeper.
            TreeNode objFoundTreeNode = FindNode(null, strCategoryName, objParent);
            if (objFoundTreeNode != null && objFoundTreeNode.Tag == null)
            {
                return objFoundTreeNode;
            }

            return null;
        }

        //Gets a list of node names (categories)
        public ArrayList GetCategories()
        {
            return GetCategories(null);
        }
        public ArrayList GetCategories(TreeNode objParent)
        {
            // Lists only the direct children of one level by text, leaving out pages; nested
            // categories are not included.
            ArrayList oAlist = new ArrayList();
            TreeNodeCollection nodes = (objParent != null) ? objParent.Nodes : this.trvProperties.Nodes;

            foreach (TreeNode trnChildNode in nodes)
            {
                if (trnChildNode.Tag == null)
                {
                    oAlist.Add(trnChildNode.Text);
                }
            }
            return oAlist;
        }

        //Gets a collection of pages below a node.
        public ArrayList GetCategoryPages(string strCategoryName)
        {
            // If the category is not found, the parent is null and the pages at the root level are
            // listed instead.
            return GetCategoryPages(strCategoryName, GetCategoryNode(strCategoryName));
        }
        public ArrayList GetCategoryPages(string strCategoryName, TreeNode objParent)
        {
            ArrayList oAlist = new ArrayList();
            TreeNodeCollection nodes = (objParent != null) ? objParent.Nodes : this.trvProperties.Nodes;

            foreach (TreeNode trnChildNode in nodes)
            {
                if (trnChildNode.Tag != null)
                {
                    // Returns the Tag objects, the page controls, of direct children only.
                    oAlist.Add(trnChildNode.Tag);
                }
            }
            return oAlist;
        }

        public void FitPages()
        {
            // Height and width maxima are taken separately, so they may come from different pages;
            // with no pages both stay 0.
            int height = 0;
            int width = 0;
            foreach (Control page in Pages)
            {
                if (page.Height > height)
                    height = page.Height;
                if (page.Width > width)
                    width = page.Width;
            }
            // The parent's height changes by (tallest page − this control's height); example:
            // Height 288, tallest page 200, so the parent shrinks by 88.
            Parent.Height -= this.Height;
            Parent.Height += height;
            // The page area is Width minus the tree and splitter widths; example: 472 − (120 + 3)
            // = 349, so a widest page of 400 grows the parent by 51.
            Parent.Width += width - (Width - (trvProperties.Width + splitter1.Width));
        }

        private void SetAutoSize(bool a_blnFill)
        {
            // The flag is stored first so AddPage applies it to later pages; the loop re-docks
            // every control now in the panel.
            m_blnAutoSizeControls = a_blnFill;
            foreach (Control objControl in this.pnlTabs.Controls)
            {
                if (a_blnFill)
                {
                    objControl.Dock = DockStyle.Fill;
                }
                else
                {
                    objControl.Dock = DockStyle.None;
                }
            }
        }
        #endregion

        #region Events

        private void trvProperties_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // A category node changes neither the visible page nor raises the event.
            if (e.Node.Tag != null)
            {
                //Is a page.
                Control ctlPage = e.Node.Tag as Control;
                // Hiding every other page before showing this one keeps exactly one page visible.
                foreach (Control page in Pages)
                {
                    if (page != ctlPage)
                        page.Visible = false;
                }
                ctlPage.Visible = true;

                if (m_AfterNodeSelected != null)
                {
                    // The sender is this control, and e.Node is the selected page node.
                    m_AfterNodeSelected(this, e);
                }
            }
        }

        private void trvProperties_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // Only root nodes react: the icon switches, and then the first visible page in Pages
            // is looked for among this node's direct children.
            if (e.Node.Parent == null)
            {
                e.Node.ImageIndex = 1;

                TreeNodeCollection nodes = e.Node.Nodes;
                foreach (Control page in Pages)
                {
                    if (page.Visible)
                    {
                        foreach (TreeNode node in nodes)
                        {
                            if ((node.Tag as Control) == page)
                            {
                                // Setting SelectedNode raises AfterSelect, which runs the page
                                // swap and the subscriber event again.
                                trvProperties.SelectedNode = node;
                                break;
                            }
                        }
                        // This break ends the search after the first visible page, whether or not
                        // that page sits under the expanded node.
                        break;
                    }
                }
            }
        }

        private void trvProperties_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (e.Node.Parent == null)
            {
                // Restores the collapsed image on root nodes, matching the 1 set in AfterExpand.
                e.Node.ImageIndex = 0;
            }
        }

        #endregion

        private void PropertiesControl_Load(object sender, System.EventArgs e)
        {
            // The width goes to 300, then 5, then back to the saved value; the final width is
            // unchanged, but each assignment resizes the left-docked tree and the Fill panel
            // beside it.
            int currWidth = trvProperties.Width; //save it
            trvProperties.Width = 300; //set it way up high
            trvProperties.Width = 5; //set it very low
            trvProperties.Width = currWidth; //set it back to normal
        }

    }
}
