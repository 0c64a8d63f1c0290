using System;
using System.Collections.Generic;

namespace TorteBex
{
    /// <summary>
    /// A report as it is shown, printed and exported: its name, the "Generated for" parameter
    /// lines, the description paragraphs, the period it covers (shown in its header) and the page
    /// orientation, and sections of columns with rows of cells.
    /// </summary>
    public class Report
    {
        /// <summary>What a row or cell opens when it is followed; None is plain text.</summary>
        public enum EntityTypeEnum { None }

        /// <summary>
        /// The look of a column header, row or cell: bold, italic, fore and back colour (a colour
        /// name, "" for the default) and font size (0 for the default). A sticky column stays in
        /// view when the report is scrolled sideways.
        /// </summary>
        public class CellStyle
        {
            public bool Bold { get; set; }
            public bool Italic { get; set; }
            public string ForeColor { get; set; } = "";
            public string BackColor { get; set; } = "";
            public int FontSize { get; set; }
            public bool Sticky { get; set; }
        }

        /// <summary>A column: its header and display width, with the least and most it may be resized to (0 for no limit).</summary>
        public class Column
        {
            public string Header { get; set; }
            public CellStyle Style { get; set; } = new CellStyle();
            public int MinWidth { get; set; }
            public int Width { get; set; }
            public int MaxWidth { get; set; }
            public ReportBuilder.HorizontalAlignment Alignment { get; set; }
        }

        /// <summary>A row, linked to an entity or not, of a height (0 for the default).</summary>
        public class Row
        {
            public int EntityID { get; set; } = -1;
            public EntityTypeEnum EntityType { get; set; }
            public CellStyle Style { get; set; } = new CellStyle();
            public int Height { get; set; }
            public List<Cell> Cells { get; set; } = new List<Cell>();
        }

        /// <summary>
        /// A cell: its text as shown, the value it was written with (the text itself when it was
        /// written as text), the columns it spans (0 or 1 for its own) and the Excel number format
        /// the value is shown in when exported.
        /// </summary>
        public class Cell
        {
            public string Text { get; set; }
            public object Value { get; set; }
            public int EntityID { get; set; } = -1;
            public EntityTypeEnum EntityType { get; set; }
            public CellStyle Style { get; set; } = new CellStyle();
            public int Span { get; set; }
            public ReportBuilder.HorizontalAlignment Alignment { get; set; }
            public string NumberFormat { get; set; } = "General";
        }

        public class Section
        {
            public List<Column> Columns { get; set; } = new List<Column>();
            public List<Row> Rows { get; set; } = new List<Row>();
        }

        public string Name { get; set; }
        public List<string> Parameters { get; set; }
        public List<string> Descriptions { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool Landscape { get; set; }
        public List<Section> Sections { get; set; } = new List<Section>();

        public Report(string pName, List<string> pParameters, List<string> pDescriptions, DateTime pStartDate, DateTime pEndDate, bool pLandscape)
        {
            Name = pName;
            Parameters = pParameters ?? new List<string>();
            Descriptions = pDescriptions ?? new List<string>();
            StartDate = pStartDate;
            EndDate = pEndDate;
            Landscape = pLandscape;
        }

        public void AddSection(Section pSection)
        {
            Sections.Add(pSection);
        }
    }
}
