// Stand-in for the MSFlexGrid ActiveX control's type library enums (MSFlexGridLib), which cannot be
// had here; values as the control documents them.

namespace MSFlexGridLib
{
    /// <summary>
    /// Whether the user may drag column widths.
    /// </summary>
    public enum AllowUserResizeSettings
    {
        flexResizeColumns = 1
    }

    /// <summary>
    /// The grid's border.
    /// </summary>
    public enum BorderStyleSettings
    {
        flexBorderSingle = 1
    }

    /// <summary>
    /// The frame drawn round the current cell.
    /// </summary>
    public enum FocusRectSettings
    {
        flexFocusNone = 0,
        flexFocusHeavy = 2
    }

    /// <summary>
    /// Which scroll bars the grid shows when its cells do not fit.
    /// </summary>
    public enum ScrollBarsSettings
    {
        flexScrollBarNone = 0,
        flexScrollBarBoth = 3
    }

    /// <summary>
    /// How the user's selection extends.
    /// </summary>
    public enum SelectionModeSettings
    {
        flexSelectionFree = 0
    }
}
