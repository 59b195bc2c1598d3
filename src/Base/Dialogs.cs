using DevExpress.Utils.Commands;
using DevExpress.Utils.Dialogs;
using DevExpress.Utils.Svg;
using DevExpress.XtraBars.ViewInfo;
using DevExpress.XtraDialogs.Localization;
using DevExpress.XtraEditors.Designer.Utils;
using DevExpress.XtraEditors.OtherDialogs.PaletteEditor;
using System.Windows.Forms;
using System.Resources;
using DevExpress.Accessibility;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Base {
}
