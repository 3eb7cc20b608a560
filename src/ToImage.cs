/*
 * Renders chosen PDF pages to image files, one file per page, named by page number inside an
 * output folder. The constructor checks that the source exists, replaces a too-low resolution and
 * converts only .pdf sources, storing PdfToImage's status in intResult. PdfToImage picks an
 * Aspose.Pdf rendering device from SaveExt and runs it on each selected page.
 */
using Aspose.Pdf;
using Aspose.Pdf.Devices;
using System;
using System.Collections.Generic;
using System.IO;
using AsposeTools;

class ToImage
{
    /// <summary>
    /// 入口函数
    /// </summary>
    public int intResult = 0;
    public ToImage(string files, string outPath, string SaveExt,string pageRange, string filePwd, int resolu)
    {
        if (!System.IO.File.Exists(files))
        {
            Console.WriteLine(string.Format("源文件不存在！"));
            return;
        }

        // A resolution below 50 becomes 300: 30 gives 300, and 72 is kept.
        if (resolu < 50)
            resolu = 300;

        string ext = Path.GetExtension(files).ToLower();
        if (ext == ".pdf")
        {
            intResult = PdfToImage(files, outPath, SaveExt, pageRange, filePwd, resolu);
        }
    }

    /// <summary>
    /// pdf转换为图片
    /// </summary>
    /// <returns></returns>
    public int PdfToImage(string files, string outPath, string SaveExt, string pageRange, string filePwd, int resolu)
    {
        try
        {
            Document pdfDoc = new Document(files, string.IsNullOrEmpty(filePwd) ? "" : filePwd);
            List<int> pageids = Util.ParsePage(pageRange, pdfDoc.Pages.Count, files, filePwd);
            if (null == pageids || pageids.Count < 1)
            {
                //全转
                pageids = new List<int>();
                for (int i = 1; i <= pdfDoc.Pages.Count; i++)
                {
                    pageids.Add(i);
                }
            }
            // A trailing backslash is added so the page number can be appended directly: "out"
            // with page 3 as png gives "out\3.png".
            if (!outPath.EndsWith("\\"))
            {
                outPath += "\\";
            }
            if (!Directory.Exists(outPath))
            {
                Directory.CreateDirectory(outPath);
            }

            Resolution resolution = new Resolution(resolu);
            foreach (int i in pageids)
            {
                //指定输出路径，页码
                string file = string.Format("{0}{1}", outPath, i);
                string fileSave = "";
                // SaveExt is compared without case and without a dot, so "PNG" matches but ".png"
                // does not; an unknown value returns 0 on the first page, before any file is
                // written.
                if (SaveExt.ToLower() == "bmp")
                {
                    fileSave = file + ".bmp";
                    var bmpDevice = new BmpDevice(resolution);
                    bmpDevice.Process(pdfDoc.Pages[i], fileSave);
                }
                else if (SaveExt.ToLower() == "jpg")
                {
                    fileSave = file + ".jpg";
                    // JPEG output uses quality 100.
                    var jpgDevice = new JpegDevice(resolution, 100);
                    jpgDevice.Process(pdfDoc.Pages[i], fileSave);
                }
                else if (SaveExt.ToLower() == "png")
                {
                    fileSave = file + ".png";
                    var pngDevice = new PngDevice(resolution);
                    pngDevice.Process(pdfDoc.Pages[i], fileSave);
                }
                else if (SaveExt.ToLower() == "gif")
                {
                    fileSave = file + ".gif";
                    var gifDevice = new GifDevice(resolution);
                    gifDevice.Process(pdfDoc.Pages[i], fileSave);
                }
                else if (SaveExt.ToLower() == "emf")
                {
                    fileSave = file + ".emf";
                    var emfDevice = new EmfDevice(resolution);
                    emfDevice.Process(pdfDoc.Pages[i], fileSave);
                }
                else
                {
                    return 0;
                }
            }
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

}
