/*
 * Declares an empty internal class in the palette-editor namespace.
 */
namespace DevExpress.XtraEditors.OtherDialogs.PaletteEditor {
    class SvgPaletteDescription {
    }
}
