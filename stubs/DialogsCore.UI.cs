// Stand-in for DevExpress Dialogs.Core's UI helpers: context menu building, drag and drop of folders, incremental search.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Dialogs.Core.Helpers;
using DevExpress.Dialogs.Core.Items;

namespace DevExpress.Dialogs.Core.ContextMenu {
    public class ContextMenuCommandEventArgs : EventArgs {
        public ContextMenuCommandEventArgs(string commandName) { CommandName = commandName; }
        public string CommandName { get; }
    }
    public static class ContextMenuCommandNames {
        public const string RenameCommand = "rename", ExpandCollapseCommandName = "expandcollapse";
        public static bool IsCommandsEquals(string command1, string command2) { return string.Equals(command1, command2, StringComparison.OrdinalIgnoreCase); }
    }
    public class QueryMenuItemInfo {
        public QueryMenuItemInfo(string text, int index, bool visible, bool enabled, string commandName) {
            Text = text;
            Index = index;
            Visible = visible;
            Enabled = enabled;
            CommandName = commandName;
        }
        public string Text { get; }
        public int Index { get; }
        public bool Visible { get; }
        public bool Enabled { get; }
        public string CommandName { get; }
    }
    public class RemovedMenuItemInfo {
        public RemovedMenuItemInfo(int index) { Index = index; }
        public int Index { get; }
    }
    public interface ICommandsProvider {
        bool ProcessCommand(ContextMenuCommandEventArgs args);
        IEnumerable<QueryMenuItemInfo> QueryCustomItems(object context);
        IEnumerable<RemovedMenuItemInfo> QueryRemovedIndexes(IEnumerable<RemovedMenuItemInfo> menuItems, object context);
    }
    public interface IContextMenuWindowProvider {
        ICommandsProvider CommandsProvider { get; }
        void ShowMenu(IEnumerable<QueryMenuItemInfo> items);
    }
    public class ContextMenuManager {
        public static readonly ContextMenuManager Default = new ContextMenuManager();
        public void ShowContextMenu(IEnumerable<IShellObject> items, IShellObjectFolder folder, string path, IContextMenuWindowProvider provider) {
            var menu = new List<QueryMenuItemInfo>();
            if(items != null && items.All(x => x.CanRename))
                menu.Add(new QueryMenuItemInfo("Rename", 0, true, true, ContextMenuCommandNames.RenameCommand));
            foreach(var item in provider.CommandsProvider.QueryCustomItems(folder) ?? new QueryMenuItemInfo[0])
                menu.Insert(Math.Min(item.Index, menu.Count), item);
            var removed = provider.CommandsProvider.QueryRemovedIndexes(menu.Select((x, i) => new RemovedMenuItemInfo(i)).ToList(), folder);
            provider.ShowMenu(menu.Where((x, i) => removed == null || removed.All(r => r.Index != i)).ToList());
        }
    }
}
namespace DevExpress.Dialogs.Core.DragDrop {
    public class ShellDragDropTargetInfo {
        public ShellDragDropTargetInfo(IntPtr handle, IShellObject target, Point point) { Target = target; }
        public IShellObject Target { get; }
    }
    public class DragAndDropHelper : IDisposable {
        readonly Control control;
        readonly Func<Point, ShellDragDropTargetInfo> targetInfoCreator;
        public DragAndDropHelper(Control control, Func<Point, ShellDragDropTargetInfo> targetInfoCreator) {
            this.control = control;
            this.targetInfoCreator = targetInfoCreator;
            control.DragEnter += OnDragOver;
            control.DragOver += OnDragOver;
            control.DragDrop += OnDragDrop;
        }
        public bool ShowConfirmationDialog { get; set; }
        public static Point ConvertToNativePoint(Point point) { return point; }
        public void DoDragDrop(DragDropEffects effects, Point point, IEnumerable<IShellObject> items) {
            control.DoDragDrop(new DataObject(DataFormats.FileDrop, items.Select(x => x.FullPath).ToArray()), effects);
        }
        // The folder under the cursor, unless it is one of the dragged folders or inside one.
        IShellObjectFolder GetTarget(DragEventArgs e, out string[] paths) {
            paths = e.Data.GetData(DataFormats.FileDrop) as string[];
            var target = targetInfoCreator(new Point(e.X, e.Y)).Target as IShellObjectFolder;
            return paths == null || target == null || paths.Any(p => (target.FullPath + "/").StartsWith(p.TrimEnd('/') + "/")) ? null : target;
        }
        void OnDragOver(object sender, DragEventArgs e) {
            string[] paths;
            e.Effect = GetTarget(e, out paths) == null ? DragDropEffects.None : DragDropEffects.Move;
        }
        void OnDragDrop(object sender, DragEventArgs e) {
            string[] paths;
            var target = GetTarget(e, out paths);
            if(target != null && (!ShowConfirmationDialog || MessageBox.Show(control, "Move to " + target.FullPath + "?", "", MessageBoxButtons.YesNo) == DialogResult.Yes))
                FileOperationHelper.Instance.MoveItems(paths, target);
        }
        public void Dispose() {
            control.DragEnter -= OnDragOver;
            control.DragOver -= OnDragOver;
            control.DragDrop -= OnDragDrop;
        }
    }
}
namespace DevExpress.Dialogs.Core.Helpers {
    public class IncrementalSearchTraits {
        public static readonly IncrementalSearchTraits WinIncrementalSearchTreeViewTraits = new IncrementalSearchTraits("KeyPress", "StartIncrementalSearchCore");
        public readonly string EventName, MethodName;
        public IncrementalSearchTraits(string eventName, string methodName) {
            EventName = eventName;
            MethodName = methodName;
        }
    }
    public class IncrementalSearchBehavior<TControl, THandler> : IDisposable where THandler : class {
        readonly TControl control;
        readonly IncrementalSearchTraits traits;
        readonly Delegate handler;
        string text = "";
        DateTime lastKey;
        public IncrementalSearchBehavior(TControl control, IncrementalSearchTraits traits) {
            this.control = control;
            this.traits = traits;
            this.handler = Delegate.CreateDelegate(typeof(THandler), this, "OnKeyPress");
            typeof(TControl).GetEvent(traits.EventName).AddEventHandler(control, handler);
        }
        public void OnKeyPress(object sender, KeyPressEventArgs e) {
            if(char.IsControl(e.KeyChar))
                return;
            text = ((DateTime.Now - lastKey).TotalSeconds > 1 ? "" : text) + e.KeyChar;
            lastKey = DateTime.Now;
            typeof(TControl).GetMethod(traits.MethodName).Invoke(control, new object[] { text });
        }
        public void Dispose() {
            typeof(TControl).GetEvent(traits.EventName).RemoveEventHandler(control, handler);
        }
    }
}
