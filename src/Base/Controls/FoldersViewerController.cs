/*
 * Creates a new folder in the tree and starts renaming it. The parent is the focused folder node,
 * else the node showing the navigation's current folder, else the current folder itself. Once the
 * parent's children are loaded, the new child is focused and renamed.
 */
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Dialogs.Core.Helpers;
using DevExpress.XtraTreeList.Handler;

namespace DevExpress.XtraEditors.Base.Controls {
    class FoldersViewerController {
        readonly FoldersViewer viewer;
        public FoldersViewerController(FoldersViewer viewer) {
            this.viewer = viewer;
        }
        public void CreateNewFolder() {
            var currentFolder = this.viewer.ViewModelController.TreeViewModel.NavigationController.CurrentFolder;
            var node = this.viewer.FocusedNode as FolderTreeListNode
                ?? this.viewer.FindNode(x => x is FolderTreeListNode && ((FolderTreeListNode)x).ShellFolder == currentFolder) as FolderTreeListNode;
            var folder = FileOperationHelper.Instance.CreateNewFolder(node != null ? node.ShellFolder : currentFolder);
            // Without a node the folder is still created, but nothing is focused or renamed.
            if(node == null)
                return;
            // Collapsing an unfilled node first makes the following Expanded = true a real change,
            // so the expand runs and loads its children.
            if(!node.WasInit)
                node.Expanded = false;
            node.Expanded = true;
            (node.FillNodesTask ?? Task.FromResult(0)).ContinueWith(task => {
                var newNode = node.Nodes.OfType<FolderTreeListNode>().FirstOrDefault(x => x.ShellFolder == folder);
                if(newNode == null)
                    return;
                this.viewer.FocusedNode = newNode;
                this.viewer.ProcessRename();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        public void Destroy() {
        }
    }

    class FoldersViewerTreeListHandler : TreeListHandler {
        public FoldersViewerTreeListHandler(FoldersViewer viewer) : base(viewer) { }
    }
}
