/*
 * Immutable record pairing an integer id with caption and description text.
 */
namespace DevExpress.XtraEditors.OtherDialogs.PaletteEditor {
    class SvgColorCategory {
        /// <summary>
        /// No validation: duplicate ids or null text pass straight through.
        /// </summary>
        public SvgColorCategory(int id, string caption, string description) {
            ID = id;
            Caption = caption;
            Description = description;
        }
        public string Caption { get; }
        public string Description { get; }
        public int ID { get; }
    }
}
