/*
 * Console entry point that first applies one license to every Aspose library it uses. It then
 * picks a command from the lowercased first argument and hands the remaining arguments to the
 * matching tool class or constructor. The tool's integer result becomes the exit code: 1 maps to
 * 0, and every other value maps to -1. The one exception is a compress result of 2, which is
 * returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace AsposeTools
{
    class Program
    {
        #region 加载证书
        /// <summary>
        /// Decodes a single base64 license and applies it to the Pdf, Words, Cells, Slides and CAD
        /// libraries. Any failure, such as an invalid base64 string, is only printed, so Main goes
        /// on running unlicensed.
        /// </summary>
        public static void License()
        {
            try
            {
                string tmpLicense = CIniFile.ReadLicense();

                // The shared memory map is consulted only when the INI value is exactly empty. A
                // null value is not caught by this check, and it ends in the catch below instead.
                if (tmpLicense == "")
                {
                    tmpLicense = CShareMapFile.GetLicense();
                }

                // 加载证书
                Stream stream = new MemoryStream(Convert.FromBase64String(tmpLicense));
                // All five products read the same in-memory bytes. Each SetLicense leaves the
                // stream at the end of what it read, so the position is rewound before every later
                // call.
                new Aspose.Pdf.License().SetLicense(stream);
                stream.Position = 0;  // 重置流的位置
                new Aspose.Words.License().SetLicense(stream);
                stream.Position = 0;  // 重置流的位置
                new Aspose.Cells.License().SetLicense(stream);
                stream.Position = 0;  // 重置流的位置
                new Aspose.Slides.License().SetLicense(stream);
                stream.Position = 0;  // 重置流的位置
                new Aspose.CAD.License().SetLicense(stream);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"加载证书失败：{ex.Message}{ex.StackTrace}");
            }
        }
        #endregion

        /// <summary>
        /// Returns 0 on success and -1 on any failure or bad arguments. The compress command can
        /// also return 2.
        /// </summary>
        public static int Main(string[] args)
        {
            // 加载证书
            License();
           

            // 参数错误：-1
            // 出错时返回：-1
            int result = -1;

            // With fewer than two arguments no command runs, and the process exits with -1.
            if (args.Length > 1)
            {
                // Each branch also checks the argument count. A known command with too few
                // arguments falls through the other branches to the final error message.
                string flag = args[0].ToLower();

                // 获取文档总页数 -🌹
                // GetPageCount files filePwd, 获取文档总页数
                if (args.Length > 2 && flag == "pagecount")
                {
                    result = CToolPage.GetPageCount(args[1], args[2], true);
                }
                // 判断pdf文件 是否加密码 -🌹
                // IsPDFPasswordProtected files
                else if (args.Length > 1 && flag == "ispdfprotected")
                {
                    result = CToolPdf.IsPDFPasswordProtected(args[1]);
                }
                // 校验密码 -🌹
                // CheckPdfPwd files pwd
                else if (args.Length > 2 && flag == "checkpdfpwd")
                {
                    result = CToolPdf.CheckPdfPwd(args[1], args[2]);
                }
                // 文件转为 word -🌹
                // FileToWord files outFile pageRange filePwd
                else if (args.Length > 4 && flag == "file2word")
                {
                    // The conversion runs inside the constructor, and its outcome is read back
                    // from intResult.
                    ToWord toWord = new ToWord(args[1], args[2], args[3], args[4]);
                    result = toWord.intResult;
                }
                // pdf 转 txt
                else if (args.Length > 4 && flag == "pdf2txt")
                {
                    // The arguments are reordered here: args[2] from the command line is passed as
                    // the last parameter.
                    result = CToolPdf.PdfToTxt(args[1], args[3], args[4], args[2]);
                }
 
                // 文件转为 图片 -🌹
                else if (args.Length > 5 && flag == "file2image")
                {
                    // The arguments are not passed in command-line order: args[5] comes third,
                    // then args[3] and args[4], with the constant 300 last.
                    ToImage toImage = new ToImage(args[1], args[2], args[5], args[3], args[4], 300);
                    result = toImage.intResult;
                }
                // 文件转为 PDF
                else if (args.Length > 3 && flag == "file2pdf")
                {
                    ToPdf toPdf = new ToPdf(args[1], args[2], args[3]);
                    result = toPdf.intResult;
                }
                // txt 转 pdf
                else if (args.Length > 2 && flag == "txt2pdf")
                {
                    result = ToPdf.txtToPdf(args[1], args[2]);
                }
                // 文件转为 Excel -🌹
                else if (args.Length > 4 && flag == "file2excel")
                {
                    ToExcel toExcel = new ToExcel(args[1], args[2], args[3], args[4]);
                    result = toExcel.intResult;
                }
                // 文件转为 ppt -🌹
                else if (args.Length > 4 && flag == "file2ppt")
                {
                    ToPpt toPpt = new ToPpt(args[1], args[2], args[3], args[4]);
                    result = toPpt.intResult;
                }
                // 图片添加到PDF中 
                else if (args.Length > 2 && flag == "imageaddtopdf")
                {                   
                    result = ToPdf.ImageAddToPdf(args[1], args[2]);
                }
                // 图片转为 pdf
                else if (args.Length > 2 && flag == "image2pdf")
                {                   
                    // A single image is wrapped in a one-item list so it can share the list-based
                    // ImageToPdf.
                    List<string> filesList = new List<string>();
                    filesList.Add(args[2]);
                    result = ToPdf.ImageToPdf(args[1], filesList);
                }
                // 图片转为 pdf
                else if (args.Length > 2 && flag == "imagelist2pdf")
                {                   
                    List<string> filesList = new List<string>();
                    // Every argument from index 2 onward is collected. For example, "imagelist2pdf
                    // out.pdf a.png b.png" calls ImageToPdf("out.pdf", [a.png, b.png]).
                    for (int i = 2; i < args.Length; i++)
                    {
                        filesList.Add (args[i]);
                    }
                    result = ToPdf.ImageToPdf(args[1], filesList);
                }
                // pdf 分割 -🌹
                //  Split srcPath destPath pageRange password
                else if (args.Length > 4 && flag == "pdfsplit")
                {
                    result = CToolPdf.Split(args[1], args[2], args[3], args[4]);
                }
                // pdf 解密 -🌹
                // Decode srcPath destPath  password
                else if (args.Length > 3 && flag == "pdfdecode")
                {
                    result = CToolPdf.Decode(args[1], args[2], args[3]);
                }
                // pdf 加密 -🌹
                // Encrypt srcPath destPath  password
                else if (args.Length > 3 && flag == "pdfencrypt")
                {
                    result = CToolPdf.Encrypt(args[1], args[2], args[3]);
                }
                // 合并为 pdf -🌹
                else if (args.Length > 4 && flag == "mergetopdf")
                {
                    result = CToolPdf.MergeToPdf(args[1], args[2], args[3], args[4]);
                }
                // pdf 合并
                else if (args.Length > 2 && flag == "pdfmerge")
                {                   
                    List<string> filesList = new List<string>();
                    for (int i = 2; i < args.Length; i++)
                    {
                        filesList.Add (args[i]);
                    }
                    result = CToolPdf.Merge(args[1], filesList);
                }
                // pdf 压缩-🌹
                // Compress pdf  srcPath destPath
                else if (args.Length > 3 && flag == "pdfcompress")
                {                    
                    // The trailing arguments are optional. For example, "pdfcompress a.pdf b.pdf
                    // 3" calls Compress("a.pdf", "b.pdf", 3, null, null, 0).
                    result = CToolPdf.Compress(args[1], args[2], int.Parse(args[3]), args.Length > 4 ? args[4] : null, args.Length > 5 ? args[5] : null, args.Length > 6 ? int.Parse(args[6]) : 0);
                    // A result of 2 is returned directly, bypassing the 1-to-0 mapping at the end,
                    // which would otherwise turn it into -1.
                    if (result == 2)
                    {
                        return 2;
                    }
                }
                // cad 导出为 pdf-🌹
                else if (flag == "cad2pdf")
                {
                    // args[4] is parsed as an integer and then converted to a boolean, so "0"
                    // gives false and any other number, such as "1", gives true.
                    result = CToolCAD.CadExportToPdf(args[1], args[2], int.Parse(args[3]), Convert.ToBoolean(int.Parse(args[4])), int.Parse(args[5]), int.Parse(args[6]));
                }
                // cad 格式转换-🌹
                // cadformat srcPath destPath
                else if (flag == "cadformat")
                {
                    result = CToolCAD.CadFormatConversion(args[1], args[2]);
                }
                else if (flag == "cad2image")
                {
                    // Same argument layout as cad2pdf: args[4] "0" gives false and any other
                    // number gives true.
                    result = CToolCAD.Cad2Image(args[1], args[2],int.Parse(args[3]), Convert.ToBoolean(int.Parse(args[4])), int.Parse(args[5]), int.Parse(args[6]));
                }
                else
                {
                    // An unrecognized command leaves result at -1.
                    Console.WriteLine("参数错误");
                }
            }

            // Only a tool result of exactly 1 counts as success. For example, a result of 0
            // becomes exit code -1.
            return result == 1 ? 0 : -1;
            
        }
    }
}
