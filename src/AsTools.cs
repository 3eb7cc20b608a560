/*
 * Exposes the conversion entry points to COM clients. A caller first passes license text to
 * SetLicense, which only stores it. FileToWord and FileToPdf call License on every request, which
 * registers that text with the PDF, Words, Cells, Slides and CAD libraries. They return -1 if that
 * fails, and otherwise the result code of a ToWord or ToPdf object built for the request.
 * GetPageCount hands its arguments to CToolPage without loading the license first.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using Aspose.Words;
using Aspose.Pdf;
using Aspose.Cells;
using Aspose.Words.Saving;
using Aspose.Slides;
using Aspose.CAD;


namespace AsposeTools
{
    /// <summary>
    /// aspose文件格式转换类
    /// </summary>
    [Guid("bf713a14-1849-422b-92d3-531f86c80c35")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IAsposeLibEvents))]
    public class CAsTools : IAsposeLib
    {
        /// <summary>
        /// Raw license text kept between calls. License reads it on every conversion, so it must be
        /// set before any conversion or License fails.
        /// </summary>
        public string m_strLicense;
        /// <summary>
        /// 设置证书
        /// </summary>
        /// <param name="strLicense"></param>
        /// <returns></returns>
        public int SetLicense(string strLicense)
        {
            m_strLicense = strLicense;

            // Always returns 0 because nothing is checked here, so a bad license only shows up
            // when License runs.
            return 0;
        }
        /// <summary>
        /// 加载证书
        /// </summary>
        /// <returns></returns>
        public bool License()
        {
            try
            {
                // If SetLicense was never called the field is null, Encoding.GetBytes throws
                // ArgumentNullException, and the catch below turns that into false.
                MemoryStream ms = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(m_strLicense));

                Aspose.Pdf.License pdfLicense = new Aspose.Pdf.License();
                pdfLicense.SetLicense(ms);

                Aspose.Words.License wordLicense = new Aspose.Words.License();
                wordLicense.SetLicense(ms);

                Aspose.Cells.License cellLicense = new Aspose.Cells.License();
                cellLicense.SetLicense(ms);

                Aspose.Slides.License slidesLicense = new Aspose.Slides.License();
                slidesLicense.SetLicense(ms);

                Aspose.CAD.License cadLicense = new Aspose.CAD.License();
                cadLicense.SetLicense(ms);
            }
            catch (Exception e)
            {
                Util.LogDebug(string.Format("加载证书失败：{0}{1}", e.Message, e.StackTrace));
                Console.WriteLine(string.Format("加载证书失败：{0}{1}", e.Message, e.StackTrace));
                // Any one library rejecting the text makes the whole call report failure, even if
                // the libraries before it accepted the text.
                return false;
            }

            return true;
        }
        /// <summary>
        /// 获取文档页数
        /// </summary>
        /// <param name="files"></param>
        /// <param name="filePwd"></param>
        /// <returns></returns>
        public int GetPageCount(string files, string filePwd)
        {
            int result = CToolPage.GetPageCount(files, filePwd, true);
            return result;
        }
        /// <summary>
        /// 将各类文件转换成Word
        /// </summary>
        /// <param name="files"></param>
        /// <param name="outFile"></param>
        /// <param name="pageRange"></param>
        public int FileToWord(string files, string outFile, string pageRange, string filePwd)
        {
            Util.LogDebug("start FileToWord");
            // -1 keeps a license failure apart from the 0 that ToWord reports when a conversion
            // fails or the source is missing or unsupported.
            if (!License())
            {
                return -1;
            }
            return new ToWord(files, outFile, pageRange, filePwd).intResult;
        }
        /// <summary>
        /// 将各类文件转换成PDF文件
        /// </summary>
        /// <param name="files">原始文件， 如：d:\a.doc</param>
        /// <param name="outFile">PDF文件路径， 如：d:\a.pdf</param>
        /// <param name="pageRange">转换页码范围，如“1-10,13”，“0”为转换所有页,小于1为错误值</param>
        public int FileToPdf(string files, string outFile, string pageRange)
        {
            Util.LogDebug("start FileToPdf");
            if (!License())
            {
                return -1;
            }
            return new ToPdf(files, outFile, pageRange).intResult;
        }
    }
}
