/*
 * A label whose preferred height can stretch to match its parent's height, depending on its
 * docking and auto-size settings.
 */
using System.Drawing;
using System.Windows.Forms;
namespace DevExpress.XtraEditors.Base.Controls {
    class FileNameLabelControl : LabelControl {
        public override Size GetPreferredSize(Size proposedSize) {
            var baseSize = base.GetPreferredSize(proposedSize);
            // Stretching applies only when docked left or right, auto-sizing vertically, and
            // parented; the width always stays the base result.
            if(AllowCoerce())
                return new Size(baseSize.Width, Parent.Height);
            return baseSize;
        }
        bool AllowCoerce() {
            return (Dock == DockStyle.Left || Dock == DockStyle.Right) && RealAutoSizeMode == LabelAutoSizeMode.Vertical && Parent != null;
        }
    }
}
