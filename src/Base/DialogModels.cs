/*
 * Two small immutable carriers for dialog data: DialogResultInfo pairs a DialogResult with a
 * string array of paths, and DialogCancelEventArgs adds a ViewModelController to the standard
 * cancelable event arguments.
 */
using DevExpress.Utils.Dialogs;
using DevExpress.XtraBars;
using DevExpress.XtraDialogs.Localization;
using DevExpress.XtraEditors.Designer.Utils;
using DevExpress.XtraEditors.Frames;
using DevExpress.XtraEditors.OtherDialogs.PaletteEditor;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Base {
    public class DialogResultInfo {
        /// <summary>
        /// Stores the array reference as given, with no null or empty check.
        /// </summary>
        public DialogResultInfo(DialogResult dialogResult, string[] paths) {
            this.DialogResult = dialogResult;
            this.Paths = paths;
        }
        public DialogResult DialogResult { get; private set; }
        public string[] Paths { get; private set; }
    }

    class DialogCancelEventArgs : System.ComponentModel.CancelEventArgs {
        /// <summary>
        /// Handlers can still set the inherited Cancel flag; the controller is fixed once
        /// constructed.
        /// </summary>
        public DialogCancelEventArgs(ViewModelController controller) {
            this.Controller = controller;
        }
        public ViewModelController Controller { get; private set; }
    }
}
