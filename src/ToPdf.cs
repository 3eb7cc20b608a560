/*
 * Converts Word, Excel and PowerPoint files to PDF, with helpers that turn plain text or images
 * into PDF. The constructor picks a converter by lower-cased extension and stores its code in
 * intResult: 1 for success and 0 for failure. Excel and PowerPoint pages are chosen through
 * Util.ParsePage, and each selected sheet or slide is rendered into its own in-memory PDF whose
 * pages are appended to one result. Word output goes to CToolPdf.Split with the range. The image
 * helpers write one-page PDFs into a temp folder and hand them to CToolPdf for merging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Aspose.Cells;
using Aspose.Cells.Rendering;
using Aspose.Pdf;
using Aspose.Slides;
using Aspose.Slides.Export;
using Aspose.Words;
using Aspose.Words.Saving;

namespace AsposeTools
{
    internal class ToPdf
    {
        /// <summary>
        /// Stays 0 unless a converter ran. FileToPdf returns it unchanged.
        /// </summary>
        public int intResult;
        /// <summary>
        /// 将各类文件转换成PDF文件
        /// </summary>
        /// <param name="files">原始文件， 如：d:\a.doc</param>
        /// <param name="outFile">PDF文件路径， 如：d:\a.pdf</param>
        /// <param name="pageRange">转换页码范围，如“1-10,13”，“0”为转换所有页,小于1为错误值</param>
        public ToPdf(string files, string outFile, string pageRange)
        {
            if (!File.Exists(files))
            {
                Console.WriteLine("源文件不存在！");
                // Returning here leaves intResult at 0, the same code a failed conversion gives.
                return;
            }
            // Lower-casing sends .DOCX and .docx down the same branch. Any extension not listed,
            // including text and image files, falls through with intResult left at 0.
            string extend = Path.GetExtension(files).ToLower();
            //Word文件
            if (extend == ".doc" || extend == ".docx" || extend == ".rtf" || extend == ".wps")
            {
                intResult = docToPdf(files, outFile, pageRange);
                return;
            }
            //Excel文件
            else if (extend == ".xlsx" || extend == ".et" || extend == ".xls")
            {
                intResult = ExcelToPdf(files, outFile, pageRange);
                return;
            }
            //PPT文件
            else if (extend == ".ppt" || extend == ".pptx" || extend == ".dps")
            {
                intResult = PptToPdf(files, outFile, pageRange);
                return;
            }
        }

        /// <summary>
        /// 文本文件转PDF
        /// </summary>
        /// <param name="sInFile"></param>
        /// <param name="sOutFile"></param>
        /// <returns></returns>
        public static int txtToPdf(string sInFile, string sOutFile)
        {
            // Reads the whole file into one text fragment on a single added page. The constructor
            // routes no extension to this method.
            try
            {
                TextReader tr = new StreamReader(sInFile);                
                Aspose.Pdf.Document pdfdoc = new Aspose.Pdf.Document();
                Page pdfpage = pdfdoc.Pages.Add();
                Aspose.Pdf.Text.TextFragment tf = new Aspose.Pdf.Text.TextFragment(tr.ReadToEnd());
                pdfpage.Paragraphs.Add(tf);
                pdfdoc.Save(sOutFile);
                return 1;
            }
            catch (System.Exception exp)
            {
                Console.WriteLine(string.Format("转换失败：{0}{1}", exp.Message, exp.StackTrace));
                return 0;
            }
        }

        /// <summary>
        /// Word转PDF
        /// </summary>
        /// <param name="sInFile"></param>
        /// <param name="sOutFile"></param>
        /// <param name="pageRange">转换页码范围，如“1-10,13”，“0”为转换所有页,小于1为错误值</param>
        public static int docToPdf(string sInFile, string sOutFile, string pageRange)
        {
            try
            {
                // These options render the document as PDF/A-1a with all fonts embedded,
                // full-quality JPEG images and uncompressed text.
                Aspose.Words.Saving.PdfSaveOptions options = new Aspose.Words.Saving.PdfSaveOptions();
                options.JpegQuality = 100;
                options.Compliance = Aspose.Words.Saving.PdfCompliance.PdfA1a;
                options.CreateNoteHyperlinks = true;
                options.ExportDocumentStructure = true;
                options.FontEmbeddingMode = Aspose.Words.Saving.PdfFontEmbeddingMode.EmbedAll;
                options.ImageCompression = Aspose.Words.Saving.PdfImageCompression.Jpeg;
                options.TextCompression = Aspose.Words.Saving.PdfTextCompression.None;
                options.SaveFormat = Aspose.Words.SaveFormat.Pdf;
                MemoryStream msTemp = new MemoryStream();
                Aspose.Words.Document doc = new Aspose.Words.Document(sInFile);
                doc.Save(msTemp, options);
                msTemp.Flush();
                // Save leaves the stream positioned at its end, so the position is reset to 0
                // before Aspose.Pdf reads it back.
                msTemp.Position = 0;
                Aspose.Pdf.Document pdfDoc = new Aspose.Pdf.Document(msTemp);
                // The page range is applied to the rendered PDF, not to the Word document. This
                // method never writes sOutFile itself; the output path goes to CToolPdf.Split.
                CToolPdf.Split(pdfDoc, sOutFile, pageRange, sInFile, "");
                msTemp.Close();
                msTemp.Dispose();
                pdfDoc.FreeMemory();
                pdfDoc.Dispose();
                return 1;
            }
            catch (System.Exception exp)
            {
                Console.WriteLine(string.Format("转换失败：{0}{1}", exp.Message, exp.StackTrace));
                return 0;
            }
        }

        /// <summary>
        /// 将Excel文件转换成PDF文件，多sheet文件会单页显示。
        /// </summary>
        /// <param name="sInFile">原始文件， 如：d:\a.xls</param>
        /// <param name="sOutFile">PDF文件路径， 如：d:\a.pdf</param>
        /// <param name="pageRange">转换页码范围，如“1-10,13”，“0”为转换所有页,小于1为错误值</param>
        public static int ExcelToPdf(string sInFile, string sOutFile, string pageRange)
        {
            try
            {
                Workbook workbook = new Workbook(sInFile);
                int sheetCount = workbook.Worksheets.Count;
                // Each worksheet counts as one page, so "2-3" selects the second and third sheets.
                // A null or empty result means every sheet.
                List<int> listPage = Util.ParsePage(pageRange, sheetCount, sInFile, "");
                if (listPage == null || listPage.Count < 1)
                {
                    listPage = new List<int>();
                    for (int i = 1; i <= sheetCount; i++)
                    {
                        listPage.Add(i);
                    }
                }
                Aspose.Cells.PdfSaveOptions options = new Aspose.Cells.PdfSaveOptions(Aspose.Cells.SaveFormat.Pdf);
                // One page per sheet, with all columns on that page, makes each save produce one
                // PDF page for the single visible sheet.
                options.OnePagePerSheet = true;
                options.OptimizationType = PdfOptimizationType.Standard;
                options.AllColumnsInOnePagePerSheet = true;
                int visibleIndex = 0;
                // Starts from a state where only the first sheet is visible, which is the index 0
                // already held in visibleIndex.
                for (int i = 1; i < sheetCount; i++)
                {
                    workbook.Worksheets[i].IsVisible = false;
                }
                Aspose.Pdf.Document pdfResult = new Aspose.Pdf.Document();
                foreach (int page in listPage)
                {
                    // Shows the requested sheet and then hides the one shown before, so exactly
                    // one sheet is visible when the workbook is saved. For the selection [2,3]:
                    // sheet 1 is shown and sheet 0 hidden, then sheet 2 is shown and sheet 1
                    // hidden. A repeated index hides nothing.
                    int sheetIndex = page - 1;
                    workbook.Worksheets[sheetIndex].IsVisible = true;
                    if (visibleIndex > -1 && visibleIndex != sheetIndex)
                    {
                        workbook.Worksheets[visibleIndex].IsVisible = false;
                    }
                    visibleIndex = sheetIndex;
                    try
                    {
                        MemoryStream ms = new MemoryStream();
                        workbook.Save(ms, options);
                        ms.Position = 0;
                        Aspose.Pdf.Document doc = new Aspose.Pdf.Document(ms);
                        // The whole workbook is saved once for each selected sheet, and the
                        // resulting pages are appended in listPage order.
                        pdfResult.Pages.Add(doc.Pages);
                    }
                    catch
                    {
                        // A sheet that fails to render is replaced by one blank page, so the
                        // output's page order still follows the selection.
                        pdfResult.Pages.Add(new Aspose.Pdf.Document().Pages.Add());
                    }
                }
                pdfResult.Save(sOutFile);
                pdfResult.FreeMemory();
                pdfResult.Dispose();
                workbook.Dispose();
                return 1;
            }
            catch (System.Exception exp)
            {
                Console.WriteLine(string.Format("转换失败：{0}{1}", exp.Message, exp.StackTrace));
                return 0;
            }
        }

        /// <summary>
        /// 图片转PDF
        /// </summary>
        /// <param name="outFile">PDF文件路径， 如：d:\a.pdf</param>
        /// <param name="imageList">图片文件列表</param>
        public static int ImageToPdf(string outFile, List<string> imageList)
        {

            // A new GUID-named folder under TEMP holds the per-image PDFs, so separate calls never
            // write to the same folder.
            string temp = Path.Combine(System.Environment.GetEnvironmentVariable("TEMP"), string.Format("{0:N}", Guid.NewGuid()));
            if (!Directory.Exists(temp))
            {
                Directory.CreateDirectory(temp);
            }
            List<string> subFileList = new List<string>();
            int result = 0;
            try
            {
                //先把图片先存为单独的小PDF
                for (int i = 0; i < imageList.Count; i++)
                {
                    System.Drawing.Image image = System.Drawing.Image.FromFile(imageList[i]);
                    int width = image.Width;
                    int height = image.Height;

                    //图片像素数不能大于1万*1万
                    long size = width * height;
                    long maxsize = 100000000;
                    // Both sides are divided by the ratio of area to the limit, so the area drops
                    // by that ratio squared. For 20000×10000, size is 2×10^8 and times is 2, so
                    // the image becomes 10000×5000, which is 5×10^7 pixels.
                    if (size > maxsize)
                    {
                        double times = size * 1.0 / maxsize;
                        width = (int)(width / times);
                        height = (int)(height / times);
                        Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                        Graphics graphic = Graphics.FromImage(bitmap);
                        graphic.DrawImage(image, new System.Drawing.Rectangle(0, 0, width, height));
                        image.Dispose();
                        image = bitmap;
                    }

                    MemoryStream ms = new MemoryStream();
                    // Re-encoding as PNG gives Aspose.Pdf a stream in a single format whatever the
                    // source image type was.
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

                    Aspose.Pdf.Document doc = new Aspose.Pdf.Document();
                    Page page = doc.Pages.Add();
                    page.PageInfo.Margin.Bottom = 0;
                    page.PageInfo.Margin.Top = 0;
                    page.PageInfo.Margin.Left = 0;
                    page.PageInfo.Margin.Right = 0;

                    // The page uses the image's pixel width and height as its size, and the
                    // margins are zero, so the picture fills the page.
                    page.SetPageSize(image.Width, image.Height);
                    page.CropBox = new Aspose.Pdf.Rectangle(0, 0, image.Width, image.Height);
                    image.Dispose();

                    Aspose.Pdf.Image pdfImage = new Aspose.Pdf.Image();
                    pdfImage.ImageStream = ms;
                    page.Paragraphs.Add(pdfImage);

                    // Files are named by loop index (0.pdf, 1.pdf and so on), and subFileList
                    // keeps them in input order for the merge.
                    string stmp = string.Format("{0}\\{1}.pdf", temp, i);
                    subFileList.Add(stmp);
                    doc.Save(stmp);
                    doc.FreeMemory();
                    doc.Dispose();
                }
                //再合并小PDF
                result = CToolPdf.Merge(outFile, subFileList);
            }
            catch (System.Exception e)
            {
                Console.WriteLine(string.Format("转换失败：{0}{1}", e.Message, e.StackTrace));
                result = 0;
            }
            // Cleanup runs whether the conversion succeeded or not. A cleanup failure is only
            // printed and never changes the returned result.
            try
            {
                foreach (string subFile in subFileList)
                {
                    File.Delete(subFile);
                }
                Directory.Delete(temp, true);
            }
            catch (System.Exception e)
            {
                Console.WriteLine(string.Format("删除临时文件失败：{0}", e.Message));
            }
            return result;
        }

        /// <summary>
        /// 给PDF文件追加图片至最后一页
        /// </summary>
        /// <param name="imageFile">图片文件， 如：d:\a.tif</param>
        /// <param name="outFile">PDF文件路径， 如：d:\a.pdf</param>
        public static int ImageAddToPdf(string imageFile, string outFile)
        {

            string temp = Path.Combine(System.Environment.GetEnvironmentVariable("TEMP"), string.Format("{0:N}", Guid.NewGuid()));
            if (!Directory.Exists(temp))
            {
                Directory.CreateDirectory(temp);
            }

            try
            {
                // Applies the same pixel limit and zero-margin one-page layout as ImageToPdf, but
                // to a single image whose PDF is passed to CToolPdf.MergeToPdf together with
                // outFile.
                System.Drawing.Image image = System.Drawing.Image.FromFile(imageFile);

                int width = image.Width;
                int height = image.Height;

                //图片像素数不能大于1万*1万
                long size = width * height;
                long maxsize = 100000000;
                if (size > maxsize)
                {
                    double times = size * 1.0 / maxsize;
                    width = (int)(width / times);
                    height = (int)(height / times);
                    Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                    Graphics graphic = Graphics.FromImage(bitmap);
                    graphic.DrawImage(image, new System.Drawing.Rectangle(0, 0, width, height));
                    image.Dispose();
                    image = bitmap;
                }

                MemoryStream ms = new MemoryStream();
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

                Aspose.Pdf.Document doc = new Aspose.Pdf.Document();
                Page page = doc.Pages.Add();
                page.PageInfo.Margin.Bottom = 0;
                page.PageInfo.Margin.Top = 0;
                page.PageInfo.Margin.Left = 0;
                page.PageInfo.Margin.Right = 0;

                page.SetPageSize(image.Width, image.Height);
                page.CropBox = new Aspose.Pdf.Rectangle(0, 0, image.Width, image.Height);
                image.Dispose();

                Aspose.Pdf.Image pdfImage = new Aspose.Pdf.Image();
                pdfImage.ImageStream = ms;
                page.Paragraphs.Add(pdfImage);

                string stmp = string.Format("{0}\\{1}.pdf", temp, System.Guid.NewGuid());
                doc.Save(stmp);
                doc.FreeMemory();
                doc.Dispose();

                //再合并小PDF

                int result = CToolPdf.MergeToPdf(stmp, "1", "", outFile);

                if (File.Exists(stmp))
                {
                    File.Delete(stmp);
                }
                // Directory.Delete without the recursive flag needs an empty folder, which is why
                // stmp is deleted first.
                Directory.Delete(temp);
                return result;
            }
            catch (System.Exception e)
            {
                Console.WriteLine(string.Format("转换失败：{0}{1}", e.Message, e.StackTrace));
                return 0;
            }
        }

        /// <summary>
        /// PPT文件转PDF文件
        /// </summary>
        /// <param name="sInFile">原始文件， 如：d:\a.ppt</param>
        /// <param name="sOutFile">PDF文件路径， 如：d:\a.pdf</param>
        /// <param name="pageRange">转换页码范围，如“1-10,13”，“0”为转换所有页,小于1为错误值</param>
        public static int PptToPdf(string sInFile, string sOutFile, string pageRange)
        {
            try
            {

                Presentation pre = new Presentation(sInFile);
                int pageCount = pre.Slides.Count;
                // Slides are numbered from 1, matching the numbers ParsePage returns. A null or
                // empty selection means every slide.
                List<int> listPage = Util.ParsePage(pageRange, pageCount, sInFile, "");
                if (listPage == null || listPage.Count < 1)
                {
                    listPage = new List<int>();
                    for (int i = 1; i <= pageCount; i++)
                    {
                        listPage.Add(i);
                    }
                }
                Aspose.Pdf.Document pdfDoc = new Aspose.Pdf.Document();
                foreach (int page in listPage)
                {
                    try
                    {
                        MemoryStream ms = new MemoryStream();
                        int[] slides = new int[] { page };
                        // Saving a single slide number per pass renders a one-slide PDF, and its
                        // pages are appended in selection order.
                        pre.Save(ms, slides, Aspose.Slides.Export.SaveFormat.Pdf);
                        ms.Position = 0;
                        pdfDoc.Pages.Add(new Aspose.Pdf.Document(ms).Pages);
                    }
                    catch
                    {
                        // A slide that fails to render becomes a blank page, so the later slides
                        // keep their positions.
                        pdfDoc.Pages.Add(new Aspose.Pdf.Document().Pages.Add());
                    }
                }

                pdfDoc.Save(sOutFile);
                pdfDoc.FreeMemory();
                pdfDoc.Dispose();
                pre.Dispose();
                return 1;
            }
            catch (System.Exception e)
            {
                Console.WriteLine(string.Format("转换失败：{0}{1}", e.Message, e.StackTrace));
                return 0;
            }
        }
    }
}
