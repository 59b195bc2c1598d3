/*
 * Adapts an ItemsFilterInfo to IFilter<string>: each string item is matched by ItemsHelper's
 * full-text check against the stored filter settings.
 */
using DevExpress.Dialogs.Core.Behaviors;
using DevExpress.Dialogs.Core.Base.Helpers;
namespace DevExpress.XtraEditors.Base.Controls {
    class HistoryFilter : IFilter<string> {
        readonly ItemsFilterInfo filterInfo;
        public HistoryFilter(ItemsFilterInfo filterInfo) {
            this.filterInfo = filterInfo;
        }
        public bool Match(string item) {
            return ItemsHelper.FilterFullText(item, filterInfo);
        }
    }
}
