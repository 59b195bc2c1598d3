/*
 * Tests a FoldersViewer subclass that sits in a shown form over a folder tree made fresh in a
 * random temp directory for each test instance. The constructor builds that tree and Dispose
 * resets ShowHiddenItems, disposes the form and deletes the tree. Show attaches a viewer to a
 * ViewModelController and pumps messages until the start folder's node is focused. TestViewer
 * calls the viewer's protected key, mouse, drag and paint handlers directly, so input is delivered
 * at once without real window messages. The tests change the shared ShellSettings.Settings, so the
 * assembly attribute makes them run one at a time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Dialogs.Core.Base;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Dialogs.Core.Items;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Base;
using DevExpress.XtraEditors.Base.Controls;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

class TestViewer : FoldersViewer {
    public void Key(Keys key) {
        var m = new Message();
        // Follows the WinForms key order: command keys first, then dialog keys unless IsInputKey
        // claims the key, and OnKeyDown gets only a key that none of these handled.
        if(!ProcessCmdKey(ref m, key) && (IsInputKey(key) || !ProcessDialogKey(key))) OnKeyDown(new KeyEventArgs(key));
    }
    public void Type(char c) { OnKeyPress(new KeyPressEventArgs(c)); }
    /// <summary>
    /// Returns a client point 5 pixels inside the node's caption, so the node must be among
    /// VisibleNodes for the row lookup to find it.
    /// </summary>
    public Point At(TreeListNode node) {
        var rows = VisibleNodes();
        var r = ViewInfo.GetRowInfo(rows, rows.IndexOf(node)).CaptionBounds;
        return new Point(r.X + 5, r.Y + 5);
    }
    public void Click(TreeListNode node, MouseButtons button) {
        // A press and a release at the same caption point, with a click count of 1.
        var e = new MouseEventArgs(button, 1, At(node).X, At(node).Y, 0);
        OnMouseDown(e);
        OnMouseUp(e);
    }
    public void Drop(string path, TreeListNode target) {
        // DragEventArgs carries screen coordinates, so the client point is converted, and the data
        // is a FileDrop list that holds the one path.
        var p = PointToScreen(At(target));
        OnDragDrop(new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { path }), 0, p.X, p.Y, DragDropEffects.Move, DragDropEffects.Move));
    }
    /// <summary>
    /// Draws through OnPaint into a bitmap the size of the viewer, so pixels can be read even after
    /// the form is hidden; the caller disposes the bitmap.
    /// </summary>
    public Bitmap Paint() {
        var bitmap = new Bitmap(Width, Height);
        using(var g = Graphics.FromImage(bitmap)) OnPaint(new PaintEventArgs(g, ClientRectangle));
        return bitmap;
    }
}

class NameFilter : IFilterInfo {
    /// <summary>
    /// Rejects only items whose display text is "a2".
    /// </summary>
    public bool Match(IShellObject item) { return item.DisplayText != "a2"; }
}

public class FoldersViewerTests : IDisposable {
    readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly Form form = new Form { Height = 500 };
    TestViewer viewer;

    public FoldersViewerTests() {
        // Continuations posted to the current context then run on this thread while Wait pumps
        // messages.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        // Folder "a" has two children and a grandchild, ".h" is meant as a hidden folder, and
        // "empty" has no subfolders.
        foreach(var d in new[] { "a/a1/deep", "a/a2", "b", ".h/x", "empty" })
            Directory.CreateDirectory(Path.Combine(root, d));
    }
    public void Dispose() {
        // Tests turn this shared setting on, so it is turned off again before the next test runs.
        ShellSettings.Settings.ShowHiddenItems = false;
        form.Dispose();
        Directory.Delete(root, true);
    }
    static void Wait(Func<bool> condition) {
        // Polls every 10 ms for up to 10 seconds, running queued messages; the last assert makes a
        // timeout fail the test.
        for(var end = DateTime.Now.AddSeconds(10); !condition() && DateTime.Now < end; Thread.Sleep(10))
            Application.DoEvents();
        Assert.True(condition());
    }
    void Show(string start, params string[] places) {
        viewer = new TestViewer { Dock = DockStyle.Fill, ViewModelController = new ViewModelController(Path.Combine(root, start), places) };
        form.Controls.Add(viewer);
        form.Show();
        // The start folder loads asynchronously, so waiting for its node to be focused keeps later
        // steps from seeing a half-built tree.
        Wait(() => Node(start) != null && viewer.FocusedNode == Node(start));
    }
    FolderTreeListNode Node(string path) {
        // Gives null for a folder whose node is not loaded or was filtered out.
        return (FolderTreeListNode)viewer.FindNode(x => x is FolderTreeListNode && ((FolderTreeListNode)x).ShellFolder.FullPath == Path.Combine(root, path));
    }
    /// <summary>
    /// The folder the navigation controller is on, which can differ from the focused node.
    /// </summary>
    string Current { get { return viewer.ViewModelController.TreeViewModel.NavigationController.CurrentFolder.FullPath; } }
    void Expand(string path) {
        Node(path).Expanded = true;
        // Expanded only starts the load; WasInit shows that the children have arrived.
        Wait(() => Node(path).WasInit);
    }

    [Fact]
    public void TreeOpensToStartFolderUnderCustomPlaces() {
        Show("a/a1", Path.Combine(root, "b"));
        // The custom places group comes first with "b" as its only entry, then the file-system
        // root; ".h" is hidden by default, and "empty" gets no expand button.
        var places = viewer.Nodes[0];
        Assert.IsType<CustomPlaceTreeListNode>(places);
        Assert.Equal("b", places.Nodes.Single().GetValue(null));
        Assert.Equal("/", viewer.Nodes[1].GetValue(null));
        Assert.Null(Node(".h"));
        Assert.False(Node("empty").HasChildren);
    }

    [Fact]
    public void ExpandingListsSubfoldersThroughFilters() {
        ShellSettings.Settings.ShowHiddenItems = true;
        Show("b");
        // Filters apply to listed subfolders: NameFilter drops "a2", while ".h" stays because
        // hidden items are shown.
        viewer.Filters = new[] { new NameFilter() };
        Expand("a");
        Assert.NotNull(Node("a/a1"));
        Assert.Null(Node("a/a2"));
        Assert.NotNull(Node(".h"));
    }

    [Fact]
    public void ExpandingAFolderThatIsGoneCollapsesIt() {
        Show("b");
        // The folder vanishes after its node exists, so the expand fails and the node collapses
        // again, yet it still reports children.
        Directory.Delete(Path.Combine(root, "a"), true);
        Node("a").Expanded = true;
        Wait(() => !Node("a").Expanded);
        Assert.True(Node("a").HasChildren);
    }

    [Fact]
    public void ImagesArePlaceholdersUntilComputedAndHiddenOnesAreFaded() {
        ShellSettings.Settings.ShowHiddenItems = true;
        Show("b");
        bool redrawn = false;
        viewer.Invalidated += (s, e) => redrawn = true;
        viewer.ViewModelController.TreeViewModel.RaiseRefreshImages();
        Assert.True(redrawn);
        form.Hide();
        Expand("a");
        Func<string, int> alpha = path => {
            using(var bitmap = viewer.Paint()) {
                var r = viewer.ViewInfo.GetRowInfoByPoint(viewer.At(Node(path))).StateImageBounds;
                // Reads the alpha of the pixel at the centre of the node's state image.
                return bitmap.GetPixel(r.X + r.Width / 2, r.Y + r.Height / 2).A;
            }
        };
        // Alpha 0 is the placeholder before the image is computed, 255 is a loaded image, and 153
        // is 60% of 255, the faded image of a hidden folder.
        Assert.Equal(0, alpha("a/a1"));
        Wait(() => alpha("a/a1") == 255);
        Wait(() => alpha(".h") == 153);
    }

    [Fact]
    public void HistoryFilterMatchesTextIgnoringCase() {
        // Matching ignores case and finds the text anywhere in the path, and empty text matches
        // every path.
        Assert.True(new HistoryFilter(new ItemsFilterInfo("OLD")).Match("/tmp/old/x"));
        Assert.False(new HistoryFilter(new ItemsFilterInfo("old")).Match("/tmp/new"));
        Assert.True(new HistoryFilter(new ItemsFilterInfo("")).Match("/tmp/new"));
    }

    [Fact]
    public void FileNameLabelTakesParentHeightWhenDockedSideways() {
        // Docked left with vertical autosize, the label takes its parent's 77-pixel height; docked
        // to the top it does not.
        var label = new FileNameLabelControl { Text = "name", Dock = DockStyle.Left, AutoSizeMode = LabelAutoSizeMode.Vertical };
        new Panel { Height = 77 }.Controls.Add(label);
        Assert.Equal(77, label.GetPreferredSize(Size.Empty).Height);
        label.Dock = DockStyle.Top;
        Assert.NotEqual(77, label.GetPreferredSize(Size.Empty).Height);
    }

    [Fact]
    public void ClickEnterAndFocusNavigate() {
        Show("b", Path.Combine(root, "empty"));
        // A click on a folder navigates there, while a click on the custom places group leaves the
        // current folder as it was.
        viewer.Click(Node("a"), MouseButtons.Left);
        Assert.Equal(Path.Combine(root, "a"), Current);
        viewer.Click(viewer.Nodes[0], MouseButtons.Left);
        Assert.Equal(Path.Combine(root, "a"), Current);
        // Focus alone does not navigate until Enter is pressed or SyncCurrentFolderWithFocusedNode
        // is on.
        viewer.FocusedNode = Node("b");
        viewer.Key(Keys.Enter);
        Assert.Equal(Path.Combine(root, "b"), Current);
        viewer.SyncCurrentFolderWithFocusedNode = true;
        viewer.FocusedNode = Node("empty");
        Assert.Equal(Path.Combine(root, "empty"), Current);
    }

    [Fact]
    public void CurrentFolderChangeFocusesItsNodeOrNearestAncestor() {
        Show("b");
        var navigation = viewer.ViewModelController.TreeViewModel.NavigationController;
        // "a" is collapsed, so its node is the nearest loaded ancestor and takes focus while the
        // current folder stays on "deep".
        navigation.CurrentFolder = ShellFolder.FromPath(Path.Combine(root, "a/a1/deep"));
        Assert.Same(Node("a"), viewer.FocusedNode);
        Assert.Equal(Path.Combine(root, "a/a1/deep"), Current);
        navigation.CurrentFolder = ShellFolder.FromPath(Path.Combine(root, "empty"));
        Assert.Same(Node("empty"), viewer.FocusedNode);
    }

    [Fact]
    public void KeysExpandCollapseAndMoveFocus() {
        Show("a");
        viewer.Key(Keys.Add);
        Wait(() => Node("a/a1") != null);
        viewer.Key(Keys.Subtract);
        Assert.False(Node("a").Expanded);
        // The first Right expands "a" and the second moves to its first child; a Left on a child
        // focuses its parent, and a Left on the expanded parent collapses it.
        viewer.Key(Keys.Right);
        Assert.True(Node("a").Expanded);
        viewer.Key(Keys.Right);
        Assert.Same(Node("a/a1"), viewer.FocusedNode);
        viewer.Key(Keys.Down);
        Assert.Same(Node("a/a2"), viewer.FocusedNode);
        viewer.Key(Keys.Left);
        Assert.Same(Node("a"), viewer.FocusedNode);
        viewer.Key(Keys.Left);
        Assert.False(Node("a").Expanded);
    }

    [Fact]
    public void TypingFocusesMatchingFolderAndPauseRestarts() {
        Show("a");
        // "Em" matches "empty" regardless of case.
        viewer.Type('E');
        viewer.Type('m');
        Assert.Same(Node("empty"), viewer.FocusedNode);
        viewer.FocusedNode = Node("b");
        // The earlier letters are still in the search text, so "Emem" matches nothing and focus
        // stays on "b"; after a pause longer than one second, the text starts again from "e".
        viewer.Type('e');
        viewer.Type('m');
        Assert.Same(Node("b"), viewer.FocusedNode);
        Thread.Sleep(1100);
        viewer.Type('e');
        viewer.Type('m');
        Assert.Same(Node("empty"), viewer.FocusedNode);
    }

    [Fact]
    public void RenameInPlace() {
        Show("a");
        Expand("a");
        // F2 opens the editor, the new name is typed, and Enter commits or Escape cancels; success
        // means the editor is closed and editing is off.
        Func<string, Keys, bool> rename = (name, key) => {
            viewer.Key(Keys.F2);
            viewer.ActiveEditor.Text = name;
            viewer.Key(key);
            return viewer.ActiveEditor == null && !viewer.Editable;
        };
        // Renaming "a" to "c" moves the whole subtree on disk and reloads its nodes.
        Assert.True(rename("c", Keys.Enter));
        Assert.True(Directory.Exists(Path.Combine(root, "c/a1/deep")));
        Assert.NotNull(Node("c/a1"));
        // "b" already exists, so the rename is refused and the node keeps the name "c".
        Assert.True(rename("b", Keys.Enter));
        Assert.Equal("c", viewer.FocusedNode.GetValue(null));
        Assert.True(rename("d", Keys.Escape));
        Assert.True(Directory.Exists(Path.Combine(root, "c")));
    }

    [Fact]
    public void NewFolderIsShownFocusedAndInRename() {
        Show("empty");
        viewer.CreateNewFolder();
        // The new folder gets a default name and is focused with its editor open; a second one in
        // the same folder gets the suffix " (2)".
        Wait(() => viewer.FocusedNode == Node("empty/New folder") && viewer.ActiveEditor != null);
        viewer.Key(Keys.Escape);
        viewer.FocusedNode = Node("empty");
        viewer.CreateNewFolder();
        Wait(() => viewer.FocusedNode == Node("empty/New folder (2)"));
    }

    [Fact]
    public void ContextMenuOffersRenameAndExpandCollapse() {
        Show("b");
        var flags = BindingFlags.NonPublic | BindingFlags.Instance;
        // Reads the private fields "contextMenuProvider" and "menu", so renaming either field
        // breaks this test.
        var provider = typeof(FoldersViewer).GetField("contextMenuProvider", flags).GetValue(viewer);
        var menu = (ContextMenuStrip)provider.GetType().GetField("menu", flags).GetValue(provider);
        viewer.Click(Node("empty"), MouseButtons.Right);
        Assert.Equal(new[] { "Expand", "Rename" }, menu.Items.Cast<ToolStripItem>().Select(x => x.Text));
        // "empty" has no subfolders, so Expand is disabled for it but enabled for "a".
        Assert.False(menu.Items[0].Enabled);
        viewer.Click(Node("a"), MouseButtons.Right);
        Assert.True(menu.Items[0].Enabled);
        menu.Items[0].PerformClick();
        Assert.True(Node("a").Expanded);
        menu.Items[1].PerformClick();
        Assert.NotNull(viewer.ActiveEditor);
    }

    [Fact]
    public void DroppingAFolderOnAnotherMovesIt() {
        Show("a");
        Expand("a");
        var b = Path.Combine(root, "b");
        // With AllowDragDrop off, the drop is ignored and "b" stays where it is.
        viewer.Drop(b, Node("a"));
        Assert.True(Directory.Exists(b));
        viewer.AllowDragDrop = true;
        // Dropping "a" onto its own child is refused; the later drops move "b" into "a" and then
        // "a/b" into "empty".
        viewer.Drop(Path.Combine(root, "a"), Node("a/a1"));
        Assert.NotNull(Node("a/a1"));
        viewer.Drop(b, Node("a"));
        Assert.True(Directory.Exists(Path.Combine(root, "a/b")));
        Assert.NotNull(Node("a/b"));
        Assert.Null(Node("b"));
        viewer.Drop(Path.Combine(root, "a/b"), Node("empty"));
        Expand("empty");
        Assert.NotNull(Node("empty/b"));
    }
}
