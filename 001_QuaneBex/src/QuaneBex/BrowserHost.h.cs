/*
 * Declares two public enums, one naming mouse cursor shapes and one naming mouse buttons, with no
 * logic or state of their own.
 */
namespace QuaneBex
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so CursorPointer is 0 and
    /// CursorCustom is 41; inserting or reordering members shifts every later value.
    /// </summary>
    public enum CursorType
    {
        CursorPointer,
        CursorCross,
        CursorHand,
        CursorIBeam,
        CursorWait,
        CursorHelp,
        CursorEastResize,
        CursorNorthResize,
        CursorNorthEastResize,
        CursorNorthWestResize,
        CursorSouthResize,
        CursorSouthEastResize,
        CursorSouthWestResize,
        CursorWestResize,
        CursorNorthSouthResize,
        CursorEastWestResize,
        CursorNorthEastSouthWestResize,
        CursorNorthWestSouthEastResize,
        CursorColumnResize,
        CursorRowResize,
        CursorMiddlePanning,
        CursorEastPanning,
        CursorNorthPanning,
        CursorNorthEastPanning,
        CursorNorthWestPanning,
        CursorSouthPanning,
        CursorSouthEastPanning,
        CursorSouthWestPanning,
        CursorWestPanning,
        CursorMove,
        CursorVerticalText,
        CursorCell,
        CursorContextMenu,
        CursorAlias,
        CursorProgress,
        CursorNoDrop,
        CursorCopy,
        CursorNone,
        CursorNotAllowed,
        CursorZoomIn,
        CursorZoomOut,
        CursorCustom
    }

    /// <summary>
    /// Left, Middle and Right are 0, 1 and 2 by declaration order, so reordering changes their
    /// numeric values.
    /// </summary>
    public enum MouseButton
    {
        Left,
        Middle,
        Right
    }
}
