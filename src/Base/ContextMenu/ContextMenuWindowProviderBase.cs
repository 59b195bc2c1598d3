/*
 * Shows a WinForms context menu at the mouse pointer, built from item descriptions. A click sends
 * a command carrying that item's command name to CommandsProvider. One ContextMenuStrip is cleared
 * and refilled on each call and freed by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Dialogs.Core.ContextMenu;
using DevExpress.LookAndFeel;

namespace DevExpress.XtraEditors.Base.ContextMenu {
    class ContextMenuWindowProviderBase : IContextMenuWindowProvider, IDisposable {
        readonly ContextMenuStrip menu = new ContextMenuStrip();
        public ContextMenuWindowProviderBase(UserLookAndFeel lookAndFeel) {
        }
        public ICommandsProvider CommandsProvider { get; set; }
        public void ShowMenu(IEnumerable<QueryMenuItemInfo> items) {
            this.menu.Items.Clear();
            foreach(var item in items) {
                var commandName = item.CommandName;
                // CommandsProvider is read when an item is clicked, not when the menu is built, so
                // it must be set by then.
                this.menu.Items.Add(new ToolStripMenuItem(item.Text, null, (s, e) => this.CommandsProvider.ProcessCommand(new ContextMenuCommandEventArgs(commandName))) {
                    Visible = item.Visible, Enabled = item.Enabled
                });
            }
            if(this.menu.Items.Count > 0)
                this.menu.Show(Cursor.Position);
        }
        public void Dispose() {
            this.menu.Dispose();
        }
    }
}
