/*
 * Converts PDF and Word files into Word documents. The constructor sends .pdf files to PdfToWord,
 * and .doc, .docx, .rtf and .wps files to DocToWord, which first renders the file to a temporary
 * PDF through ToPdf and then converts that PDF. PdfToWord rebuilds the document page by page in
 * flow mode and appends each page to one Words document. If anything there throws, PdfToWord2
 * converts all selected pages at once in text-box mode. Results are 1 for success and 0 for
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Aspose.Words;
using Aspose.Pdf;
using Aspose.Slides;
using Aspose.Slides.Export;

namespace AsposeTools
{
    /// <summary>
    /// 各类格式文件直接转Word，目前支持pdf转word格式；doc文件先转成pdf再转word格式
    /// </summary>
    internal class ToWord
    {

        /// <summary>
        /// Left at 0 for a missing source or an extension that neither branch handles.
        /// </summary>
        public int intResult;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="files"></param>
        /// <param name="outFile"></param>
        /// <param name="pageRange"></param>
        public ToWord(string files, string outFile, string pageRange, string filePwd)
        {
            if (!File.Exists(files))
            {
                Console.WriteLine("源文件不存在！");
                Util.LogDebug("源文件不存在！");
                return;
            }

            string extend = Path.GetExtension(files).ToLower();
            //PDF文件
            if (extend == ".pdf")
            {
                if (intResult == 0)
                {
                    Util.LogDebug("Start PdfToWord！");
                    intResult = PdfToWord(files, outFile, pageRange, filePwd);
                }
            }
            //Word文件
            if (extend == ".doc" || extend == ".docx" || extend == ".rtf" || extend == ".wps")
            {
                intResult = DocToWord(files, outFile, pageRange);

            }
        }

        /// <summary>
        /// Doc文件转Word文件
        /// </summary>
        /// <param name="files"></param>
        /// <param name="outFile"></param>
        /// <param name="pageRange"></param>
        /// <returns></returns>
        public int DocToWord(string files, string outFile, string pageRange)
        {
            try
            {
                // pageRange goes to the PDF step. The second step gets an empty range, which
                // ParsePage turns into null, so every page of the temp PDF is converted.
                string temp = Path.Combine(System.Environment.GetEnvironmentVariable("TEMP"), string.Format("temp{0:N}.pdf", Guid.NewGuid()));
                int docToPdf = new ToPdf(files, temp, pageRange).intResult;
                if (docToPdf != 1)
                {
                    return 0;
                }
                int result = PdfToWord(temp, outFile, "", null);
                // The temp file is deleted only after PdfToWord returns; the GUID in its name
                // keeps concurrent calls from sharing it.
                File.Delete(temp);
                return result;
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("转换失败：{0}{1}", e.Message, e.StackTrace));
                return 0;
            }
        }
        /// <summary>
        /// PDF转Word附件，可以直接转化Word格式
        /// </summary>
        /// <param name="files"></param>
        /// <param name="outFile"></param>
        /// <param name="pageRange"></param>
        /// <returns></returns>
        public int PdfToWord(string files, string outFile, string pageRange, string filePwd)
        {
            try
            {

                // A null or empty password is passed to Aspose.Pdf as an empty string.
                Aspose.Pdf.Document doc = new Aspose.Pdf.Document(files, string.IsNullOrEmpty(filePwd) ? "" : filePwd);
                List<int> listPage = Util.ParsePage(pageRange, doc.Pages.Count, files, filePwd);
                if (listPage == null || listPage.Count < 1)
                {
                    listPage = new List<int>();
                    for (int i = 1; i <= doc.Pages.Count; i++)
                    {
                        listPage.Add(i);
                    }
                }
                DocSaveOptions options = new DocSaveOptions();
                options.Format = DocSaveOptions.DocFormat.DocX;
                options.RecognizeBullets = false;
                options.AddReturnToLineEnd = true;
                options.TryMergeAdjacentSameBackgroundImages = false;
                options.Mode = DocSaveOptions.RecognitionMode.Flow;
                options.ImageResolutionX = 300;
                options.ImageResolutionY = 300;

                Aspose.Words.Document wordDocument = new Aspose.Words.Document();
                // A new Words document starts with a default section. Removing all child nodes
                // makes the first appended page the start of the output.
                foreach (Aspose.Words.Node node in wordDocument.ChildNodes)
                {
                    node.Remove();
                }
                Aspose.Pdf.Document tempDoc = new Aspose.Pdf.Document();
                foreach (int page in listPage)
                {
                    // Clearing tempDoc on each pass means every DOCX conversion holds exactly one
                    // source page.
                    tempDoc.Pages.Delete();
                    Page entity = doc.Pages[page];

                    tempDoc.Pages.Add(entity);
                    MemoryStream msTemp = new MemoryStream();
                    tempDoc.Save(msTemp, options);
                    tempDoc.FreeMemory();
                    msTemp.Position = 0;

                    Aspose.Words.Document docTemp = new Aspose.Words.Document(msTemp);
                    // KeepSourceFormatting keeps each page's styles as the conversion produced
                    // them, rather than mapping them onto the target's styles.
                    wordDocument.AppendDocument(docTemp, ImportFormatMode.KeepSourceFormatting);
                    msTemp.Close();
                    msTemp.Dispose();
                    entity.FreeMemory();
                    System.GC.Collect();
                    System.GC.SuppressFinalize(this);
                }
                using (FileStream fsTemp = new FileStream(outFile, FileMode.Create, FileAccess.ReadWrite))
                {
                    // The output format follows the lower-cased extension: .doc and .wps get the
                    // binary Doc format, and anything else gets DOCX.
                    if (outFile.ToLower().EndsWith(".doc") || outFile.ToLower().EndsWith(".wps"))
                    {
                        wordDocument.Save(fsTemp, Aspose.Words.SaveFormat.Doc);
                    }
                    else
                    {
                        wordDocument.Save(fsTemp, Aspose.Words.SaveFormat.Docx);
                    }
                    fsTemp.Flush();
                    fsTemp.Close();
                    fsTemp.Dispose();
                }

                doc.FreeMemory();
                doc.Dispose();
                tempDoc.FreeMemory();
                tempDoc.Dispose();
                return 1;
            }
            catch (Exception)
            {
                // Any exception in the page-by-page path sends the whole job to PdfToWord2, which
                // reopens the file and parses the range again from scratch.
                return PdfToWord2(files, outFile, pageRange, filePwd);
            }
        }

        /// <summary>
        /// PDF转Word附件，按文本框模式识别。
        /// </summary>
        /// <param name="files"></param>
        /// <param name="outFile"></param>
        /// <param name="pageRange"></param>
        /// <returns></returns>
        public int PdfToWord2(string files, string outFile, string pageRange, string filePwd)
        {
            try
            {
                Aspose.Pdf.Document doc = new Aspose.Pdf.Document(files, string.IsNullOrEmpty(filePwd) ? "" : filePwd);
                List<int> listPage = Util.ParsePage(pageRange, doc.Pages.Count, files, filePwd);
                if (listPage == null || listPage.Count < 1)
                {
                    listPage = new List<int>();
                    for (int i = 1; i <= doc.Pages.Count; i++)
                    {
                        listPage.Add(i);
                    }
                }

                DocSaveOptions options = new DocSaveOptions();
                options.Format = DocSaveOptions.DocFormat.DocX;
                options.RecognizeBullets = false;
                options.AddReturnToLineEnd = true;
                options.TryMergeAdjacentSameBackgroundImages = false;
                // Text-box recognition is the only option that differs from PdfToWord's settings.
                options.Mode = DocSaveOptions.RecognitionMode.Textbox;
                options.ImageResolutionX = 300;
                options.ImageResolutionY = 300;

                Aspose.Pdf.Document tempDoc = new Aspose.Pdf.Document();
                tempDoc.Pages.Delete();
                foreach (int page in listPage)
                {
                    tempDoc.Pages.Add(doc.Pages[page]);
                }
                // Saving straight to outFile with Format set to DocX writes DOCX whatever
                // extension outFile has.
                tempDoc.Save(outFile, options);
                tempDoc.FreeMemory();
                tempDoc.Dispose();

                doc.FreeMemory();
                doc.Dispose();
                return 1;
            }
            catch (Exception e)
            {
                Util.LogDebug(string.Format("转换失败：{0}{1}", e.Message, e.StackTrace));
                Console.WriteLine(string.Format("转换失败：{0}{1}", e.Message, e.StackTrace));
                // This is the last fallback, so its 0 is what the constructor stores.
                return 0;
            }

        }
    }
}
