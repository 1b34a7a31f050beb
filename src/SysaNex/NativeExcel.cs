/*
 * Combinable text style bits for cells (bold, italic, underline, strike), and a serializable cell
 * holding text and a style id.
 */
using System;

namespace SysaNex
{
    [Flags]
    public enum ExcelTextStyle
    {
        None   = 0,
        Bold   = 1 << 0,
        Italic = 1 << 1,
        Underline = 1 << 2, 
        Strike = 1 << 3,
    }

    [Serializable]
    public struct CellData
    {
        public string Text;
        public int    StyleID;
    }
}
