/*
 * Builds the sections, columns, rows and cells of a Report, each cell, row and column getting its
 * own CellStyle made from the same five style arguments. The builder keeps no state, so its
 * methods can be called in any order. The caller attaches the parts it builds to the report.
 */
namespace TorteBex
{
    /// <summary>Makes the parts of a Report.</summary>
    public class ReportBuilder
    {
        public enum HorizontalAlignment { left, center, right }

        public Report.Section NewSection()
        {
            return new Report.Section();
        }

        public Report.Column NewColumn(string pHeader, bool pBold, bool pItalic, string pForeColor, string pBackColor, int pFontSize, int pMinWidth, int pWidth, int pMaxWidth, HorizontalAlignment pAlignment)
        {
            // The width limits are copied as given, without any check that pMinWidth ≤ pWidth ≤
            // pMaxWidth.
            return new Report.Column { Header = pHeader, Style = newStyle(pBold, pItalic, pForeColor, pBackColor, pFontSize), MinWidth = pMinWidth, Width = pWidth, MaxWidth = pMaxWidth, Alignment = pAlignment };
        }

        public Report.Row NewRow(int pEntityID, Report.EntityTypeEnum pEntityType, bool pBold, bool pItalic, string pForeColor, string pBackColor, int pFontSize, int pHeight)
        {
            return new Report.Row { EntityID = pEntityID, EntityType = pEntityType, Style = newStyle(pBold, pItalic, pForeColor, pBackColor, pFontSize), Height = pHeight };
        }

        public Report.Cell NewCell(string pText, int pEntityID, Report.EntityTypeEnum pEntityType, bool pBold, bool pItalic, string pForeColor, string pBackColor, int pFontSize, int pSpan, HorizontalAlignment pAlignment, string pNumberFormat)
        {
            // Text and Value both get pText. Any number formatting comes only from NumberFormat
            // and is not applied here.
            return new Report.Cell { Text = pText, Value = pText, EntityID = pEntityID, EntityType = pEntityType, Style = newStyle(pBold, pItalic, pForeColor, pBackColor, pFontSize), Span = pSpan, Alignment = pAlignment, NumberFormat = pNumberFormat };
        }

        private static Report.CellStyle newStyle(bool pBold, bool pItalic, string pForeColor, string pBackColor, int pFontSize)
        {
            // Null colours become empty strings, so readers of a style never meet a null colour.
            // For example, passing null and "#FFFF00" gives ForeColor "" and BackColor "#FFFF00".
            return new Report.CellStyle { Bold = pBold, Italic = pItalic, ForeColor = pForeColor ?? "", BackColor = pBackColor ?? "", FontSize = pFontSize };
        }
    }
}
