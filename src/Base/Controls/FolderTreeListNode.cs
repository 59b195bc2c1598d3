/*
 * Defines tree nodes for folders and custom places, plus helpers that fill and tear them down.
 * FillNodes appends one node per folder that passes every filter, tagging it with the folder. A
 * FolderTreeListNode watches its folder's subfolder collection: once it has been filled it appends
 * nodes for added subfolders, and it disposes and removes the nodes of removed ones.
 * DisposeNodesRecursive lets each node drop that subscription before it leaves the tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Dialogs.Core.Items;
using DevExpress.Dialogs.Core.Multithreading;
using DevExpress.Dialogs.Core.View;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraEditors.Base.Controls {
    /// <summary>
    /// Passed as the tag to AppendNode; FillNodes always marks its folders as not custom places.
    /// </summary>
    class TreeListNodeTagInfo {
        public TreeListNodeTagInfo(IShellObjectFolder folder, bool isCustomPlace) {
            this.Folder = folder;
            this.IsCustomPlace = isCustomPlace;
        }
        public IShellObjectFolder Folder { get; }
        public bool IsCustomPlace { get; }
    }

    abstract class CustomTreeListNode : TreeListNode, IDisposable {
        protected CustomTreeListNode(int id, TreeListNodes owner) : base(id, owner) { }
        public virtual bool TransparentImage { get { return false; } }
        public abstract CachedBitmapImageEntry GetImageEntry(ViewMode viewMode, SizeF scale, ImageEntryAsyncCalculationManager manager);
        public virtual void Dispose() { }
    }

    class CustomPlaceTreeListNode : CustomTreeListNode {
        public CustomPlaceTreeListNode(int id, TreeListNodes owner) : base(id, owner) { }
        public override CachedBitmapImageEntry GetImageEntry(ViewMode viewMode, SizeF scale, ImageEntryAsyncCalculationManager manager) {
            // The cast truncates: at scale 1.3 the 20.8-pixel side becomes a blank 20 x 20 bitmap.
            return new CachedBitmapImageEntry(new Bitmap((int)(16 * scale.Width), (int)(16 * scale.Height)));
        }
    }

    class FolderTreeListNode : CustomTreeListNode {
        public FolderTreeListNode(int id, TreeListNodes owner, IShellObjectFolder folder) : base(id, owner) {
            this.ShellFolder = folder;
            // The node listens to its folder from construction until Dispose, which
            // DisposeNodesRecursive calls.
            this.SubscribeSubFoldersEvents();
        }
        public IShellObjectFolder ShellFolder { get; }
        /// <summary>
        /// Gates the Add branch of the change handler: a node whose children have not been filled
        /// gets no nodes from change notices.
        /// </summary>
        public bool WasInit { get; set; }
        /// <summary>
        /// Waited on by FoldersViewerController before it looks for a freshly created child; may be
        /// null.
        /// </summary>
        public Task FillNodesTask { get; set; }
        public override bool TransparentImage { get { return this.ShellFolder.IsHidden; } }
        public override object GetValue(object column) {
            return this.ShellFolder.DisplayText;
        }
        public override CachedBitmapImageEntry GetImageEntry(ViewMode viewMode, SizeF scale, ImageEntryAsyncCalculationManager manager) {
            return manager.GetImageEntry(this.ShellFolder, scale);
        }
        /// <summary>
        /// Removing the handler first keeps it attached only once when this is called again.
        /// </summary>
        public void SubscribeSubFoldersEvents() {
            this.ShellFolder.SubFoldersInfo.CollectionChanged -= SubFoldersInfo_CollectionChanged;
            this.ShellFolder.SubFoldersInfo.CollectionChanged += SubFoldersInfo_CollectionChanged;
        }
        void SubFoldersInfo_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // New subfolders become children under this node's Id, filtered by the viewer's
            // ActualFilters. The cast means the node must belong to a FoldersViewer.
            if(e.Action == NotifyCollectionChangedAction.Add && this.WasInit)
                TreeListHelper.FillNodes(this.TreeList, e.NewItems.Cast<IShellObjectFolder>(), this.Id, ((FoldersViewer)this.TreeList).ActualFilters);
            // OldItems is null for Add notices, so nothing matches then; for Remove this picks the
            // children whose folder left the collection.
            var removed = this.Nodes.OfType<FolderTreeListNode>().Where(x => e.OldItems != null && e.OldItems.Contains(x.ShellFolder)).ToList();
            foreach(var node in removed) {
                // Disposing first unsubscribes the node and all its descendants from their
                // folders.
                TreeListHelper.DisposeNodesRecursive(new[] { node });
                this.Nodes.Remove(node);
            }
            // Recomputed after every notice, so the expand glyph goes away once the last subfolder
            // is removed.
            this.HasChildren = this.ShellFolder.HasSubFolders;
        }
        public override void Dispose() {
            this.ShellFolder.SubFoldersInfo.CollectionChanged -= SubFoldersInfo_CollectionChanged;
        }
    }

    static class TreeListHelper {
        public static List<TreeListNode> FillNodes(TreeList treeList, IEnumerable<IShellObjectFolder> folders, int parentNodeId, IEnumerable<IFilterInfo> filters) {
            var nodes = new List<TreeListNode>();
            // A null filter list lets every folder through, and so does an empty one, since All is
            // true on no elements.
            foreach(var folder in folders.Where(x => filters == null || filters.All(f => f.Match(x)))) {
                var node = treeList.AppendNode(new object[] { folder.DisplayText }, parentNodeId, new TreeListNodeTagInfo(folder, false));
                node.HasChildren = folder.HasSubFolders;
                nodes.Add(node);
            }
            return nodes;
        }
        /// <summary>
        /// Children are disposed before their parent, depth first.
        /// </summary>
        public static void DisposeNodesRecursive(IEnumerable<TreeListNode> nodes) {
            foreach(var node in nodes) {
                DisposeNodesRecursive(node.Nodes);
                var disposable = node as IDisposable;
                if(disposable != null)
                    disposable.Dispose();
            }
        }
    }
}
