using DrareTo;
using SeldaTra;
using System;
using FenroDorCommons;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace DorteVan
{
    /// <summary>
    /// Represents an item in the TreeViewControl
    /// 
    /// The tree is built once from a DataSet of folders; each node holds a tri-state checkbox
    /// whose state is propagated to its children and verified against its parent.
    /// </summary>
    public class TreeViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Nodes with this name stay mixed and are never exported as checked.
        /// </summary>
        private const string UnselectableNodeName = "Network Drive";
        private Nullable<bool> _isChecked = false;
        private string _isVisible = "Visible";
        private TreeViewModel _parent;
        /// <summary>
        /// These statics are shared by all instances, so only one tree can be active at a time.
        /// </summary>
        public static string PathSelectedForExpanding = string.Empty;
        public static Dictionary<string, System.Collections.ArrayList> CurrentTempFolderList;

        private static List<TreeViewModel> treeView = null;
        private static TreeViewModel tv = null;
        private static DataSet _ldsListData = new DataSet();

        /// <summary>
        /// Initializes a new instance of the TreeViewModel class.
        /// </summary>
        public TreeViewModel(string name)
        {
            Name = name;
            Children = new List<TreeViewModel>();

            IsRoot = false;
            Type = "u";
            Path = string.Empty;
            IsInitiallyExpanded = false;
            IsInitiallyVisibility = true;
        }


        #region Public Properties

        /// <summary>
        /// Gets or sets the item's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the item's children.
        /// </summary>
        public List<TreeViewModel> Children { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the item is initially selected.
        /// </summary>
        public bool IsInitiallySelected { get; set; }

        /// <summary>
        /// Gets a value indicating whether the item is initially expanded.
        /// </summary>
        public bool IsInitiallyExpanded { get; set; }

        /// <summary>
        /// Gets a value indicating whether the item is initially Vsiisbility.
        /// </summary>
        public bool IsInitiallyVisibility { get; set; }

        /// <summary>
        /// Is this a root node
        /// </summary>
        public bool IsRoot { get; set; }

        /// <summary>
        /// Gets a value indicating the folder type.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets a value indicating the path.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// whether the user is External to the account or the owner.
        /// </summary>
        public string privacyType { get; set; }

        /// <summary>
        /// Gets a value indicating whether the sync limit is exceeded.
        /// </summary>
        public Boolean isSyncLimitExceeded { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the state of the checkbox.
        /// </summary>
        public Nullable<bool> IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                SetIsChecked(value, true, true);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the visibilty for subfolders.
        /// </summary>
        public string IsVisible
        {
            get { return _isVisible; }
            set
            {
                SetIsVisible(value);
            }
        }

        /// <summary>
        /// set the visibilty for subfolders (Visible or Collapsed)
        /// IsVisible will either be Collapsed or Visible.
        /// </summary>
        private void SetIsVisible(String value)
        {
            try
            {
                // A null value throws here, and the exception is logged with the visibility
                // unchanged.
                if (value.Equals(_isVisible))
                {
                    return;
                }
                _isVisible = value;
                NotifyPropertyChanged("IsVisible");

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TreeViewModel SetIsVisible ex=" + ex.Message, LoggingLevel.INFO);
            }

        }
        #endregion

        /// <summary>
        /// Sets the _isChecked field, notifies listeners and updates any children or parent.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="updateChildren"></param>
        /// <param name="updateParent"></param>
        private void SetIsChecked(Nullable<bool> value, bool updateChildren, bool updateParent)
        {
            try
            {
                // This early return ends the mutual recursion between children pushing down and
                // parents re-verifying. It compares before the forced null below, so a repeated
                // request still returns here.
                if (value == _isChecked)
                {
                    return;
                }

                // A node with exactly this name, compared case-sensitively, is always stored as
                // mixed whatever value is requested.
                if (Name.Equals(UnselectableNodeName))
                {
                    value = null;
                }
                _isChecked = value;

                // Only a definite value is pushed down, and a mixed state leaves the children as
                // they are. Children get updateParent false so the parent is verified once, below,
                // rather than once per child.
                if (updateChildren && _isChecked.HasValue)
                {
                    foreach (TreeViewModel child in Children)
                    {
                        if (child != null)
                        {
                            child.SetIsChecked(_isChecked, true, false);
                        }
                    }
                }

                if (updateParent && _parent != null)
                {
                    _parent.VerifyCheckedState();
                }

                // Notification comes after propagation, so a sync-limit reset in
                // NotifyPropertyChanged starts only after true has already reached the children.
                NotifyPropertyChanged("IsChecked");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TreeViewModel SetIsChecked ex=" + ex.Message, LoggingLevel.INFO);
            }
        }

        /// <summary>
        /// Updates the checked state at this level according to the children's states.
        /// 
        /// Handle thr special cases of root - all checked.
        /// Subfolders - all children checked.  ALL subfolders.
        /// </summary>
        private void VerifyCheckedState()
        {

            try
            {
                Nullable<bool> state = null;

                // Set whether all folders are checked or partially checked (not all) - consider subfolders later
                bool isAllFolders = true;

                for (int i = 0; i < Children.Count; ++i)
                {
                    //Check whether any nested folders
                    var parent = Children[i]._parent.Path;
                    int folderCount = parent.Split('/').Length - 1;
                    if (folderCount == 1)
                    {
                        //Handle the condition when nested folders are not there
                        isAllFolders = isAllFolders;

                    }
                    else
                    {
                        isAllFolders = false;
                    }


                    Nullable<bool> current = Children[i].IsChecked;
                    // The first child seeds the state, and any child that differs makes it mixed
                    // and ends the scan. With no children the state stays null, so the node
                    // becomes mixed.
                    if (i == 0)
                    {
                        state = current;
                    }
                    else if (state != current)
                    {
                        state = null;
                        break;
                    }
                }
                // Indicates any subfolder is checked.
                if (state == true && state != null && isAllFolders == false)
                {
                    state = null;
                }

                // updateChildren is false so a recomputed mixed or checked state never overwrites
                // the children. updateParent is true so the recomputation climbs to the root.
                SetIsChecked(state, false, true);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TreeViewModel VerifyCheckedState ex=" + ex.Message, LoggingLevel.INFO);
            }
        }
        /// <summary>
        /// NOT USED
        /// </summary>
        private void VerifyVisibleStateState()
        {
        }

        /// <summary>
        /// Recursively setup the tree.
        /// This is run after the tree is set.
        /// </summary>
        public void Initialize()
        {
            foreach (TreeViewModel child in Children)
            {
                if (child != null)
                {
                    child._parent = this;
                    child.Initialize();
                }


            }
        }

        /// <summary>
        /// Return a List<TreeViewModel> containing the data
        /// This is static as we need to use DataTable to avoid Bracketing in the data
        /// and we need to sort and search the data.
        /// </summary>
        /// <param name="ldsListData"></param>
        /// <returns></returns>
        public static List<TreeViewModel> SetTree(DataSet ldsListData)
        {
            try
            {
                _ldsListData = ldsListData;
                DataTable tableRoot = ldsListData.Tables["root"];

                DataRow[] rootRow = tableRoot.Select();
                string strRoot = rootRow[0]["name"].ToString();
                strRoot = Helper.GetSpecialCharactersFromString(strRoot);

                treeView = new List<TreeViewModel>();
                tv = new TreeViewModel(strRoot);
                tv.IsRoot = true;
                tv.IsChecked = false;
                tv.IsVisible = "Collapsed";
                tv.Path = Helper.GetSpecialCharactersFromString(rootRow[0]["path"].ToString());
                tv.Type = "root";
                tv.IsInitiallyExpanded = true;
                tv.IsInitiallyVisibility = false;
                treeView.Add(tv);

                DataTable tableChildren = ldsListData.Tables["children"];

                DataRow[] children = createSortedTree(tableChildren);

                tv = CreateSubTree(tv, children, tableChildren, 0);
                // Links _parent through the whole tree so later ticks can walk up to the root.
                tv.Initialize();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetTree" + ex.Message, LoggingLevel.INFO);
            }
            return treeView;
        }

        /// <summary>
        /// This selects the top level rows (root_id = 0) into a copy of the table and returns a Data.ROW[]
        /// We have to do this work here as we need to manipulate Datatables.
        /// </summary>
        /// <param name="dtChildren"></param>
        /// <returns></returns>
        private static DataRow[] createSortedTree(DataTable dtChildren)
        {
            //Create empthy table
            DataTable table = dtChildren.Clone();
            DataTable temptable = dtChildren.Clone();

            string filter = "root_id";
            string order = "0";

            //Get all the records with root_id =0
            DataRow[] selection = dtChildren.Select("[" + filter + "]='" + order + "'");
            for (int i = 0; i < selection.Length; i++)
            {
                DataRow row = temptable.NewRow();
                row.ItemArray = selection[i].ItemArray;
                temptable.Rows.Add(row);
            }

            // The returned rows belong to the cloned table, not to dtChildren, so changing them
            // leaves the source table untouched.
            temptable = temptable.DefaultView.ToTable();
            table.Merge(temptable);

            DataRow[] results = new DataRow[table.Rows.Count];
            table.Rows.CopyTo(results, 0);
            return results;
        }

        /// <summary>
        /// Create a tree. Work recursively down the tree
        /// There are cases where the child node is missing. 
        /// 
        /// Create the sub tree.
        /// </summary>
        /// <param name="tv"> tree view model</param>
        /// <param name="childrens">Data.Row[] of Children - thats the sub folders at each level</param>
        /// <param name="children">Data.Table of children - required for selection</param>
        /// <param name="level">the id of the parent folder row (0 at the top)
        /// Note that the sub tree is created in alphabetical order
        /// </param>
        /// <returns></returns>
        private static TreeViewModel CreateSubTree(TreeViewModel tv, DataRow[] childrens, DataTable children, int level)
        {
            if ((childrens.Length == 0 && !tv.IsInitiallyExpanded))
            {
                tv.Children.Add(null);
            }

            foreach (DataRow r in childrens)
            {
                try
                {
                    // A row with an empty name is dropped together with its whole subtree.
                    if (r != null && r["name"].ToString() != string.Empty)
                    {
                        TreeViewModel tvue = AddFolderToTreeNode(tv, r);

                        string rootId = r["children_id"].ToString();
                        // Sub-levels are ordered by name. If the id is not an integer, int.Parse
                        // throws and the node already added keeps no subtree.
                        DataRow[] mychildren = children.Select("children_id_0=" + rootId, "name ASC");
                        CreateSubTree(tvue, mychildren, children, int.Parse(rootId));

                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("CreateSubTree :-" + ex.Message, LoggingLevel.INFO);
                }
            }
            return tv;
        }


        /// <summary>
        /// Called from the recursive call to CreateSubTree.
        /// INsert a sub folder into the TreeNode.
        /// </summary>
        /// <param name="tv">Parent Folder</param>
        /// <param name="row">the row of data required</param>
        /// <returns>return the new child folder so that subchildren can be added</returns>
        public static TreeViewModel AddFolderToTreeNode(TreeViewModel tv, DataRow row)
        {
            try
            {
                string name = Helper.GetSpecialCharactersFromString(row["name"].ToString());

                TreeViewModel tvChild = new TreeViewModel(name);
                tvChild.IsRoot = true;
                tvChild.Type = row["folderType"].ToString();
                tvChild.privacyType = row["privacyType"].ToString();
                tvChild.isSyncLimitExceeded = false;
                // Any value other than "true" in any case, including an empty value, means
                // collapsed.
                tvChild.IsInitiallyExpanded = (row["isExpanded"].ToString().ToUpper() == "TRUE" ? true : false);

                // The column is optional, and if it is absent the limit counts as not exceeded.
                if (row.Table.Columns.Contains("isSyncLimitExceeded"))
                {
                    tvChild.isSyncLimitExceeded = (row["isSyncLimitExceeded"].ToString().ToUpper() == "TRUE" ? true : false);
                }

                string path = Helper.GetSpecialCharactersFromString(row["path"].ToString());
                // Only the first node whose path matches is selected, because the static is
                // cleared once it is found.
                if (path == PathSelectedForExpanding)
                {
                    PathSelectedForExpanding = string.Empty;
                    tvChild.IsInitiallySelected = true;
                }
                tvChild.Path = path;
                tvChild.IsChecked = IsCheckedInFenroDorSync(tv, tvChild, path);
                tv.Children.Add(tvChild);
                tvChild._parent = tv;
                return tvChild;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("AddFolderToTreeNode" + ex.Message, LoggingLevel.INFO);
                // This fallback node is not added to the parent, so any subtree built onto it is
                // not in the tree.
                return new TreeViewModel("Empty");
            }

        }

        /// <summary>
        /// Node is marked as expanded in Datatable so that treeview will load with expanded
        /// </summary>
        /// <param name="FolderPath"></param>
        public static void ExpandFolderTreeNode(string FolderPath, DataSet dataset = null)
        {
            try
            {
                //This is to avaoid appending current directories twice with first path
                FolderPath = FolderPath.TrimStart('/');

                string[] path = FolderPath.Split('/');

                DataTable childernTable;
                if (dataset == null)
                {
                    // Defaults to the dataset passed to the most recent SetTree.
                    childernTable = _ldsListData.Tables["children"];
                }
                else
                {
                    childernTable = dataset.Tables["children"];
                }

                string dirPath = "/";
                foreach (string dir in path)
                {
                    dirPath += dir;

                    // Single quotes are doubled so the path stays one DataTable.Select string
                    // literal.
                    string filter = dirPath.Replace("'", "''");//Handling special characters
                    filter = "path='" + filter + "'";
                    DataRow[] selectRow = childernTable.Select(filter);

                    // Only the first matching row is changed, and paths not found are ignored.
                    if (selectRow.Length > 0)
                        selectRow[0]["isExpanded"] = true;

                    dirPath += "/";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ExpandFolderTreeNode " + ex.Message, LoggingLevel.INFO);
            }

        }

        /// <summary>
        /// Node is marked as collpased in Datatable so that treeview will load with expanded only the latest lazy loaded folder
        /// </summary>
        /// <param name="FolderPath"></param>
        public static void CollapseFolderTreeNode(string FolderPath)
        {
            try
            {
                DataTable childernTable = _ldsListData.Tables["children"];

                // Unlike expanding, the path is not trimmed and only this one node is collapsed,
                // so its ancestors stay expanded.
                string filter = FolderPath.Replace("'", "''");//Handling special characters
                filter = "path='" + filter + "'";
                DataRow[] selectRow = childernTable.Select(filter);

                if (selectRow.Length > 0)
                    selectRow[0]["isExpanded"] = false;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CollapseFolderTreeNode " + ex.Message, LoggingLevel.INFO);
            }

        }

        /// <summary>
        /// Works out the initial checked state of a child folder from its parent and the synced folder list.
        /// </summary>
        /// <param name="tvParent"></param>
        /// <param name="tvChild"></param>
        /// <param name="path"></param>
        /// <returns>root as unselected</returns>
        private static Nullable<bool> IsCheckedInFenroDorSync(TreeViewModel tvParent, TreeViewModel tvChild, string path)
        {
            try
            {
                // Under a mixed parent, a child is checked only if its path is in
                // CurrentTempFolderList. If the list is null, the exception is swallowed and the
                // result is false.
                if (tvParent.IsChecked == null)
                {
                    if (CurrentTempFolderList.ContainsKey(path))
                        return true;

                    return false;
                }

                if (tvParent.IsChecked != null)
                {
                    if (tvParent.IsChecked == false && CurrentTempFolderList.ContainsKey(path))
                    {
                        // An unchecked parent with a listed child becomes mixed. Setting null
                        // pushes nothing to its other children but does re-verify the grandparent.
                        tvParent.IsChecked = null;
                        return true;
                    }
                    else if (tvParent.IsChecked == true)
                    {
                        return true;
                    }

                    //Select the root folder by default
                    if ("/My Drive" == path)
                    {
                        // "/My Drive" under an unchecked parent starts checked only when both the
                        // temporary and the synced folder lists are empty.
                        if (CurrentTempFolderList.Count == 0 && FileUtilities.FenrodorSyncedFolderList.Count == 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    }
                }
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Rebuild the data from ourdatatable.
        /// This makes the selection to use the view model. This code rebuilds the data as a Datatable.
        /// It is independant of tree.
        /// </summary>
        /// <returns></returns>
        public static DataTable GetTree()
        {
            // Reads the static root, so it reflects the tree from the most recent SetTree.
            DataTable dt = GetCheckedItems(tv);

            return dt;
        }

        /// <summary>
        /// Event Handler that provides the cneckbox binding
        /// and must have nme punctuation and case.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Called when we need to set value in checkbox or visibility
        /// </summary>
        /// <param name="info">Property Name to identify checkbox or visibility</param>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                // This check runs only while something is subscribed, so states set while the tree
                // is built are never reset here.
                if ((info.ToUpper() == "ISCHECKED") && (IsChecked != null) && (IsChecked == true) && (isSyncLimitExceeded))
                {
                    InvalidSessionHandler.RaiseSyncLimitExceededEvent();
                    // This re-enters SetIsChecked. False goes down to the children and up to the
                    // parent, and the listener is then notified of false instead of true.
                    IsChecked = false;
                }
                else
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }
        }

        #region Get Checked Items into a new Data table
        /// <summary>
        /// Get checked items in to a datatable with the aim of simplifying the logic
        /// The purpose of doing this is to have a standard format datatable and manipulate the rows
        /// add rows
        /// avoid duplicates
        /// 
        /// Checked nodes contribute their own row; partially checked nodes are searched for checked children.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private static DataTable GetCheckedItems(TreeViewModel node)
        {
            DataTable dtnew = new DataTable();

            try
            {
                // The result has the children table's schema. It stays empty if the clone fails.
                dtnew = _ldsListData.Tables["children"].Clone();
                ProcessNode(node, dtnew);

                return dtnew;
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.INFO);
            }
            return dtnew;
        }

        private static void ProcessNode(TreeViewModel node, DataTable table)
        {
            try
            {
                foreach (TreeViewModel child in node.Children)
                {
                    if (child.IsChecked != null)
                    {
                        if (child.IsChecked == true)
                        {
                            string path = child.Path;
                            if (path.Contains("'"))
                                path = path.Replace("'", "''");

                            DataRow[] rows = _ldsListData.Tables["children"].Select("path='" + path + "'");

                            try
                            {
                                // Adds the source row for a checked path unless a row with the
                                // same children_Id is already in the table or the row has the
                                // unselectable name. Descendants of a checked node are never added
                                // on their own.
                                foreach (DataRow row in rows.Select(row => new { row, rows1 = table.Select("children_Id='" + row["children_Id"] + "'") }).Where(t => (t.rows1.Length == 0) && (!t.row["Name"].Equals(UnselectableNodeName))).Select(t => t.row))
                                {
                                    var r = table.NewRow();
                                    table.ImportRow(row);
                                }
                            }
                            catch (Exception ex)
                            {

                                Helper.WriteToLogFile("ProcessNode 1" + ex.Message, LoggingLevel.INFO);
                            }
                        }
                    }
                    // Only mixed nodes are searched further, and unchecked nodes contribute
                    // nothing.
                    if ((!child.IsChecked.HasValue) && (child.Children.Any()))
                    {
                        ProcessNode(child, table);
                    }
                }
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("ProcessNode 2" + ex.Message, LoggingLevel.INFO);
            }
        }
        #endregion
    }
}
