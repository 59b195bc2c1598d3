/*
 * Turns the start path and the custom place paths into folder objects and groups them in a tree
 * view model. The model holds a navigation controller set to the current folder, the custom
 * places, and the desktop as the only root folder. RaiseRefreshImages lets holders of the model
 * tell listeners to redraw folder images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Dialogs.Core.Items;
using DevExpress.Dialogs.Core.Navigation;

namespace DevExpress.XtraEditors.Base {
    class ViewModelController {
        public ViewModelController(string currentFolder, params string[] customPlaces) {
            this.TreeViewModel = new TreeViewModel(ShellFolder.FromPath(currentFolder), customPlaces.Select(ShellFolder.FromPath).ToArray());
        }
        public TreeViewModel TreeViewModel { get; }
    }

    class TreeViewModel {
        public TreeViewModel(IShellObjectFolder currentFolder, IEnumerable<IShellObjectFolder> customPlaces) {
            this.NavigationController = new NavigationController { CurrentFolder = currentFolder };
            this.CustomPlaces = customPlaces;
            this.RootFolders = new IShellObjectFolder[] { ShellFolder.Desktop };
        }
        public NavigationController NavigationController { get; }
        public IEnumerable<IShellObjectFolder> RootFolders { get; }
        public IEnumerable<IShellObjectFolder> CustomPlaces { get; }
        public event EventHandler RefreshImages;
        public void RaiseRefreshImages() {
            // Does nothing when no one has subscribed.
            RefreshImages?.Invoke(this, EventArgs.Empty);
        }
    }
}
