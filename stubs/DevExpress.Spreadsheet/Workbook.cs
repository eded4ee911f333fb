// Stand-in for DevExpress.Spreadsheet (Workbook, Worksheet, CellRange, Cell): worksheets keep their
// cell values in memory; LoadDocument and SaveDocument read and write xlsx files through MiniExcel.
using System;
using System.Collections.Generic;
using System.Linq;
using MiniExcelLibs;

namespace DevExpress.Spreadsheet
{
    public class Workbook : IDisposable
    {
        /// <summary>A new workbook holds one empty sheet, "Sheet1".</summary>
        public Workbook()
        {
            Worksheets.Add(new Worksheet("Sheet1"));
        }

        public WorksheetCollection Worksheets { get; } = new WorksheetCollection();

        public DevExpress.Office.DocumentUnit Unit { get; set; } = DevExpress.Office.DocumentUnit.Document;

        /// <summary>Replaces the sheets with those of the xlsx file, each value at its own row and column.</summary>
        public void LoadDocument(string fileName)
        {
            Worksheets.Clear();
            foreach (string name in MiniExcel.GetSheetNames(fileName))
            {
                var sheet = new Worksheet(name);
                int row = 0;
                foreach (var cells in MiniExcel.Query(fileName, false, name, ExcelType.XLSX, "A1").Cast<IDictionary<string, object>>())
                {
                    foreach (var cell in cells.Where(c => c.Value != null))
                        sheet.Cells[Tuple.Create(row, Worksheet.ColumnIndex(cell.Key))] = cell.Value;
                    row++;
                }
                Worksheets.Add(sheet);
            }
        }

        /// <summary>Writes every sheet from A1 to its last used cell; empty cells stay empty.</summary>
        public void SaveDocument(string fileName)
        {
            var sheets = new Dictionary<string, object>();
            foreach (var sheet in Worksheets)
            {
                var used = sheet.GetDataRange();
                int rows = sheet.Cells.Count == 0 ? 0 : used.TopRowIndex + used.RowCount;
                int columns = used.LeftColumnIndex + used.ColumnCount;
                var table = new List<Dictionary<string, object>>();
                for (int r = 0; r < rows; r++)
                {
                    var line = new Dictionary<string, object>();
                    for (int c = 0; c < columns; c++)
                    {
                        sheet.Cells.TryGetValue(Tuple.Create(r, c), out object value);
                        line[Worksheet.ColumnName(c)] = value;
                    }
                    table.Add(line);
                }
                sheets[sheet.Name] = table;
            }
            MiniExcel.SaveAs(fileName, sheets, false, "Sheet1", ExcelType.XLSX, null, true);
        }

        public void BeginUpdate()
        {
        }

        public void Dispose()
        {
        }
    }

    public class WorksheetCollection : List<Worksheet>
    {
    }

    public class Worksheet
    {
        internal readonly Dictionary<Tuple<int, int>, object> Cells = new Dictionary<Tuple<int, int>, object>();

        internal Worksheet(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>The range from the first to the last used row and column; A1 alone on an empty sheet.</summary>
        public CellRange GetDataRange()
        {
            if (Cells.Count == 0) return new CellRange(this, 0, 0, 1, 1);
            int top = Cells.Keys.Min(k => k.Item1), left = Cells.Keys.Min(k => k.Item2);
            return new CellRange(this, top, left, Cells.Keys.Max(k => k.Item1) - top + 1, Cells.Keys.Max(k => k.Item2) - left + 1);
        }

        internal static int ColumnIndex(string name)
        {
            return name.Aggregate(0, (index, letter) => index * 26 + (char.ToUpperInvariant(letter) - 'A' + 1)) - 1;
        }

        internal static string ColumnName(int index)
        {
            string name = "";
            for (index++; index > 0; index = (index - 1) / 26)
                name = (char)('A' + (index - 1) % 26) + name;
            return name;
        }
    }

    public class CellRange
    {
        private readonly Worksheet sheet;

        internal CellRange(Worksheet sheet, int top, int left, int rows, int columns)
        {
            this.sheet = sheet;
            TopRowIndex = top;
            LeftColumnIndex = left;
            RowCount = rows;
            ColumnCount = columns;
        }

        public int TopRowIndex { get; }
        public int LeftColumnIndex { get; }
        public int RowCount { get; }
        public int ColumnCount { get; }

        /// <summary>The cell at these offsets from the range's top left corner, inside the range or past it.</summary>
        public Cell this[int rowOffset, int columnOffset]
        {
            get { return new Cell(sheet, TopRowIndex + rowOffset, LeftColumnIndex + columnOffset); }
        }
    }

    public class Cell
    {
        private readonly Worksheet sheet;
        private readonly Tuple<int, int> position;

        internal Cell(Worksheet sheet, int row, int column)
        {
            this.sheet = sheet;
            position = Tuple.Create(row, column);
        }

        /// <summary>The stored value: text, number, date or boolean; null when empty.</summary>
        public object Value
        {
            get { return sheet.Cells.TryGetValue(position, out object value) ? value : null; }
        }

        public void SetValue(object value)
        {
            if (value == null) sheet.Cells.Remove(position);
            else sheet.Cells[position] = value;
        }
    }
}
