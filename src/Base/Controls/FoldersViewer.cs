/*
 * Shows a tree of shell folders in a tree list, filling each node's children only when it is
 * expanded and keeping the focused node and the navigation controller's current folder in step in
 * both directions. Root and custom-place nodes are built when the window handle is created, from
 * the assigned view-model controller. BeforeExpand then starts a background subfolder calculation
 * whose continuation moves back to the UI thread to append child nodes. Two counters,
 * focusedNodeChangedLocker and currentNodeChangedFromThis, stop FocusedNodeChanged and
 * CurrentFolderChanged from triggering each other, and syncExpand makes BeforeExpand ignore
 * expansions raised while the tree is focusing programmatically. Node icons are painted by hand
 * from bitmaps that an async manager computes, followed by a repaint, and renaming,
 * expand/collapse commands, the shell context menu and optional drag-and-drop sit on top.
 */
namespace DevExpress.XtraEditors.Base.Controls {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using DevExpress.Dialogs.Core.Base;
    using DevExpress.Dialogs.Core.Base.Helpers;
    using DevExpress.Dialogs.Core.Collections;
    using DevExpress.Dialogs.Core.ContextMenu;
    using DevExpress.Dialogs.Core.DragDrop;
    using DevExpress.Dialogs.Core.Helpers;
    using DevExpress.Dialogs.Core.Items;
    using DevExpress.Dialogs.Core.Localization;
    using DevExpress.Dialogs.Core.Multithreading;
    using DevExpress.Dialogs.Core.Navigation;
    using DevExpress.Utils;
    using DevExpress.XtraEditors.Base.ContextMenu;
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Handler;
    using DevExpress.XtraTreeList.Nodes;

    [System.ComponentModel.ToolboxItem(false)]
    class FoldersViewer : TreeList, ICommandsProvider {
        /// <summary>
        /// Assigned as StateImageList so every row has a state-image area. No images are added to
        /// it in this class, and CustomDrawNodeImages paints each node's icon into that area
        /// instead.
        /// </summary>
        ImageCollection fakeImageCollection;
        IncrementalSearchBehavior<FoldersViewer, KeyPressEventHandler> incrementalSearchBehavior;
        /// <summary>
        /// Built with UpdateUiTaskCreator, so each finished icon calculation hands its bitmap to
        /// the waiting consumer and repaints the tree.
        /// </summary>
        readonly ImageEntryAsyncCalculationManager imageEntryAsyncCalculationManager;
        readonly FoldersViewerController controller;
        readonly ContextMenuWindowProviderBase contextMenuProvider;
        ViewModelController viewModelControllerCore;
        /// <summary>
        /// Positive only while SyncViewWithCurrentFolder runs. Any BeforeExpand raised during that
        /// time returns at once, so focusing a deep node does not start subfolder loads for the
        /// parents it opens.
        /// </summary>
        int syncExpand = 0;

        /// <summary>
        /// Scales only the alpha channel: nodes flagged TransparentImage are drawn at 0.6 opacity,
        /// so a fully opaque pixel (alpha 255) ends up at about 153, while normalMatrix leaves
        /// alpha unchanged.
        /// </summary>
        readonly ColorMatrix transparentImageColorMatrix = new ColorMatrix() { Matrix33 = 0.6f };
        readonly ColorMatrix normalMatrix = new ColorMatrix() { Matrix33 = 1f };

        /// <summary>
        /// Applied whenever hidden items are not shown; ActualFilters puts it in front of any
        /// user-supplied Filters.
        /// </summary>
        IFilterInfo[] baseFilters = new[] { HiddenFoldersFilter.Filter };
        IEnumerable<IFilterInfo> filters;

        /// <summary>
        /// While positive, FocusedNodeChanged does not push the focused folder to the navigation
        /// controller, and SyncViewWithCurrentFolder does nothing.
        /// </summary>
        int focusedNodeChangedLocker = 0;
        /// <summary>
        /// While positive, the current folder is being set by this control, so the
        /// CurrentFolderChanged echo must not refocus the tree.
        /// </summary>
        int currentNodeChangedFromThis = 0;

        DragAndDropHelper dragDropHelper;
        bool allowDragDropCore = false, showConfirmationDialogCore = false;

        /// <summary>
        /// Signature used by UpdateNodesAsync to call itself again on the UI thread through
        /// Control.Invoke.
        /// </summary>
        delegate void SetDataSourceAsync(BeforeExpandEventArgs e, ISupportDisposeItemsCollection<IShellObjectFolder> ds);

        System.ComponentModel.IContainer components = null;
        DevExpress.XtraTreeList.Columns.TreeListColumn defaultColumn;

        /// <summary>
        /// InitializeComponent must run first: it creates the components container that the fake
        /// image collection is registered in.
        /// </summary>
        public FoldersViewer() {
            this.InitializeComponent();

            this.InitializeFakeImageCollection();
            this.OptionsFind.AllowIncrementalSearch = true;
            this.incrementalSearchBehavior = new IncrementalSearchBehavior<FoldersViewer, KeyPressEventHandler>(this, IncrementalSearchTraits.WinIncrementalSearchTreeViewTraits);

            this.InitDragDrop();

            this.contextMenuProvider = this.CreateContextMenuProvider();
            this.controller = new FoldersViewerController(this);
            this.imageEntryAsyncCalculationManager = new ImageEntryAsyncCalculationManager(this.UpdateUiTaskCreator);
        }
        void InitializeFakeImageCollection() {
            this.fakeImageCollection = new DevExpress.Utils.ImageCollection(this.components);
            this.StateImageList = fakeImageCollection;
        }
        /// <summary>
        /// When the tree is not editable, numeric-keypad plus and minus expand or collapse the
        /// focused node and the key is marked handled. Otherwise, or with no focused node, the keys
        /// go to the base handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            if(this.FocusedNode != null && !this.Editable) {
                if(keyData == Keys.Add) {
                    this.FocusedNode.Expanded = true;
                    return true;
                } else if(keyData == Keys.Subtract) {
                    this.FocusedNode.Expanded = false;
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        ContextMenuWindowProviderBase CreateContextMenuProvider() {
            return new ContextMenuWindowProviderBase(this.LookAndFeel) { CommandsProvider = this };
        }
        public void CreateNewFolder() {
            this.controller.CreateNewFolder();
        }
        [ System.ComponentModel.DefaultValue(null) ]
        public ViewModelController ViewModelController {
            get { return viewModelControllerCore; }
            set {
                if(viewModelControllerCore == value)
                    return;
                this.ViewModelController.DoWith(_ => UnsubscribeControllerEvents());
                viewModelControllerCore = value;
                this.ViewModelController.DoWith(_ => SubscribeControllerEvents());
            }
        }
        protected virtual void UnsubscribeControllerEvents() {
            this.ViewModelController.TreeViewModel.RefreshImages -= ViewModelController_RefreshImages;
            this.ViewModelController.TreeViewModel.NavigationController.CurrentFolderChanged -= NavigationController_CurrentFolderChanged;
        }
        protected virtual void SubscribeControllerEvents() {
            this.ViewModelController.TreeViewModel.RefreshImages += ViewModelController_RefreshImages;
            this.ViewModelController.TreeViewModel.NavigationController.CurrentFolderChanged += NavigationController_CurrentFolderChanged;
        }
        void NavigationController_CurrentFolderChanged(object sender, EventArgs e) {
            SyncViewWithCurrentFolder();
        }
        /// <summary>
        /// Finds the node for the navigation controller's current folder and focuses it. It returns
        /// early while a focus change is already in progress or while this control is the one
        /// changing the current folder. The early returns sit inside try, so the finally block
        /// still restores both counters.
        /// </summary>
        void SyncViewWithCurrentFolder() {
            if(this.focusedNodeChangedLocker > 0 || this.currentNodeChangedFromThis > 0)
                return;
            this.focusedNodeChangedLocker++;
            this.syncExpand++;
            try {
                if(this.ViewModelController.TreeViewModel.NavigationController.CurrentFolder == null) return;
                // Only FolderTreeListNode roots qualify, so the custom-places group node (a
                // CustomPlaceTreeListNode) is skipped even when it comes first.
                var desktopNode = this.Nodes.FirstOrDefault(x => x is FolderTreeListNode) as FolderTreeListNode;
                if(desktopNode == null) return;
                // Builds the list of absolute pidl paths between the current folder and the
                // desktop node's folder. The loop below focuses the node of the first path in that
                // list that already has a node in the tree.
                var pidlPaths = NavigationHelper.GetFullAbsolutePidlPaths(this.ViewModelController.TreeViewModel.NavigationController.CurrentFolder.AbsolutePidl,
                    desktopNode.ShellFolder.AbsolutePidl);
                TreeListNode foundNode = null;
                for(int i = 0; i < pidlPaths.Count; i++) {
                    foundNode = this.FindNode(x => x is FolderTreeListNode && NativeMethods.Shell.ILIsEqual(pidlPaths[i], ((FolderTreeListNode)x).ShellFolder.AbsolutePidl));
                    if (foundNode != null)
                        break;
                }
                // The path pidls are released before the focus changes, and the code after this
                // uses only the found node.
                NavigationHelper.FreePidls(pidlPaths, 1);
                if (foundNode != null)
                    this.FocusedNode = foundNode;
            } finally {
                this.syncExpand--;
                this.focusedNodeChangedLocker--;
            }
        }
        void ViewModelController_RefreshImages(object sender, EventArgs e) {
            this.Refresh();
        }
        /// <summary>
        /// Builds the tree only once a window handle exists and a controller is assigned. The
        /// locker is raised around the build, so focusing the current folder's node in OriginExpand
        /// does not navigate back.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            this.ViewModelController.DoWith(_ => {
                this.focusedNodeChangedLocker++;
                // Passing -1 as the parent id appends nodes at the tree's root level.
                const int rootNodeId = -1;
                this.FillCustomPlaces(rootNodeId);
                var rootNodes = TreeListHelper.FillNodes(this, this.ViewModelController.TreeViewModel.RootFolders, rootNodeId, this.ActualFilters);
                this.OriginExpand(rootNodes);
                this.ExpandToLevel(0);
                this.focusedNodeChangedLocker--;
            });
        }
        /// <summary>
        /// If the view model has custom places, they go under one group node titled with
        /// Application.ProductName and tagged as a custom place. Each place node is marked
        /// childless and expanded, so it shows no expand button and never loads subfolders.
        /// </summary>
        void FillCustomPlaces(int parentNodeId) {
            if (!this.ViewModelController.TreeViewModel.CustomPlaces.Any())
                return;
            var node = this.AppendNode(new[] {Application.ProductName}, parentNodeId, new TreeListNodeTagInfo(null, true));
            var r = TreeListHelper.FillNodes(this, this.ViewModelController.TreeViewModel.CustomPlaces, node.Id, this.ActualFilters);
            foreach (var n in r) {
                n.HasChildren = false;
                n.Expanded = true;
            }
            node.Expanded = true;
        }
        /// <summary>
        /// Recursively expands every node whose subfolder collection has already been enumerated.
        /// If that node's fill task is still running, the recursion into its children waits for the
        /// task, continuing on the UI synchronization context. The node whose folder is the current
        /// folder is focused with the locker raised, so the navigation controller is not notified
        /// again.
        /// </summary>
        void OriginExpand(IEnumerable<TreeListNode> nodes) {
            foreach(var node in nodes) {
                var customNode = (FolderTreeListNode)node;
                if(customNode.ShellFolder.SubFoldersInfo.CollectionEnumerated) {
                    customNode.Expand();
                    if (customNode.FillNodesTask != null)
                        customNode.FillNodesTask.ContinueWith(task => OriginExpand(customNode.Nodes), TaskScheduler.FromCurrentSynchronizationContext());
                    else
                        OriginExpand(customNode.Nodes);
                }
                if(customNode.ShellFolder == this.ViewModelController.TreeViewModel.NavigationController.CurrentFolder) {
                    this.focusedNodeChangedLocker++;
                    this.FocusedNode = customNode;
                    this.focusedNodeChangedLocker--;
                }
            }

        }
        /// <summary>
        /// The continuation runs on the UI thread only if the calculation finished successfully and
        /// the token was not cancelled. It hands the bitmap to the consumer and then repaints the
        /// whole control.
        /// </summary>
        Task UpdateUiTaskCreator(ContinuationTaskInfo<CachedBitmapImageEntry> info) {
            return info.CalculationTask
                .ContinueWith(t => {
                    info.UpdateConsumer(t.Result);
                    this.Refresh();
                }, info.Token, TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
        }
        /// <summary>
        /// Draws the node's cached bitmap centred in the state-image area with the chosen alpha
        /// matrix. For example, a 20×20 StateRect and a 16×16 bitmap are inflated by -2 on each
        /// side, giving a 16×16 target. Setting Handled suppresses the default image drawing, and
        /// the image entry is disposed after drawing.
        /// </summary>
        void FoldersViewer_CustomDrawNodeImages(object sender, CustomDrawNodeImagesEventArgs e) {
            var node = (CustomTreeListNode)e.Node;
            using(var ie = node.GetImageEntry(DevExpress.Dialogs.Core.View.ViewMode.Content, ScaleFactor, imageEntryAsyncCalculationManager)) {
                var colorMatrix = node.TransparentImage ? transparentImageColorMatrix : normalMatrix;
                var imageRect = RectangleF.Inflate(e.StateRect, -(e.StateRect.Width - ie.Bitmap.Width) / 2, -(e.StateRect.Height - ie.Bitmap.Height) / 2);
                e.Cache.DrawImage(ie.Bitmap, Rectangle.Ceiling(imageRect), 0, 0, imageRect.Width, imageRect.Height, colorMatrix);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Starts loading the node's subfolders and stores the resulting task on the node so
        /// OriginExpand can wait for it. The continuation runs only when the calculation completes
        /// successfully, and no scheduler is given, so UpdateNodesAsync marshals itself to the UI
        /// thread.
        /// </summary>
        void FoldersViewer_BeforeExpand(object sender, BeforeExpandEventArgs e) {
            if(this.syncExpand > 0) return;
            var node = e.Node as FolderTreeListNode;
            if(node == null)
                return;
            var collectionLink = node.ShellFolder.SubFoldersInfo;
            node.FillNodesTask = collectionLink.GetCollectionLinkCalculationInfo().CalculationTask
                .ContinueWith(task => {
                    var ds = task.Result;
                    this.UpdateNodesAsync(e, ds);
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }
        /// <summary>
        /// When called off the UI thread, it re-invokes itself synchronously through Invoke and
        /// returns. Children are appended only the first time and only if the folder reports
        /// subfolders. A ready collection marks the node initialised and sets its expand button
        /// from HasSubFolders. A collection that is not ready leaves the node uninitialised,
        /// collapsed and still expandable, so the next expand tries again, and that collection is
        /// disposed.
        /// </summary>
        void UpdateNodesAsync(BeforeExpandEventArgs e, ISupportDisposeItemsCollection<IShellObjectFolder> collectionLink) {
            if(this.InvokeRequired) {
                SetDataSourceAsync d = this.UpdateNodesAsync;
                this.Invoke(d, new object[] { e, collectionLink });
                return;
            } else {
                var node = (FolderTreeListNode)e.Node;
                if(!node.WasInit && node.ShellFolder.HasSubFolders) {
                    TreeListHelper.FillNodes(this, collectionLink, node.Id, this.ActualFilters);
                    node.SubscribeSubFoldersEvents();
                }
                if(collectionLink.Ready) {
                    node.WasInit = true;
                    node.HasChildren = node.ShellFolder.HasSubFolders;
                    e.CanExpand = node.ShellFolder.HasSubFolders;
                } else {
                    node.WasInit = false;
                    node.HasChildren = true;
                    node.Expanded = false;
                }
                if(!collectionLink.Ready)
                    collectionLink.Dispose();
            }
        }
        /// <summary>
        /// With hidden items shown, returns Filters alone, which may be null. Otherwise it returns
        /// the hidden-folder filter, followed by Filters when they are set.
        /// </summary>
        public IEnumerable<IFilterInfo> ActualFilters {
            get {
                if(ShellSettings.Settings.ShowHiddenItems) {
                    return Filters;
                } else {
                    if (Filters == null) return baseFilters;
                    return baseFilters.Concat(Filters);
                }
            }
        }
        /// <summary>
        /// Assigning the same reference does nothing. Any change only takes effect for nodes filled
        /// afterwards, since existing nodes are not rebuilt here.
        /// </summary>
        public IEnumerable<IFilterInfo> Filters {
            get { return this.filters; }
            set {
                if(value == filters)
                    return;
                filters = value;
                OnFiltersChanged();
            }
        }
        void OnFiltersChanged() {
        }
        [ System.ComponentModel.DefaultValue(false) ]
        public bool SyncCurrentFolderWithFocusedNode { get; set; }
        /// <summary>
        /// Ignored while the locker is raised, so programmatic focusing during building or syncing
        /// never navigates.
        /// </summary>
        void FoldersViewer_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
            if(focusedNodeChangedLocker > 0) return;
            var node = e.Node as FolderTreeListNode;
            var shellFolder = node == null ? null : node.ShellFolder;
            if(this.SyncCurrentFolderWithFocusedNode && shellFolder != null) {
                SetViewModelCurrentFolder(shellFolder);
            }
        }
        /// <summary>
        /// Raising the counter around the assignment makes the CurrentFolderChanged handler skip
        /// the resync for a change that came from this tree.
        /// </summary>
        void SetViewModelCurrentFolder(IShellObjectFolder currentShellFolder) {
            this.currentNodeChangedFromThis++;
            this.ViewModelController.TreeViewModel.NavigationController.CurrentFolder = currentShellFolder;
            this.currentNodeChangedFromThis--;
        }
        /// <summary>
        /// Clicks left of the state image, such as on the indent or the expand button, are ignored.
        /// A right click opens the shell context menu for the folder, or with null arguments for a
        /// non-folder node. A left click navigates only when focus-based syncing is off, because
        /// otherwise the focus change already navigated.
        /// </summary>
        void FoldersViewer_MouseUp(object sender, MouseEventArgs e) {
            var info = this.ViewInfo.GetRowInfoByPoint(e.Location);
            if(info == null || e.X < info.StateImageBounds.X)
                return;
            var customNode = info.Node as FolderTreeListNode;
            var shellFolder = customNode == null ? null : customNode.ShellFolder;
            IShellObject[] siArray = shellFolder == null ? null : new IShellObject[] { shellFolder };
            if(e.Button == MouseButtons.Right) {
                var path = shellFolder == null ? null : shellFolder.FullPath;
                ContextMenuManager.Default.ShowContextMenu(siArray, shellFolder, path, contextMenuProvider);
            }
            if(!this.SyncCurrentFolderWithFocusedNode && e.Button == MouseButtons.Left && shellFolder != null) {
                SetViewModelCurrentFolder(shellFolder);
            }
        }
        /// <summary>
        /// StartIncrementalSearchCore casts Handler to this type, so this override must keep
        /// returning FoldersViewerTreeListHandler.
        /// </summary>
        protected override TreeListHandler CreateHandler() {
            return new FoldersViewerTreeListHandler(this);
        }
        /// <summary>
        /// Puts the handler into incremental-search state and seeds the search text. It does
        /// nothing if incremental search is disabled or the text is null or empty.
        /// </summary>
        public void StartIncrementalSearchCore(string start) {
            if(!this.OptionsFind.AllowIncrementalSearch || string.IsNullOrEmpty(start))
                return;
            var h = (FoldersViewerTreeListHandler)this.Handler;
            h.SetControlStateCore(TreeListState.Incremental);
            this.IncrementalText = start;
        }
        [ System.ComponentModel.DefaultValue(false) ]
        public bool UseDefaultProcessEnterKeyDown { get; set; }
        /// <summary>
        /// Unless default Enter handling is requested or an editor is open, Enter navigates to the
        /// focused folder and is consumed. Any other key, or Enter on a non-folder node, goes to
        /// the base.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData) {
            if(this.UseDefaultProcessEnterKeyDown || this.ActiveEditor != null)
                return base.ProcessDialogKey(keyData);
            else if(keyData.IsKeyDown(Keys.Return) && this.FocusedNode is FolderTreeListNode) {
                this.SetViewModelCurrentFolder(((FolderTreeListNode)this.FocusedNode).ShellFolder );
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
        /// <summary>
        /// Handles rename and expand/collapse. It returns false for any other command, and for
        /// expand/collapse when no node is focused.
        /// </summary>
        public bool ProcessCommand(ContextMenuCommandEventArgs args) {
            if(ContextMenuCommandNames.IsCommandsEquals(args.CommandName, ContextMenuCommandNames.RenameCommand)) {
                this.ProcessRename();
                return true;
            }
            else if(ContextMenuCommandNames.IsCommandsEquals(args.CommandName, ContextMenuCommandNames.ExpandCollapseCommandName)) {
                if(this.FocusedNode == null)
                    return false;
                this.FocusedNode.Expanded = !this.FocusedNode.Expanded;
                return true;
            }
            return false;
        }
        /// <summary>
        /// EnableEditing turns editing on only for a focused folder that can be renamed.
        /// </summary>
        internal void ProcessRename() {
            this.EnableEditing();
            this.ShowEditor();
        }
        void EnableEditing() {
            var customNode = this.FocusedNode as FolderTreeListNode;
            if(customNode != null && customNode.ShellFolder.CanRename)
                this.OptionsBehavior.Editable = true;
        }
        void DisableEditing() {
            this.OptionsBehavior.Editable = false;
        }
        /// <summary>
        /// Editing is switched off again whenever the editor closes, which keeps the tree read-only
        /// outside renames and lets the keypad shortcuts in ProcessCmdKey work.
        /// </summary>
        void FoldersViewer_HiddenEditor(object sender, EventArgs e) {
            DisableEditing();
        }
        /// <summary>
        /// Right arrow follows the usual tree-view pattern: a collapsed node with children expands,
        /// an expanded one moves focus to the next visible node, its first child, and a childless
        /// node is left alone.
        /// </summary>
        void ExpandByKeyboard() {
            if(this.FocusedNode != null) {
                if(this.FocusedNode.HasChildren) {
                    if(this.FocusedNode.Expanded)
                        this.MoveNextVisible();
                    else
                        this.FocusedNode.Expanded = true;
                }
            }
        }
        /// <summary>
        /// Left arrow collapses an expanded node; otherwise it moves focus to the parent, if there
        /// is one.
        /// </summary>
        void CollapseByKeyboard() {
            if(this.FocusedNode != null) {
                if(this.FocusedNode.Expanded)
                    this.FocusedNode.Expanded = false;
                else {
                    if(this.FocusedNode.ParentNode != null)
                        this.FocusedNode = this.FocusedNode.ParentNode;
                }
            }
        }
        /// <summary>
        /// F2 only switches editing on for renamable folders.
        /// </summary>
        void FoldersViewer_KeyDown(object sender, KeyEventArgs e) {
            switch (e.KeyCode) {
                case Keys.F2:
                    this.EnableEditing();
                    break;
                case Keys.Right:
                    this.ExpandByKeyboard();
                    break;
                case Keys.Left:
                    this.CollapseByKeyboard();
                    break;
            }
        }
        /// <summary>
        /// Renames the shell item only for edits in the name column whose new value differs from
        /// the folder's current display text, so ending an edit without changing the text does not
        /// rename.
        /// </summary>
        void FoldersViewer_CellValueChanged(object sender, CellValueChangedEventArgs e) {
            var shellNode = e.Node as FolderTreeListNode;
            if(e.Column == this.defaultColumn && shellNode != null && !object.Equals(shellNode.ShellFolder.DisplayText, e.Value)) {
                FileOperationHelper.Instance.RenameItem(shellNode.ShellFolder, e.Value as string);
            }
        }
        /// <summary>
        /// Adds one item at position 0 whose label reads Collapse or Expand to match the focused
        /// node's current state. The item is enabled only when the node has children, and the
        /// method returns null when nothing is focused.
        /// </summary>
        public IEnumerable<QueryMenuItemInfo> QueryCustomItems(object context) {
            if (this.FocusedNode == null)
                return null;
            var text = this.GetContextMenuCustomText();
            return new[] { new QueryMenuItemInfo(text, index: 0, visible: true, enabled: this.FocusedNode.HasChildren, commandName: ContextMenuCommandNames.ExpandCollapseCommandName) };
        }

        string GetContextMenuCustomText() {
            var resourceId = this.FocusedNode.Expanded ? DialogsStringId.ContextMenu_CollapseCommand : DialogsStringId.ContextMenu_ExpandCommand;
            return DialogsLocalizer.GetString(resourceId);
        }
        public IEnumerable<RemovedMenuItemInfo> QueryRemovedIndexes(IEnumerable<RemovedMenuItemInfo> menuItems, object context) {
            return null;
        }
        /// <summary>
        /// The tag must be a TreeListNodeTagInfo, since the cast throws otherwise. Custom-place
        /// tags produce the group node and all other tags produce a folder node bound to the tag's
        /// folder.
        /// </summary>
        protected sealed override TreeListNode CreateNode(int nodeId, TreeListNodes owner, object tag) {
            var tagInfo = (TreeListNodeTagInfo)tag;
            return tagInfo.IsCustomPlace ? CreateCustomPlaceNode(nodeId, owner) : CreateFolderNode(nodeId, owner, tagInfo.Folder);
        }
        static TreeListNode CreateCustomPlaceNode(int nodeId, TreeListNodes owner) {
            return new CustomPlaceTreeListNode(nodeId, owner);
        }
        static TreeListNode CreateFolderNode(int nodeId, TreeListNodes owner, IShellObjectFolder folder) {
            return new FolderTreeListNode(nodeId, owner, folder);
        }
        /// <summary>
        /// Only folder nodes can be dragged, and the shell drag uses the current cursor position.
        /// It does nothing while drag-and-drop is off and the helper is null.
        /// </summary>
        protected override void DoDragDrop(IDragNodesProvider provider, DragDropEffects effects) {
            var node = PressedNode as FolderTreeListNode;
            if(node == null)
                return;
            dragDropHelper.DoWith(x => x.DoDragDrop(effects, DragAndDropHelper.ConvertToNativePoint(System.Windows.Forms.Cursor.Position), new[] { node.ShellFolder }));
        }
        /// <summary>
        /// Callback given to the drag helper to describe the drop target: this window, the folder
        /// under the point, and the current cursor position.
        /// </summary>
        ShellDragDropTargetInfo CreateTargetInfo(Point p) {
            return new ShellDragDropTargetInfo(this.Handle, this.GetShellObjectFromPoint(p), DragAndDropHelper.ConvertToNativePoint(Cursor.Position));
        }
        /// <summary>
        /// Takes a screen point and converts it to client coordinates. It yields null when the
        /// point is not over a folder node.
        /// </summary>
        IShellObject GetShellObjectFromPoint(Point point) {
            var ri = this.ViewInfo.GetRowInfoByPoint(this.PointToClient(point));
            return ri != null && ri.Node is FolderTreeListNode ? ((FolderTreeListNode)ri.Node).ShellFolder : null;
        }
        /// <summary>
        /// Each change disposes the current helper. A new one is created only when enabling, and it
        /// gets the stored confirmation setting.
        /// </summary>
        public bool AllowDragDrop {
            get { return allowDragDropCore; }
            set {
                if(allowDragDropCore == value)
                    return;
                this.DestroyDragDropHelper();
                this.allowDragDropCore = value;
                if (allowDragDropCore)
                    dragDropHelper = new DragAndDropHelper(this, this.CreateTargetInfo) { ShowConfirmationDialog = showConfirmationDialogCore };
            }
        }
        void DestroyDragDropHelper() {
            if(dragDropHelper != null)
                dragDropHelper.Dispose();
            dragDropHelper = null;
        }
        /// <summary>
        /// The value is stored even with no helper, so a helper created later by AllowDragDrop
        /// picks it up.
        /// </summary>
        public bool ShowDragDropConfirmationDialog {
            get { return showConfirmationDialogCore; }
            set {
                if(showConfirmationDialogCore == value)
                    return;
                showConfirmationDialogCore = value;
                dragDropHelper.DoWith(x => x.ShowConfirmationDialog = value);
            }
        }
        void InitDragDrop() {
            allowDragDropCore = false;
            showConfirmationDialogCore = false;
            dragDropHelper = null;
        }
        /// <summary>
        /// Controller events are detached before the controller is destroyed, and node resources
        /// are released recursively before the node list is cleared.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                this.incrementalSearchBehavior.Dispose();
                this.ViewModelController = null;
                this.controller.Destroy();
                this.contextMenuProvider.Dispose();
                this.DestroyDragDropHelper();
                TreeListHelper.DisposeNodesRecursive(this.Nodes);
                this.Nodes.Clear();
                if(components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Sets up a single hidden-header column that holds each folder's name, with editing off by
        /// default and grid lines, indicator and column menus turned off. It also wires the event
        /// handlers this class relies on.
        /// </summary>
        void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.defaultColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.defaultColumn.MinWidth = 100;
            this.defaultColumn.Name = "defaultColumn";
            this.defaultColumn.Visible = true;
            this.defaultColumn.VisibleIndex = 0;
            this.defaultColumn.Width = 200;
            this.AllowDrop = true;
            this.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] { this.defaultColumn });
            this.OptionsBehavior.Editable = false;
            this.OptionsCustomization.AllowBandMoving = false;
            this.OptionsCustomization.AllowBandResizing = false;
            this.OptionsCustomization.AllowChangeBandParent = true;
            this.OptionsCustomization.AllowColumnMoving = false;
            this.OptionsCustomization.AllowQuickHideColumns = false;
            this.OptionsDragAndDrop.DragNodesMode = DevExpress.XtraTreeList.DragNodesMode.Single;
            this.OptionsFilter.AllowColumnMRUFilterList = false;
            this.OptionsFilter.AllowFilterEditor = false;
            this.OptionsFilter.AllowMRUFilterList = false;
            this.OptionsFilter.ShowAllValuesInCheckedFilterPopup = false;
            this.OptionsLayout.AddNewColumns = false;
            this.OptionsMenu.EnableColumnMenu = false;
            this.OptionsMenu.EnableFooterMenu = false;
            this.OptionsMenu.ShowAutoFilterRowItem = false;
            this.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.OptionsSelection.SelectNodesOnRightClick = true;
            this.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            this.OptionsView.ShowColumns = false;
            this.OptionsView.ShowHorzLines = false;
            this.OptionsView.ShowIndentAsRowStyle = true;
            this.OptionsView.ShowIndicator = false;
            this.OptionsView.ShowVertLines = false;
            this.BeforeExpand += new DevExpress.XtraTreeList.BeforeExpandEventHandler(this.FoldersViewer_BeforeExpand);
            this.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.FoldersViewer_FocusedNodeChanged);
            this.HiddenEditor += new System.EventHandler(this.FoldersViewer_HiddenEditor);
            this.CustomDrawNodeImages += new DevExpress.XtraTreeList.CustomDrawNodeImagesEventHandler(this.FoldersViewer_CustomDrawNodeImages);
            this.CellValueChanged += new DevExpress.XtraTreeList.CellValueChangedEventHandler(this.FoldersViewer_CellValueChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FoldersViewer_KeyDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FoldersViewer_MouseUp);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
