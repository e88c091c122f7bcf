// Stand-in for Microsoft Excel and its interop assembly, which can't be had here: only the members
// the report generator calls. Workbooks are real .xls files read and written through NPOI.
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform { xlWindows }

    public enum XlFileFormat { xlWorkbookNormal }

    public enum XlSaveAsAccessMode { xlExclusive }

    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        /// <summary>
        /// Reads the workbook at Filename; the other arguments are Excel's options and change nothing here.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            using (FileStream file = File.OpenRead(Filename))
            {
                return new Workbook(new HSSFWorkbook(file));
            }
        }
    }

    public class Workbook
    {
        readonly HSSFWorkbook book;

        internal Workbook(HSSFWorkbook book)
        {
            this.book = book;
            Worksheets = new Sheets(book);
        }

        public Sheets Worksheets { get; }

        /// <summary>
        /// Writes the workbook as .xls to Filename, with every formula's value worked out.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
            object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            HSSFFormulaEvaluator.EvaluateAllFormulaCells(book);
            using (FileStream file = File.Create((string)Filename))
            {
                book.Write(file);
            }
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            book.Close();
        }
    }

    public class Sheets
    {
        readonly HSSFWorkbook book;

        internal Sheets(HSSFWorkbook book)
        {
            this.book = book;
        }

        /// <summary>
        /// The sheet at the 1-based Index.
        /// </summary>
        public object get_Item(object Index)
        {
            return new Worksheet(book.GetSheetAt((int)Index - 1));
        }
    }

    public class Worksheet
    {
        internal Worksheet(ISheet sheet)
        {
            Cells = new Range(sheet);
        }

        public Range Cells { get; }
    }

    public class Range
    {
        readonly ISheet sheet;

        internal Range(ISheet sheet)
        {
            this.sheet = sheet;
        }

        /// <summary>
        /// Sets the cell at the 1-based row and column; a text starting with '=' is a formula.
        /// </summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            set
            {
                IRow row = sheet.GetRow((int)RowIndex - 1) ?? sheet.CreateRow((int)RowIndex - 1);
                ICell cell = row.GetCell((int)ColumnIndex - 1) ?? row.CreateCell((int)ColumnIndex - 1);
                string text = value.ToString();
                if (text.StartsWith("="))
                    cell.SetCellFormula(text.Substring(1));
                else
                    cell.SetCellValue(text);
            }
        }
    }
}
