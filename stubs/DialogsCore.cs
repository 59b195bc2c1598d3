// Stand-in for DevExpress Dialogs.Core, the shell layer, over System.IO: folders (the root "/" stands for the desktop),
// subfolder collections and their change notices, navigation, settings, filters, file operations, images and strings.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Dialogs.Core.Collections;
using DevExpress.Dialogs.Core.Items;
using DevExpress.Dialogs.Core.Multithreading;

namespace DevExpress.Dialogs.Core.Items {
    public interface IShellObject {
        string DisplayText { get; }
        string FullPath { get; }
        bool CanRename { get; }
        bool IsHidden { get; }
    }
    public interface IShellObjectFolder : IShellObject {
        string AbsolutePidl { get; }
        bool HasSubFolders { get; }
        SubFoldersInfo SubFoldersInfo { get; }
    }
    public class ShellFolder : IShellObjectFolder {
        public static readonly ShellFolder Desktop = new ShellFolder(null, "/");
        internal ShellFolder(ShellFolder parent, string name) {
            Parent = parent;
            Name = name;
            SubFoldersInfo = new SubFoldersInfo(this);
        }
        internal ShellFolder Parent;
        internal string Name;
        public string DisplayText { get { return Name; } }
        public string FullPath { get { return Parent == null ? Name : Path.Combine(Parent.FullPath, Name); } }
        public string AbsolutePidl { get { return FullPath; } }
        public bool CanRename { get { return Parent != null; } }
        public bool IsHidden { get; internal set; }
        public bool HasSubFolders { get { try { return Directory.EnumerateDirectories(FullPath).Any(); } catch(Exception) { return true; } } }
        public SubFoldersInfo SubFoldersInfo { get; }
        public static ShellFolder FromPath(string path) {
            var folder = Desktop;
            foreach(var name in Path.GetFullPath(path).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) {
                folder.SubFoldersInfo.Enumerate();
                folder = folder.SubFoldersInfo.Get(name);
            }
            return folder;
        }
    }
}
namespace DevExpress.Dialogs.Core.Collections {
    public interface ISupportDisposeItemsCollection<T> : IEnumerable<T>, IDisposable {
        bool Ready { get; }
    }
    class ItemsCollection : List<IShellObjectFolder>, ISupportDisposeItemsCollection<IShellObjectFolder> {
        public ItemsCollection(IEnumerable<IShellObjectFolder> items, bool ready) : base(items) { Ready = ready; }
        public bool Ready { get; }
        public void Dispose() { }
    }
    public class SubFoldersInfo {
        readonly ShellFolder folder;
        readonly Dictionary<string, ShellFolder> items = new Dictionary<string, ShellFolder>();
        internal SubFoldersInfo(ShellFolder folder) { this.folder = folder; }
        public bool CollectionEnumerated { get; private set; }
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public ContinuationTaskInfo<ISupportDisposeItemsCollection<IShellObjectFolder>> GetCollectionLinkCalculationInfo() {
            return new ContinuationTaskInfo<ISupportDisposeItemsCollection<IShellObjectFolder>> { CalculationTask = Task.Run(() => Enumerate()) };
        }
        internal ISupportDisposeItemsCollection<IShellObjectFolder> Enumerate() {
            try {
                var dirs = new DirectoryInfo(folder.FullPath).GetDirectories();
                lock(items) {
                    foreach(var name in items.Keys.Except(dirs.Select(d => d.Name)).ToList())
                        items.Remove(name);
                    foreach(var d in dirs)
                        Get(d.Name).IsHidden = (d.Attributes & FileAttributes.Hidden) != 0;
                    CollectionEnumerated = true;
                    return new ItemsCollection(items.Values.OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase), true);
                }
            } catch(Exception) {
                return new ItemsCollection(new IShellObjectFolder[0], false);
            }
        }
        internal ShellFolder Get(string name) {
            lock(items) {
                ShellFolder result;
                if(!items.TryGetValue(name, out result))
                    items.Add(name, result = new ShellFolder(folder, name));
                return result;
            }
        }
        internal void Rename(ShellFolder item, string name) {
            lock(items) {
                items.Remove(item.Name);
                item.Name = name;
                items[name] = item;
            }
        }
        internal void Change(NotifyCollectionChangedAction action, ShellFolder item) {
            lock(items) {
                items.Remove(item.Name);
                if(action == NotifyCollectionChangedAction.Add) {
                    items.Add(item.Name, item);
                    item.Parent = folder;
                }
            }
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(action, item));
        }
    }
}
namespace DevExpress.Dialogs.Core.Navigation {
    public class NavigationController {
        IShellObjectFolder currentFolder;
        public event EventHandler CurrentFolderChanged;
        public IShellObjectFolder CurrentFolder {
            get { return currentFolder; }
            set {
                if(currentFolder == value)
                    return;
                currentFolder = value;
                CurrentFolderChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
namespace DevExpress.Dialogs.Core.Base {
    public class ShellSettings {
        public static readonly ShellSettings Settings = new ShellSettings();
        public bool ShowHiddenItems { get; set; }
    }
}
namespace DevExpress.Dialogs.Core.Behaviors {
    public interface IFilter<T> {
        bool Match(T item);
    }
}
namespace DevExpress.Dialogs.Core.Base.Helpers {
    public interface IFilterInfo : Behaviors.IFilter<IShellObject> { }
    public class HiddenFoldersFilter : IFilterInfo {
        public static readonly HiddenFoldersFilter Filter = new HiddenFoldersFilter();
        public bool Match(IShellObject item) { return !item.IsHidden; }
    }
    public class ItemsFilterInfo {
        public ItemsFilterInfo(string text) { Text = text; }
        public string Text { get; }
    }
    public static class ItemsHelper {
        public static bool FilterFullText(string item, ItemsFilterInfo filterInfo) {
            return string.IsNullOrEmpty(filterInfo.Text) || item.IndexOf(filterInfo.Text, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
namespace DevExpress.Dialogs.Core.Helpers {
    public static class Extensions {
        public static void DoWith<T>(this T item, Action<T> action) where T : class {
            if(item != null) action(item);
        }
        public static bool IsKeyDown(this Keys keyData, Keys key) { return (keyData & Keys.KeyCode) == key; }
    }
    public static class NativeMethods {
        public static class Shell {
            /// <summary>
            /// Compares the path strings exactly; the Windows Shell ILIsEqual compares two item ID
            /// lists, not text.
            /// </summary>
            public static bool ILIsEqual(string pidl1, string pidl2) { return pidl1 == pidl2; }
        }
    }
    public static class NavigationHelper {
        public static IList<string> GetFullAbsolutePidlPaths(string pidl, string rootPidl) {
            var result = new List<string>();
            for(var path = pidl; path != null && path != rootPidl; path = Path.GetDirectoryName(path))
                result.Add(path);
            result.Add(rootPidl);
            return result;
        }
        public static void FreePidls(IList<string> pidls, int start) { } // paths hold no native memory
    }
    public class FileOperationHelper {
        public static readonly FileOperationHelper Instance = new FileOperationHelper();
        public void RenameItem(IShellObject item, string newName) {
            var folder = (ShellFolder)item;
            try {
                Directory.Move(folder.FullPath, Path.Combine(folder.Parent.FullPath, newName));
                folder.Parent.SubFoldersInfo.Rename(folder, newName);
            } catch(Exception) { }
        }
        public IShellObjectFolder CreateNewFolder(IShellObjectFolder parent) {
            var name = "New folder";
            for(int i = 2; Directory.Exists(Path.Combine(parent.FullPath, name)); i++)
                name = "New folder (" + i + ")";
            Directory.CreateDirectory(Path.Combine(parent.FullPath, name));
            var folder = new ShellFolder((ShellFolder)parent, name);
            parent.SubFoldersInfo.Change(NotifyCollectionChangedAction.Add, folder);
            return folder;
        }
        public void MoveItems(IEnumerable<string> paths, IShellObjectFolder target) {
            foreach(var folder in paths.Select(ShellFolder.FromPath)) {
                try {
                    Directory.Move(folder.FullPath, Path.Combine(target.FullPath, folder.Name));
                } catch(Exception) {
                    continue;
                }
                folder.Parent.SubFoldersInfo.Change(NotifyCollectionChangedAction.Remove, folder);
                target.SubFoldersInfo.Change(NotifyCollectionChangedAction.Add, folder);
            }
        }
    }
}
namespace DevExpress.Dialogs.Core.Localization {
    public enum DialogsStringId { ContextMenu_ExpandCommand, ContextMenu_CollapseCommand }
    public static class DialogsLocalizer {
        public static string GetString(DialogsStringId id) { return id == DialogsStringId.ContextMenu_ExpandCommand ? "Expand" : "Collapse"; }
    }
}
namespace DevExpress.Dialogs.Core.View {
    public enum ViewMode { Content }
}
namespace DevExpress.Dialogs.Core.Multithreading {
    public class ContinuationTaskInfo<T> {
        public Task<T> CalculationTask { get; set; }
        public Action<T> UpdateConsumer { get; set; }
        public CancellationToken Token { get; set; }
    }
    public class CachedBitmapImageEntry : IDisposable {
        public CachedBitmapImageEntry(Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
        public void Dispose() { Bitmap.Dispose(); }
    }
    public class ImageEntryAsyncCalculationManager {
        readonly Func<ContinuationTaskInfo<CachedBitmapImageEntry>, Task> updateUiTaskCreator;
        readonly Dictionary<IShellObject, Bitmap> cache = new Dictionary<IShellObject, Bitmap>();
        public ImageEntryAsyncCalculationManager(Func<ContinuationTaskInfo<CachedBitmapImageEntry>, Task> updateUiTaskCreator) {
            this.updateUiTaskCreator = updateUiTaskCreator;
        }
        // Hands out a copy of the cached image; the first call starts the calculation and hands out a blank placeholder.
        public CachedBitmapImageEntry GetImageEntry(IShellObject item, SizeF scale) {
            var size = Size.Round(new SizeF(16 * scale.Width, 16 * scale.Height));
            Bitmap image;
            if(!cache.TryGetValue(item, out image)) {
                cache[item] = null;
                updateUiTaskCreator(new ContinuationTaskInfo<CachedBitmapImageEntry> {
                    CalculationTask = Task.Run(() => {
                        var bitmap = new Bitmap(size.Width, size.Height);
                        using(var g = Graphics.FromImage(bitmap)) g.Clear(Color.Goldenrod); // no shell icons here: a plain square
                        return new CachedBitmapImageEntry(bitmap);
                    }),
                    UpdateConsumer = entry => cache[item] = entry.Bitmap
                });
            }
            return new CachedBitmapImageEntry(image == null ? new Bitmap(size.Width, size.Height) : new Bitmap(image));
        }
    }
}
