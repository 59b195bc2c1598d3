/*
 * Builds a window around a folder tree. The first argument, or the working directory when there is
 * none, becomes the current folder, and any further arguments become custom places. The title
 * tracks the current folder, and a bottom button asks the viewer for a new folder.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Base;
using DevExpress.XtraEditors.Base.Controls;

static class Program {
    // Usage: Example.exe [folder to start in] [custom place]...
    [STAThread]
    static void Main(string[] args) {
        var controller = new ViewModelController(args.Length > 0 ? args[0] : Environment.CurrentDirectory, args.Skip(1).ToArray());
        var navigation = controller.TreeViewModel.NavigationController;
        var form = new Form { Text = navigation.CurrentFolder.FullPath, Width = 400, Height = 600 };
        navigation.CurrentFolderChanged += (s, e) => form.Text = navigation.CurrentFolder.FullPath;
        var viewer = new FoldersViewer { Dock = DockStyle.Fill, ViewModelController = controller, AllowDragDrop = true };
        var newFolderButton = new Button { Text = "New folder", Dock = DockStyle.Bottom };
        newFolderButton.Click += (s, e) => viewer.CreateNewFolder();
        // WinForms docks the control added last first, so the button takes the bottom strip and
        // the viewer fills what is left; in the other order the viewer would lie under the button.
        form.Controls.Add(viewer);
        form.Controls.Add(newFolderButton);
        Application.Run(form);
    }
}
