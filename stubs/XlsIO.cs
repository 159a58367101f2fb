// Stand-in for Syncfusion.XlsIO, a paid library that is not used here: only the members that the
// plug-in calls, handing the work to NPOI, whose HSSF writes .xls files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Syncfusion.XlsIO
{
    public enum ExcelHyperLinkType { Workbook }
    public enum ExcelBordersIndex { EdgeBottom }
    // The values of these two are NPOI's own, so that they pass straight to it.
    public enum ExcelLineStyle { Medium_dashed = BorderStyle.MediumDashed }
    public enum ExcelKnownColors { Sky_blue = HSSFColor.SkyBlue.Index }

    public interface IApplication
    {
        Workbooks Workbooks { get; }
    }

    public interface IWorkbook
    {
        Worksheets Worksheets { get; }
        void SaveAs(string fileName);
        void Close();
    }

    public interface IWorksheet
    {
        string Name { get; set; }
        CellRange Range { get; }
        HyperLinks HyperLinks { get; }
        AutoFilters AutoFilters { get; }
        void AutofitColumn(int column);
    }

    public interface IHyperLink
    {
        ExcelHyperLinkType Type { get; set; }
        string Address { get; set; }
        string ScreenTip { get; set; }
        string TextToDisplay { get; set; }
    }

    public class ExcelEngine : IDisposable
    {
        private Application excel = new Application();
        private bool throwNotSavedOnDestroy = true;

        public IApplication Excel { get { return excel; } }
        /// <summary>
        /// Only stored here; in Syncfusion it decides whether an unsaved workbook throws when the
        /// engine is destroyed.
        /// </summary>
        public bool ThrowNotSavedOnDestroy { get { return throwNotSavedOnDestroy; } set { throwNotSavedOnDestroy = value; } }
        /// <summary>
        /// Empty here, whereas Syncfusion's Dispose releases the engine and its workbooks; in this
        /// stub only Workbook.Close frees anything.
        /// </summary>
        public void Dispose() { }
    }

    public class Application : IApplication
    {
        private Workbooks workbooks = new Workbooks();

        public Workbooks Workbooks { get { return workbooks; } }
    }

    public class Workbooks
    {
        public IWorkbook Create(int sheets)
        {
            return new Workbook(sheets);
        }
    }

    public class Workbook : IWorkbook
    {
        private HSSFWorkbook book = new HSSFWorkbook();
        private Worksheets worksheets;

        public Workbook(int sheets)
        {
            worksheets = new Worksheets(book);
            for (int i = 1; i <= sheets; i++)
            {
                worksheets.Create("Sheet" + i);
            }
        }

        public Worksheets Worksheets { get { return worksheets; } }

        public void SaveAs(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                book.Write(stream);
            }
        }

        public void Close()
        {
            book.Close();
        }
    }

    public class Worksheets
    {
        private HSSFWorkbook book;

        public Worksheets(HSSFWorkbook book) { this.book = book; }
        public IWorksheet this[int index] { get { return new Worksheet(book.GetSheetAt(index)); } }

        public IWorksheet Create(string name)
        {
            return new Worksheet(book.CreateSheet(name));
        }
    }

    public class Worksheet : IWorksheet
    {
        private ISheet sheet;

        public Worksheet(ISheet sheet) { this.sheet = sheet; }
        public string Name { get { return sheet.SheetName; } set { sheet.Workbook.SetSheetName(sheet.Workbook.GetSheetIndex(sheet), value); } }
        public CellRange Range { get { return new CellRange(sheet, null); } }
        public HyperLinks HyperLinks { get { return new HyperLinks(); } }
        public AutoFilters AutoFilters { get { return new AutoFilters(sheet); } }

        public void AutofitColumn(int column)
        {
            sheet.AutoSizeColumn(column - 1);
        }
    }

    /// <summary>
    /// Cells of a sheet, from row 1 and column 1 as the plug-in counts them; the sheet's Range
    /// itself only serves to pick cells by number or by address.
    /// </summary>
    public class CellRange
    {
        private ISheet sheet;
        private CellRangeAddress address;

        public CellRange(ISheet sheet, CellRangeAddress address)
        {
            this.sheet = sheet;
            this.address = address;
        }

        public CellRange this[int row, int column] { get { return new CellRange(sheet, new CellRangeAddress(row - 1, row - 1, column - 1, column - 1)); } }
        public CellRange this[string name] { get { return new CellRange(sheet, CellRangeAddress.ValueOf(name)); } }
        public CellRangeAddress Address { get { return address; } }
        public string Text { set { foreach (ICell cell in Cells()) cell.SetCellValue(value); } }
        public string NumberFormat { set { SetStyle(CellUtil.DATA_FORMAT, sheet.Workbook.CreateDataFormat().GetFormat(value)); } }
        public CellStyle CellStyle { get { return new CellStyle(this); } }

        public object Value2
        {
            set
            {
                foreach (ICell cell in Cells())
                {
                    switch (Convert.GetTypeCode(value))
                    {
                        case TypeCode.Empty:
                        case TypeCode.DBNull:
                            break;
                        case TypeCode.Boolean:
                            cell.SetCellValue((bool)value);
                            break;
                        case TypeCode.DateTime:
                            cell.SetCellValue((DateTime)value);
                            CellUtil.SetCellStyleProperty(cell, sheet.Workbook, CellUtil.DATA_FORMAT, HSSFDataFormat.GetBuiltinFormat("m/d/yy"));
                            break;
                        case TypeCode.Object:
                        case TypeCode.Char:
                        case TypeCode.String:
                            cell.SetCellValue(value.ToString());
                            break;
                        default:
                            cell.SetCellValue(Convert.ToDouble(value));
                            break;
                    }
                }
            }
        }

        public CellRange BottomRow { get { return new CellRange(sheet, new CellRangeAddress(address.LastRow, address.LastRow, address.FirstColumn, address.LastColumn)); } }

        public void SetStyle(string property, object value)
        {
            foreach (ICell cell in Cells())
            {
                CellUtil.SetCellStyleProperty(cell, sheet.Workbook, property, value);
            }
        }

        public IEnumerable<ICell> Cells()
        {
            for (int r = address.FirstRow; r <= address.LastRow; r++)
            {
                IRow row = sheet.GetRow(r) ?? sheet.CreateRow(r);
                for (int c = address.FirstColumn; c <= address.LastColumn; c++)
                {
                    yield return row.GetCell(c) ?? row.CreateCell(c);
                }
            }
        }
    }

    public class CellStyle
    {
        private CellRange range;

        public CellStyle(CellRange range) { this.range = range; }
        public Borders Borders { get { return new Borders(range); } }
    }

    public class Borders
    {
        private CellRange range;

        public Borders(CellRange range) { this.range = range; }
        /// <summary>
        /// The index is ignored and the bottom edge is always returned; Syncfusion's indexer
        /// returns the edge the index names.
        /// </summary>
        public Border this[ExcelBordersIndex index] { get { return new Border(range.BottomRow); } }
    }

    /// <summary>
    /// The bottom edge of a range, the only edge the plug-in draws.
    /// </summary>
    public class Border
    {
        private CellRange cells;

        public Border(CellRange cells) { this.cells = cells; }
        public ExcelLineStyle LineStyle { set { cells.SetStyle(CellUtil.BORDER_BOTTOM, (short)value); } }
        public ExcelKnownColors Color { set { cells.SetStyle(CellUtil.BOTTOM_BORDER_COLOR, (short)value); } }
    }

    public class HyperLinks
    {
        public IHyperLink Add(CellRange range)
        {
            return new HyperLink(range.Cells().First());
        }
    }

    /// <summary>
    /// A link to a place in the workbook, on one cell.
    /// </summary>
    public class HyperLink : IHyperLink
    {
        private ICell cell;
        private HSSFHyperlink link = new HSSFHyperlink(HyperlinkType.Document);
        private ExcelHyperLinkType type = ExcelHyperLinkType.Workbook;
        // HSSF has no place for a screen tip, so it is kept here only.
        private string screenTip;

        public HyperLink(ICell cell)
        {
            this.cell = cell;
            cell.Hyperlink = link;
        }

        /// <summary>
        /// Type is only stored and the NPOI link stays a document link; in Syncfusion the type sets
        /// what kind of target Address names.
        /// </summary>
        public ExcelHyperLinkType Type { get { return type; } set { type = value; } }
        public string Address { get { return link.Address; } set { link.Address = value; } }
        public string ScreenTip { get { return screenTip; } set { screenTip = value; } }
        public string TextToDisplay { get { return link.Label; } set { link.Label = value; cell.SetCellValue(value); } }
    }

    public class AutoFilters
    {
        private ISheet sheet;

        public AutoFilters(ISheet sheet) { this.sheet = sheet; }
        public CellRange FilterRange { set { sheet.SetAutoFilter(value.Address); } }
    }
}
