// Aspose.Cells 的替身（stand-in）：此处没有任何注册源提供 Aspose.Cells，本文件只按本项目的调用写成。
// 工作簿就是一串工作表（名称、是否可见、各单元格的文字）；.xlsx 与 .xls（.et 按 .xls 读）经 NPOI 读写，
// 存 PDF 是朴素的渲染：每个可见工作表一页，各行单元格文字按列排开，经 Aspose.Pdf 替身画出。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using PdfSharp.Drawing;
using Aspose.Pdf;
using Aspose.Pdf.Text;

namespace Aspose.Cells
{
    /// <summary>
    /// 证书（替身）：没有有效证书，总是拒绝
    /// </summary>
    public class License
    {
        /// <summary>
        /// Throws for every stream, a valid license file included. Aspose.Cells would apply a valid
        /// license.
        /// </summary>
        public void SetLicense(Stream stream) => throw new InvalidOperationException("替身库不接受任何证书");
    }

    public enum SaveFormat { Pdf, Xlsx, Excel97To2003 }

    public class PdfSaveOptions
    {
        /// <summary>
        /// The format argument here is ignored, and Save(Stream, PdfSaveOptions) never reads
        /// OnePagePerSheet, OptimizationType or AllColumnsInOnePagePerSheet. Each visible sheet
        /// always becomes one page, and rows or columns past the page edge are not carried to
        /// another page.
        /// </summary>
        public PdfSaveOptions(SaveFormat saveFormat)
        {
        }

        public bool OnePagePerSheet { get; set; }
        public Rendering.PdfOptimizationType OptimizationType { get; set; }
        public bool AllColumnsInOnePagePerSheet { get; set; }
    }

    public class Worksheet
    {
        internal string Name;
        internal List<List<string>> Rows = new List<List<string>>();

        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// 复制另一工作表的单元格
        /// </summary>
        public void Copy(Worksheet source)
        {
            Rows = source.Rows.Select(row => row.ToList()).ToList();
        }
    }

    public class WorksheetCollection
    {
        internal readonly List<Worksheet> List = new List<Worksheet>();

        public int Count => List.Count;

        public Worksheet this[int index] => List[index];

        public void Clear() => List.Clear();

        public Worksheet Add(string name)
        {
            var sheet = new Worksheet { Name = name };
            List.Add(sheet);
            return sheet;
        }
    }

    public class Workbook : IDisposable
    {
        public WorksheetCollection Worksheets { get; } = new WorksheetCollection();

        /// <summary>
        /// 新工作簿：一个空工作表
        /// </summary>
        public Workbook()
        {
            Worksheets.Add("Sheet1");
        }

        public Workbook(string path)
        {
            using (FileStream fs = File.OpenRead(path))
            {
                Read(fs);
            }
        }

        public Workbook(Stream stream)
        {
            Read(StandIn.Rest(stream));
        }

        /// <summary>
        /// 读各工作表的名称、隐藏状态与单元格文字（公式取其值）
        /// </summary>
        void Read(Stream stream)
        {
            IWorkbook book = WorkbookFactory.Create(stream);
            var formatter = new DataFormatter();
            IFormulaEvaluator evaluator = book.GetCreationHelper().CreateFormulaEvaluator();
            for (int i = 0; i < book.NumberOfSheets; i++)
            {
                ISheet sheet = book.GetSheetAt(i);
                Worksheet worksheet = Worksheets.Add(sheet.SheetName);
                worksheet.IsVisible = !book.IsSheetHidden(i);
                for (int r = 0; r <= sheet.LastRowNum; r++)
                {
                    IRow row = sheet.GetRow(r);
                    var cells = new List<string>();
                    for (int c = 0; row != null && c < row.LastCellNum; c++)
                    {
                        cells.Add(formatter.FormatCellValue(row.GetCell(c), evaluator));
                    }
                    worksheet.Rows.Add(cells);
                }
            }
        }

        /// <summary>
        /// 每页一个工作表，每行文字一行，按制表符或两个以上空格分成单元格
        /// </summary>
        internal static Workbook FromPages(List<List<string>> pages)
        {
            var workbook = new Workbook();
            workbook.Worksheets.Clear();
            for (int i = 0; i < pages.Count; i++)
            {
                workbook.Worksheets.Add("Sheet" + (i + 1)).Rows = pages[i].Select(line => Regex.Split(line.Trim(), @"\t| {2,}").ToList()).ToList();
            }
            return workbook;
        }

        /// <summary>
        /// 每个可见工作表一页：各行单元格文字按列排开
        /// </summary>
        public void Save(Stream stream, PdfSaveOptions options)
        {
            var pdf = new Pdf.Document();
            foreach (Worksheet sheet in Worksheets.List.Where(s => s.IsVisible))
            {
                Page page = pdf.Pages.Add();
                double x = TextLayout.Margin;
                int columns = sheet.Rows.Select(row => row.Count).DefaultIfEmpty(0).Max();
                for (int c = 0; c < columns; c++)
                {
                    double width = 0;
                    for (int r = 0; r < sheet.Rows.Count; r++)
                    {
                        string text = c < sheet.Rows[r].Count ? sheet.Rows[r][c] : "";
                        page.Paragraphs.Add(new TextFragment(text) { Position = new XPoint(x, TextLayout.Margin + TextLayout.FontSize + r * TextLayout.LineHeight) });
                        width = Math.Max(width, TextLayout.Width(text));
                    }
                    x += width + 2 * TextLayout.FontSize;
                }
            }
            pdf.Save(stream);
        }

        public void Save(string path, SaveFormat format)
        {
            using (FileStream fs = File.Create(path))
            {
                Save(fs, format);
            }
        }

        /// <summary>
        /// 存为 .xlsx 或 .xls
        /// </summary>
        internal void Save(Stream stream, SaveFormat format)
        {
            // Any format other than Xlsx, SaveFormat.Pdf included, is written here as an .xls
            // workbook, unlike Aspose.Cells, which writes the format it is given.
            IWorkbook book = format == SaveFormat.Xlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            for (int i = 0; i < Worksheets.Count; i++)
            {
                ISheet sheet = book.CreateSheet(Worksheets[i].Name);
                List<List<string>> rows = Worksheets[i].Rows;
                for (int r = 0; r < rows.Count; r++)
                {
                    IRow row = sheet.CreateRow(r);
                    for (int c = 0; c < rows[r].Count; c++)
                    {
                        row.CreateCell(c).SetCellValue(rows[r][c]);
                    }
                }
                book.SetSheetHidden(i, Worksheets[i].IsVisible ? SheetState.Visible : SheetState.Hidden);
            }
            book.Write(stream, true);
        }

        /// <summary>
        /// Empty in this stub: there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Aspose.Cells.Rendering
{
    public enum PdfOptimizationType { Standard }
}
