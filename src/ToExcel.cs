/*
 * Converts chosen PDF pages into one Excel workbook with one worksheet per page, named by the page
 * number. Each page is exported on its own through Aspose.Pdf's Excel output, and the first sheet
 * of that export is copied into the combined workbook. If a page throws, a fallback sends it
 * through ToWord into a Word file, renders that back to PDF and exports again; if that also fails,
 * an empty sheet with the page's name is added. The constructor acts only on .pdf sources and
 * keeps the status in intResult.
 */
using System;
using System.IO;
using AsposeTools;

class ToExcel
{
    /// <summary>
    /// 入口函数
    /// </summary>
    public int intResult = 0;
    public ToExcel(string files, string outFile, string pageRange, string filePwd)
    {
        if (!System.IO.File.Exists(files))
        {
            Console.WriteLine(string.Format("源文件不存在！"));
            return;
        }
        string ext = Path.GetExtension(files).ToLower();
        if (ext == ".pdf")
        {
            intResult = PdfToExcel(files, outFile, pageRange, filePwd);
        }
    }

    /// <summary>
    /// pdf转换为excel
    /// </summary>
    /// <returns></returns>
    public static int PdfToExcel(string files, string outFile, string pageRange, string filePwd)
    {
        try
        {
            //指定页面
            Aspose.Pdf.Document pdfDoc = new Aspose.Pdf.Document(files, string.IsNullOrEmpty(filePwd) ? "" : filePwd);
            System.Collections.Generic.List<int> pageids = Util.ParsePage(pageRange, pdfDoc.Pages.Count, files, filePwd);
            if (null == pageids || pageids.Count < 1)
            {
                //全转
                pageids = new System.Collections.Generic.List<int>();
                for (int i = 1; i <= pdfDoc.Pages.Count; i++)
                {
                    pageids.Add(i);
                }
            }

            Aspose.Pdf.ExcelSaveOptions saveOpt1 = new Aspose.Pdf.ExcelSaveOptions();
            saveOpt1.Format = Aspose.Pdf.ExcelSaveOptions.ExcelFormat.XLSX;
            saveOpt1.UniformWorksheets = true;
            saveOpt1.MinimizeTheNumberOfWorksheets = false;

            Aspose.Cells.Workbook newWb = new Aspose.Cells.Workbook();//创建succeedbook对象  
            // The new workbook's default sheets are cleared so it holds only the sheets made from
            // pages.
            newWb.Worksheets.Clear();

            foreach (int i in pageids)
            {
                try
                {
                    MemoryStream str = new MemoryStream();

                    //分割PDF文档所需页面
                    Aspose.Pdf.Document newPdfDoc = new Aspose.Pdf.Document();
                    newPdfDoc.Pages.Add(pdfDoc.Pages[i]);

                    newPdfDoc.Save(str, saveOpt1);//将特定excel转换为workbook                 
                    str.Position = 0;
                    Aspose.Cells.Workbook succeedbook = new Aspose.Cells.Workbook(str);
                    // Only the first worksheet of each page's export is copied, into a sheet named
                    // after the page, so page 7 becomes sheet "7".
                    newWb.Worksheets.Add(i.ToString()).Copy(succeedbook.Worksheets[0]);
                    succeedbook.Dispose();
                    newPdfDoc.FreeMemory();
                    newPdfDoc.Dispose();
                    str.Close();
                    str.Dispose();
                }
                catch (Exception e)
                {
                    Console.WriteLine(string.Format("{0}页转换失败：{1}", i, e.Message));
                    MemoryStream str = new MemoryStream();
                    // The fallback's result decides between copying its converted sheet and adding
                    // an empty sheet under the page's name.
                    if (!todoctoexcel(pdfDoc.Pages[i], str))
                    {
                        newWb.Worksheets.Add(i.ToString());
                    }
                    else
                    {
                        str.Position = 0;
                        Aspose.Cells.Workbook succeedbook = new Aspose.Cells.Workbook(str);
                        newWb.Worksheets.Add(i.ToString()).Copy(succeedbook.Worksheets[0]);
                        succeedbook.Dispose();
                    }
                    str.Close();
                    str.Dispose();
                }
                GC.Collect();
            }
            // The extension is compared exactly and with case: ".xlsx" gives XLSX, while anything
            // else, ".XLSX" included, gives the Excel 97-2003 format.
            Aspose.Cells.SaveFormat saveFmt = Path.GetExtension(outFile) == ".xlsx" ? Aspose.Cells.SaveFormat.Xlsx : Aspose.Cells.SaveFormat.Excel97To2003;
            newWb.Save(outFile, saveFmt);
            pdfDoc.FreeMemory();
            pdfDoc.Dispose();
            return 1;
        }
        catch (Exception e)
        {
            Console.WriteLine(string.Format("转换失败：{0}{1}", e.Message, e.StackTrace));
        }
        return 0;
    }

    /// <summary>
    /// Returns true only when the whole chain finishes: the page is saved to a temporary PDF,
    /// converted by ToWord to a temporary .doc, rendered by Aspose.Words to a PDF/A-1b stream and
    /// exported to the caller's stream in Excel format; both temporary files are deleted
    /// afterwards.
    /// </summary>
    private static bool todoctoexcel(Aspose.Pdf.Page entity, MemoryStream stream)
    {

        bool ifSucceed = false;

        string tempFolder = Environment.GetEnvironmentVariable("TEMP");
        string file = Path.Combine(tempFolder, string.Format("temp{0:N}.pdf", Guid.NewGuid()));
        // The names are random GUIDs, and File.Delete does not throw for a file that does not
        // exist, so these calls only clear a leftover file with the same name.
        File.Delete(file);
        string tempFile1 = Path.Combine(tempFolder, string.Format("temp{0:N}.doc", Guid.NewGuid()));
        File.Delete(tempFile1);

        try
        {
            //分割PDF文档所需页面
            Aspose.Pdf.Document newPdfDoc = new Aspose.Pdf.Document();
            newPdfDoc.Pages.Add(entity);
            newPdfDoc.Save(file);

            GC.Collect();
            ToWord toWord = new ToWord(file, tempFile1, "1", "");
            bool bIsSucceed = false;
            // ToWord reports success with a nonzero intResult, and only then does the
            // Word-to-PDF-to-Excel step run.
            if(toWord.intResult != 0)
            { bIsSucceed = true; }
            if (bIsSucceed)
            {
                //将结果文件指定为pdf格式
                Aspose.Words.Saving.PdfSaveOptions options1 = new Aspose.Words.Saving.PdfSaveOptions();
                options1.JpegQuality = 100;
                options1.Compliance = Aspose.Words.Saving.PdfCompliance.PdfA1b;
                options1.CreateNoteHyperlinks = true;
                options1.ExportDocumentStructure = true;
                options1.FontEmbeddingMode = Aspose.Words.Saving.PdfFontEmbeddingMode.EmbedAll;
                options1.ImageCompression = Aspose.Words.Saving.PdfImageCompression.Jpeg;
                options1.TextCompression = Aspose.Words.Saving.PdfTextCompression.None;
                options1.SaveFormat = Aspose.Words.SaveFormat.Pdf;

                MemoryStream memstreamPDF = new MemoryStream();

                new Aspose.Words.Document(tempFile1).Save(memstreamPDF, options1);

                memstreamPDF.Flush();
                memstreamPDF.Position = 0;

                Aspose.Pdf.Document doc = new Aspose.Pdf.Document(memstreamPDF);
                doc.Save(stream, Aspose.Pdf.SaveFormat.Excel);
                memstreamPDF.Close();
                memstreamPDF.Dispose();
                doc.FreeMemory();
                doc.Dispose();
                GC.Collect();
                ifSucceed = true;
            }
        }
        catch(Exception)
        {
            ifSucceed = false;
        }
        File.Delete(file);
        File.Delete(tempFile1);
        return ifSucceed;
    }
}
