/*
 * Holds caption and description text for six palette color groups, plus an immutable category
 * record that carries an id, a caption and a description. The constants are plain strings that
 * callers can pass to the constructor. An empty SvgPaletteDescription subclass is also declared.
 */
using DevExpress.Utils.About;
using DevExpress.Utils.Animation;
using DevExpress.XtraEditors.OtherDialogs.PaletteEditor;
using System.Drawing;

namespace DevExpress.XtraEditors.OtherDialogs.PaletteEditor {
    class PaletteColorCategory {
        /// <summary>
        /// Constants come in pairs, a caption followed by its Description text.
        /// </summary>
        public const string SurfacesColors = "Surfaces colors";
        public const string SurfacesColorsDescription = "Colors that fill large control surfaces.";

        public const string MinorUIElementsColors = "Minor UI elements colors";
        public const string MinorUIElementsColorsDescription = "Colors for minor UI elements (text, icons, borders, etc.).";

        public const string ActiveColors = "Active colors";
        public const string ActiveColorsDescription = "Active color used to paint selected elements.";

        public const string AccentSkinColors = "Accent skin colors";
        public const string AccentSkinColorsDescription = "Accent skin colors that create skins' unique appearances.";

        public const string IconColors = "Icon colors";
        /// <summary>
        /// The escaped quotes put literal double quotes into the text.
        /// </summary>
        public const string IconColorsDescription = "These colors fill shapes inside SVG icons and can be used for regular skin elements when the skin needs this specific color (for instance, the \"Close\" window button is filled with red).";

        public const string AltIconColors = "Alternative Icon colors";
        public const string AltIconColorsDescription = "When regular Red, Green, Blue, etc. colors are all set to the same color to achieve a monochrome UI look, \"alt\" Colors serve as backups that can bring \"true\" colors back to required UI elements (for instance, Conditional Formatting icons).";
        /// <summary>
        /// Values are stored unchecked, so a null caption stays null and nothing keeps IDs unique.
        /// </summary>
        public PaletteColorCategory(int id, string caption, string description) {
            ID = id;
            Caption = caption;
            Description = description;
        }
        /// <summary>
        /// Get-only properties, so a category cannot change after construction.
        /// </summary>
        public int ID { get; }
        public string Caption { get; }
        public string Description { get; }
    }

    /// <summary>
    /// Adds nothing to SvgPaletteDescription beyond a public parameterless constructor.
    /// </summary>
    class TheBezierPaletteDescription : SvgPaletteDescription {
        public TheBezierPaletteDescription() { }
    }
}
