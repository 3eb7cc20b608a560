using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Aspose.Pdf;
using Aspose.Slides;
using Aspose.Slides.Export;

namespace AsposeTools
{
    internal class ToPpt
    {

        /// <summary>
        /// 1 on success. 0 on failure, on a missing file or on any extension other than .pdf.
        /// </summary>
        public int intResult;

        public ToPpt(string files, string outFile, string pageRange, string filePwd)
        {
            if (!File.Exists(files))
            {
                Console.WriteLine("源文件不存在！");
                return;
            }

            string extend = Path.GetExtension(files).ToLower();
            if (extend == ".pdf")
            {
                intResult = PdfToPpt(files, outFile, pageRange, filePwd);
                return;
            }
        }

        /// <summary>
        /// PDF文件转PPT格式
        /// </summary>
        /// <param name="files"></param>
        /// <param name="outFile"></param>
        /// <param name="pageRange"></param>
        /// <param name="filePwd"></param>
        /// <returns></returns>
        public static int PdfToPpt(string files, string outFile, string pageRange, string filePwd)
        {
            try
            {
                // A null password is passed as an empty string.
                Document pdfDocument = new Document(files, string.IsNullOrEmpty(filePwd) ? "" : filePwd);
                List<int> listPage = Util.ParsePage(pageRange, pdfDocument.Pages.Count, files, filePwd);
                if (listPage == null || listPage.Count < 1)
                {
                    listPage = new List<int>();
                    for (int i = 1; i <= pdfDocument.Pages.Count; i++)
                    {
                        listPage.Add(i);
                    }
                }
                Presentation presentation = null;
                for (int i = 0; i < listPage.Count; i++)
                {
                    MemoryStream pdfMemoryStream = new MemoryStream();
                    Document document = new Document();
                    try
                    {
                        // Aspose.Pdf pages are numbered from 1, so the values from ParsePage index
                        // Pages directly.
                        document.Pages.Add(pdfDocument.Pages[listPage[i]]);
                        document.Save(pdfMemoryStream, Aspose.Pdf.SaveFormat.Pptx);
                        document.FreeMemory();
                        document.Dispose();
                    }
                    catch (Exception exp)
                    {
                        Console.WriteLine(string.Format("{0}页转换失败：{1}", listPage[i], exp.Message));
                        if (!todoctoppt(pdfDocument.Pages[listPage[i]], pdfMemoryStream))
                        {
                            document.Pages.Add();
                            document.Save(pdfMemoryStream, Aspose.Pdf.SaveFormat.Pptx);
                        }
                        document.FreeMemory();
                        document.Dispose();
                    }
                    pdfMemoryStream.Position = 0;
                    // The first converted page supplies the presentation object itself. Slides
                    // from each later page are cloned onto it, and the temporary presentation is
                    // disposed.
                    if (presentation == null)
                    {
                        presentation = new Presentation(pdfMemoryStream);
                    }
                    else
                    {
                        Presentation presentationTemp = new Presentation(pdfMemoryStream);
                        foreach (ISlide slideTemp in presentationTemp.Slides)
                        {
                            presentation.Slides.AddClone(slideTemp);
                        }
                        presentationTemp.Dispose();
                    }
                    GC.Collect();
                }
                // Only an exact lower-case ".pptx" extension gives PPTX; anything else, even
                // ".PPTX", is saved as PPT. If the selection was empty, presentation is still null
                // here, and the exception that follows makes the method return 0.
                presentation.Save(outFile, Path.GetExtension(outFile) == ".pptx" ? Aspose.Slides.Export.SaveFormat.Pptx : Aspose.Slides.Export.SaveFormat.Ppt);
                presentation.Dispose();
                pdfDocument.FreeMemory();
                pdfDocument.Dispose();
                return 1;
            }
            catch (System.Exception e)
            {
                Console.WriteLine(string.Format("转换失败：{0}{1}", e.Message, e.StackTrace));
                return 0;
            }
        }

        /// <summary>
        /// Rebuilds one page by converting it to DOCX in flow mode, then rendering that DOCX with
        /// Aspose.Words back to PDF/A-1a, then saving the result as PPTX into the caller's stream.
        /// Returns false on any exception, and the caller then writes a blank page.
        /// </summary>
        private static bool todoctoppt(Page entity, MemoryStream stream)
        {
            try
            {
                DocSaveOptions options = new DocSaveOptions();
                options.Format = DocSaveOptions.DocFormat.DocX;
                options.RecognizeBullets = false;
                options.AddReturnToLineEnd = true;
                options.TryMergeAdjacentSameBackgroundImages = false;
                options.Mode = DocSaveOptions.RecognitionMode.Flow;
                options.ImageResolutionX = 300;
                options.ImageResolutionY = 300;
                Document tempDoc = new Document();
                tempDoc.Pages.Add(entity);
                MemoryStream msTemp = new MemoryStream();
                tempDoc.Save(msTemp, options);
                tempDoc.FreeMemory();
                tempDoc.Dispose();

                Aspose.Words.Saving.PdfSaveOptions word2pdfOptions = new Aspose.Words.Saving.PdfSaveOptions();
                word2pdfOptions.JpegQuality = 100;
                word2pdfOptions.Compliance = Aspose.Words.Saving.PdfCompliance.PdfA1a;
                word2pdfOptions.CreateNoteHyperlinks = true;
                word2pdfOptions.ExportDocumentStructure = true;
                word2pdfOptions.FontEmbeddingMode = Aspose.Words.Saving.PdfFontEmbeddingMode.EmbedAll;
                word2pdfOptions.ImageCompression = Aspose.Words.Saving.PdfImageCompression.Jpeg;
                word2pdfOptions.TextCompression = Aspose.Words.Saving.PdfTextCompression.None;
                word2pdfOptions.SaveFormat = Aspose.Words.SaveFormat.Pdf;
                MemoryStream msTemp2 = new MemoryStream();
                msTemp.Position = 0;
                Aspose.Words.Document doc = new Aspose.Words.Document(msTemp);
                doc.Save(msTemp2, word2pdfOptions);
                msTemp2.Flush();
                msTemp2.Position = 0;
                Document pdfDoc = new Document(msTemp2);

                pdfDoc.Save(stream, Aspose.Pdf.SaveFormat.Pptx);
                msTemp2.Close();
                msTemp2.Dispose();
                pdfDoc.FreeMemory();
                pdfDoc.Dispose();

                msTemp.Close();
                msTemp.Dispose();

                GC.Collect();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
