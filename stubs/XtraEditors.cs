// Stand-in for DevExpress XtraEditors and Utils (LabelControl, ImageCollection, look and feel), over plain WinForms.
using System.ComponentModel;

namespace DevExpress.XtraEditors {
    public enum LabelAutoSizeMode { None, Default, Horizontal, Vertical }
    public class LabelControl : System.Windows.Forms.Label {
        public LabelAutoSizeMode AutoSizeMode { get; set; } = LabelAutoSizeMode.Default;
        public LabelAutoSizeMode RealAutoSizeMode {
            get { return AutoSizeMode == LabelAutoSizeMode.Default ? LabelAutoSizeMode.Horizontal : AutoSizeMode; }
        }
    }
}
namespace DevExpress.Utils {
    /// <summary>
    /// Holds no images, unlike the DevExpress ImageCollection with its Images list.
    /// </summary>
    public class ImageCollection : Component {
        public ImageCollection(IContainer container) {
            container.Add(this);
        }
    }
}
namespace DevExpress.LookAndFeel {
    public class UserLookAndFeel { }
}
