// Stand-in: namespaces of other DevExpress assemblies that the sources only name in `using` lines.
namespace DevExpress.Accessibility { }
namespace DevExpress.Utils.About { }
namespace DevExpress.Utils.Animation { }
namespace DevExpress.Utils.Commands { }
namespace DevExpress.Utils.Dialogs { }
namespace DevExpress.Utils.Svg { }
namespace DevExpress.XtraBars.ViewInfo { }
namespace DevExpress.XtraEditors.Designer.Utils { }
namespace DevExpress.XtraEditors.Frames { }
namespace DevExpress.XtraEditors.Repository { }
