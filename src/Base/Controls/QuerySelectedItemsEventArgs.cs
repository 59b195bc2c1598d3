/*
 * Event arguments passing a fixed set of shell objects to handlers, which may mark the event
 * handled and supply replacement result items.
 */
using System;
using System.Collections.Generic;
using DevExpress.Dialogs.Core.Items;
namespace DevExpress.XtraEditors.Base.Controls {
    class QuerySelectedItemsEventArgs : EventArgs {
        public QuerySelectedItemsEventArgs(IEnumerable<IShellObject> items) {
            Items = items;
        }
        /// <summary>
        /// Handled stays false and ResultItems null until a handler sets them.
        /// </summary>
        public bool Handled { get; set; }
        public IEnumerable<IShellObject> Items { get; private set; }
        public IEnumerable<IShellObject> ResultItems { get; set; }
    }
}
