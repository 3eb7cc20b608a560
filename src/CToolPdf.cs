/*
 * Performs PDF tasks with Aspose.Pdf: checking and changing encryption, compressing with an
 * optional watermark, extracting text, merging and splitting. Sources are opened with the given
 * password, or an empty string when it is null or empty, and page selections come from
 * Util.ParsePage; where a null or empty selection is handled, it means every page, numbered from
 * 1. Compress first optimises the whole document and, only if that attempt fails, falls back to a
 * per-page route that writes each page to a temporary folder and rebuilds the output through
 * Merge. Most methods return 1 for success and 0 for failure, printing the exception; the compress
 * routes return 2 when the output is not smaller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Aspose.Pdf;
using System.Drawing;
using Aspose.Pdf.Devices;
using Aspose.Pdf.Text;
using System.Diagnostics;
using Aspose.Pdf.Facades;
using Aspose.Pdf.Optimization;
using AsposeTools;

class CToolPdf
{
    /// <summary>
    /// The answer is printed, 1 for encrypted and 0 otherwise; the return value only says whether
    /// the check ran (1) or threw (0).
    /// </summary>
    public static int IsPDFPasswordProtected(string FileName)
    {
        try
        {
            //初始化 pdf 文件的信息
            PdfFileInfo pdfFileInfo = new PdfFileInfo(FileName);
            int intResult = 0;
            if (pdfFileInfo.IsEncrypted)
            { intResult = 1; }
            Console.WriteLine(string.Format("{0}", intResult));
            return 1;
        }
        catch (Exception e)
        {
            Console.WriteLine(string.Format("判断是否有加密失败：{0}{1}", e.Message, e.StackTrace));
        }
        return 0;
    }

    /// <summary>
    /// Success means that opening the file with the password and decrypting it did not throw; a
    /// wrong password ends in the catch and returns 0, while success prints "1".
    /// </summary>
    public static int CheckPdfPwd(string pdfFile, string filePwd)
    {
        if (!File.Exists(pdfFile))
        {
            Console.WriteLine(string.Format("源文件不存在！"));
            return 0;
        }

        try
        {
            Document doc = new Document(pdfFile, string.IsNullOrEmpty(filePwd) ? "" : filePwd);
            doc.Decrypt();
            doc.FreeMemory();
            doc.Dispose();
            Console.WriteLine(string.Format("1"));
            return 1;
        }
        catch (Exception e)
        {
            Console.WriteLine(string.Format("检测密码失败：{0}{1}", e.Message, e.StackTrace));
        }
        return 0;
    }

    /// <summary>
    /// The fallback runs only when Compress1 returns 0 (missing source or exception); a result of 2
    /// (output not smaller) is returned as is, without trying Compress2.
    /// </summary>
    public static int Compress(string pdfFile, string outFile, int Quality, string filePwd, string waterTxt, int waterPageNum)
    {
        //先使用优化方式压缩
        int intresult = Compress1(pdfFile, outFile, Quality, filePwd, waterTxt, waterPageNum);
        GC.Collect();
        if (intresult == 0)
        {
            //压缩失败则使用第二种方式
            intresult = Compress2(pdfFile, outFile, Quality, filePwd, waterTxt, waterPageNum);
        }
        return intresult;
    }

    public static int Compress1(string pdfFile, string outFile, int Quality, string filePwd, string waterTxt, int waterPageNum)
    {
        if (!System.IO.File.Exists(pdfFile))
        {
            Console.WriteLine(string.Format("源文件不存在！"));
            return 0;
        }
        try
        {
            //搞水印
            
            Document doc = new Document(pdfFile, string.IsNullOrEmpty(filePwd) ? "" : filePwd);
            TextStamp textStamp = null;
            // A watermark is added only when there is text and waterPageNum is positive, and pages
            // 1 to waterPageNum are stamped.
            if (!string.IsNullOrEmpty(waterTxt) && waterPageNum > 0)
            {
                // Blue Helvetica text on a transparent background with Identity-H encoding, at
                // half opacity, turned 45 degrees and centred on the page.
                textStamp = new TextStamp(new FormattedText(waterTxt, System.Drawing.Color.Blue, System.Drawing.Color.Transparent, Aspose.Pdf.Facades.FontStyle.Helvetica, Aspose.Pdf.Facades.EncodingType.Identity_h, true, 50));
                textStamp.Opacity = 0.5;
                textStamp.RotateAngle = 45;
                textStamp.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Center;
                textStamp.VerticalAlignment = Aspose.Pdf.VerticalAlignment.Center;
                // Any page whose stamping throws is skipped, and the continue also skips the
                // GC.Collect after that page.
                for (int j = 1; j <= waterPageNum; j++)
                {
                    try
                    {
                        doc.Pages[j].AddStamp(textStamp);
                    }
                    catch
                    { continue; }
                    GC.Collect();
                }
            }

            GC.Collect();

            //优化文档并导出
            OptimizationOptions OO = new OptimizationOptions();
            OO.LinkDuplcateStreams = true;
            OO.RemoveUnusedObjects = true;
            OO.RemoveUnusedStreams = true;
            OO.AllowReusePageContent = true;
            OO.UnembedFonts = false;
            OO.ImageCompressionOptions.CompressImages = true;
            OO.ImageCompressionOptions.ImageQuality = Quality;
            doc.OptimizeResources(OO);
            doc.Save(outFile);
            doc.FreeMemory();
            doc.Dispose();
            
            FileInfo fSrc = new FileInfo(pdfFile);
            FileInfo fNew = new FileInfo(outFile);
            // Only a smaller output counts: for example, a 1,000,000-byte source that yields
            // 1,050,000 bytes has its output deleted and returns 2.
            if (fNew.Length < fSrc.Length)
            {
                return 1;
            }
            File.Delete(outFile);
            Console.WriteLine("无法压缩，请改变压缩质量。");
            return 2;
        }
        catch (Exception e)
        {
            Console.WriteLine(string.Format("压缩失败1：{0}{1}", e.Message, e.StackTrace));
        }
        return 0;
    }
    
    public static int Compress2(string pdfFile, string outFile, int Quality, string filePwd, string waterTxt, int waterPageNum)
    {
        if (!System.IO.File.Exists(pdfFile))
        {
            Console.WriteLine(string.Format("源文件不存在！"));
            return 0;
        }

        //定义中间文件目录
        string dir = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), string.Format("{0:N}", Guid.NewGuid()));
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
        List<string> fileList = new List<string>();
        int intResult = 0;

        try
        {
            Document doc = new Document(pdfFile, string.IsNullOrEmpty(filePwd) ? "" : filePwd);
            OptimizationOptions OO = new OptimizationOptions();
            OO.LinkDuplcateStreams = true;
            OO.RemoveUnusedObjects = true;
            OO.RemoveUnusedStreams = true;
            OO.AllowReusePageContent = true;
            OO.UnembedFonts = false;
            OO.ImageCompressionOptions.CompressImages = true;
            OO.ImageCompressionOptions.ImageQuality = Quality;

            TextStamp textStamp = null;
            if (!string.IsNullOrEmpty(waterTxt) && waterPageNum > 0)
            {
                textStamp = new TextStamp(new FormattedText(waterTxt, System.Drawing.Color.Blue, System.Drawing.Color.Transparent, Aspose.Pdf.Facades.FontStyle.Helvetica, Aspose.Pdf.Facades.EncodingType.Identity_h, true, 50));
                textStamp.Opacity = 0.5;
                textStamp.RotateAngle = 45;
                textStamp.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Center;
                textStamp.VerticalAlignment = Aspose.Pdf.VerticalAlignment.Center;
            }
            // The loop runs to the real page count, and stamping is limited to pages with j <=
            // waterPageNum.
            for (int j = 1; j <= doc.Pages.Count; j++)
            {
                if (textStamp != null && j <= waterPageNum)
                {
                    doc.Pages[j].AddStamp(textStamp);
                }
                //提取第j页
                Document doc1 = new Document();
                doc1.Pages.Add(doc.Pages[j]);
                string fTmp = string.Format("{0}\\{1}.pdf", dir, j);
                doc1.Save(fTmp);
                fileList.Add(fTmp);
                doc1.FreeMemory();
                doc1.Dispose();

                //优化压缩第j页
                Document doc2 = new Document(fTmp);
                doc2.OptimizeResources(OO);
                doc2.Save(fTmp);
                doc2.FreeMemory();
                doc2.Dispose();
                GC.Collect();
            }
            GC.Collect();
            doc.FreeMemory();
            doc.Dispose();

            //合并PDF
            int ret1 = Merge(outFile, fileList);
            // If Merge fails, intResult stays 0 and only Merge's own message is printed.
            if (ret1 == 1)
            {
                FileInfo fSrc = new FileInfo(pdfFile);
                FileInfo fNew = new FileInfo(outFile);
                if (fNew.Length < fSrc.Length)
                {
                    intResult = 1;
                }
                else
                {
                    File.Delete(outFile);
                    Console.WriteLine("无法压缩，请改变压缩质量。");
                    intResult = 2;
                }
            }
            
        }
        catch (Exception e)
        {
            Console.WriteLine(string.Format("压缩失败2：{0}{1}", e.Message, e.StackTrace));
            intResult = 0;
        }

        // Cleanup runs after both success and failure; if deleting fails, a message is printed and
        // the status already worked out is still returned.
        try
        {
            foreach(var ft in fileList)
            {
                File.Delete(ft);
            }
            Directory.Delete(dir, true);
        }
        catch (Exception e)
        {
            Console.WriteLine(string.Format("删除临时文件失败：{0}", e.Message));
        }
        
        return intResult;
    }
     
    public static int Decode(string pdfFile, string outFile, string filePwd)
    {
        if (!System.IO.File.Exists(pdfFile))
        {
            Console.WriteLine(string.Format("源文件不存在！"));
            return 0;
        }
        try
        {
            // The decrypted document is written to outFile; the source file is not changed.
            Document doc = new Document(pdfFile, string.IsNullOrEmpty(filePwd) ? "" : filePwd);
            doc.Decrypt();
            doc.Save(outFile);
            doc.FreeMemory();
            doc.Dispose();
            return 1;
        }
        catch (System.Exception e)
        {
            Console.WriteLine(string.Format("解密失败：{0}{1}", e.Message, e.StackTrace));
        }
        return 0;
    }

    public static  int Encrypt(string pdfFile, string outFile, string filePwd)
    {
        if (!System.IO.File.Exists(pdfFile))
        {
            Console.WriteLine(string.Format("源文件不存在！"));
            return 0;
        }
        try
        {
            // The same filePwd opens the source and then becomes both the user and the owner
            // password, with every privilege forbidden and AES-128 encryption.
            Document doc = new Document(pdfFile, string.IsNullOrEmpty(filePwd) ? "" : filePwd);
            DocumentPrivilege DP = DocumentPrivilege.ForbidAll;
            doc.Encrypt(filePwd, filePwd, DP, CryptoAlgorithm.AESx128, false);
            doc.Save(outFile);
            doc.FreeMemory();
            doc.Dispose();
            return 1;
        }
        catch (System.Exception e)
        {
            Console.WriteLine(string.Format("加密失败：{0}{1}", e.Message, e.StackTrace));
        }
        return 0;
    }

    public static int PdfToTxt(string pdfFile, string pageRange, string pwd, string outFile)
    {
        try
        {
            Document doc = new Document(pdfFile, string.IsNullOrEmpty(pwd) ? "" : pwd);
            // The writer is created before the page range is parsed, so outFile is created or
            // truncated even if a later step throws.
            System.IO.StreamWriter sw = new System.IO.StreamWriter(outFile);
            List<int> pageids = Util.ParsePage(pageRange, doc.Pages.Count, pdfFile, pwd);
            if (null == pageids || pageids.Count < 1)
            {
                //默认所有页面
                pageids = new List<int>();
                for (int i = 1; i <= doc.Pages.Count; i++)
                {
                    pageids.Add(i);
                }
            }
            // Pages are written in the order pageids lists them, each page's text followed by a
            // line break.
            foreach (int i in pageids)
            {
                TextAbsorber text = new TextAbsorber();
                doc.Pages[i].Accept(text);
                string extractText = text.Text;
                sw.WriteLine(extractText);//写入文件
            }
            sw.Close();
            sw.Dispose();
            doc.FreeMemory();
            return 1;
        }
        catch (System.Exception e)
        {
            Console.WriteLine(string.Format("PdfToTxt 失败：{0}{1}", e.Message, e.StackTrace));
        }
        return 0;
    }


    /// <summary>
    /// PDF合并至PDF
    /// </summary>
    /// <returns></returns>
    public static int MergeToPdf(string pdfFile, string pageRange, string pwd, string outFile)
    {
        bool isExist = false;
        if (File.Exists(outFile))
        {
            isExist = true;
        }
        try
        {
            // The password is passed as given, without the null-to-empty substitution used
            // elsewhere, and the pages are taken exactly as ParsePage returns them.
            Document doc = new Document(pdfFile, pwd);
            List<int> pageids = Util.ParsePage(pageRange, doc.Pages.Count, pdfFile, pwd);

            //指定导出路径存在PDF时，往后添加；否则新建PDF
            if (isExist)
            {
                Document docExist = new Document(outFile);
                foreach (int pid in pageids)
                {
                    docExist.Pages.Add(doc.Pages[pid]);
                }
                docExist.Save(outFile);
                docExist.FreeMemory();
                docExist.Dispose();
            }
            else
            {
                Document doctonew = new Document();
                foreach (int pid in pageids)
                {
                    doctonew.Pages.Add(doc.Pages[pid]);
                }
                doctonew.Save(outFile);
                doctonew.FreeMemory();
                doctonew.Dispose();
            }

            return 1;
        }
        catch (System.Exception e)
        {
            Console.WriteLine(string.Format("MergeToPdf 失败：{0}{1}", e.Message, e.StackTrace));
            return 0;
        }
    }

    /// <summary>
    /// PDF合并至PDF
    /// </summary>
    /// <returns></returns>
    public static int Merge(string outFile, List<string> fileList)
    {
        try
        {
            Document doctonew = new Document();
            List<Document> docs = new List<Document>();
            foreach (string filePath in fileList)
            {
                string[] items = filePath.Split('|');
                string pdfFile = items[0];
                string pwd = items.Length > 1 ? items[1] : "";
                Document doc = new Document(pdfFile, string.IsNullOrEmpty(pwd) ? "" : pwd);
                // Source documents are kept in this list and disposed only after the merged file
                // is saved, so the pages copied from them are still backed by open documents when
                // the output is written.
                docs.Add(doc);

                // ParsePage receives an empty password even when the entry supplied one.
                List<int> pageids = Util.ParsePage((items.Length > 2 ? items[2] : ""), doc.Pages.Count, pdfFile, "");

                //先找到所在页码，如果为空则全转
                if (null == pageids || pageids.Count < 1)
                {
                    //全转
                    pageids = new List<int>();
                    for (int i = 1; i <= doc.Pages.Count; i++)
                    {
                        pageids.Add(i);
                    }
                }

                foreach (int pid in pageids)
                {
                    doctonew.Pages.Add(doc.Pages[pid]);
                }
            }
            doctonew.Save(outFile);
            doctonew.FreeMemory();
            doctonew.Dispose();
            foreach (Document doc in docs)
            {
                doc.Dispose();
            }
            return 1;
        }
        catch (System.Exception e)
        {
            Console.WriteLine(string.Format("转换失败：{0}{1}", e.Message, e.StackTrace));
        }
        return 0;
    }

    
    /// <summary>
    /// Works on a document that is already open; the caller still owns pdfDoc and disposes it
    /// afterwards.
    /// </summary>
    public static void Split(Document pdfDoc, string outFile, string pageRange, string inFiles, string filePwd)
    {
        //提取页面
        List<int> pageids = Util.ParsePage(pageRange, pdfDoc.Pages.Count, inFiles, filePwd);
        if (null == pageids || pageids.Count < 1)
        {
            //全转
            pageids = new List<int>();
            for (int i = 1; i <= pdfDoc.Pages.Count; i++)
            {
                pageids.Add(i);
            }
        }
        Document doctonew = new Document();
        foreach (int pid in pageids)
        {
            doctonew.Pages.Add(pdfDoc.Pages[pid]);
        }
        doctonew.Save(outFile);
        doctonew.FreeMemory();
        doctonew.Dispose();
    }

    /// <summary>
    /// PDF拆分
    /// </summary>
    /// <returns></returns>
    public static int Split(string pdfFile, string outFile, string pageRange, string filePwd)
    {
        if (!System.IO.File.Exists(pdfFile))
        {
            Console.WriteLine(string.Format("源文件不存在！"));
            return 0;
        }
        try
        {
            Document pdfDoc = new Document(pdfFile, string.IsNullOrEmpty(filePwd) ? "" : filePwd);
            Split(pdfDoc, outFile, pageRange, pdfFile, filePwd);
            pdfDoc.FreeMemory();
            pdfDoc.Dispose();
            return 1;
        }
        catch (System.Exception e)
        {
            Console.WriteLine(string.Format("转换失败：{0}{1}", e.Message, e.StackTrace));
        }
        return 0;
    }
}
