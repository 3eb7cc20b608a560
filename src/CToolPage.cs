/*
 * Reports a document's page count by choosing an Aspose library from the file extension: pages for
 * PDF, page count for word-processing files, worksheets for spreadsheets and slides for
 * presentations. The count is printed when bWriteRet is true and is also stored in the static
 * field, so a caller that turns printing off can still read it; the return value is only a status.
 */
using System;
using System.IO;


class CToolPage
{
    /// <summary>
    /// Shared across the process and overwritten by each successful GetPageCount call; a failed
    /// call leaves the previous value in place.
    /// </summary>
    public static int intResult = 0;
    public static int GetPageCount(string files,string filePwd, bool bWriteRet=true)
    {
        string ext = Path.GetExtension(files).ToLower();
        try
        {
            // Starts at -1, so an extension that matches no branch still returns 1 and reports a
            // count of -1.
            int intResult = -1;

            if (ext == ".pdf")
            {
                // A null or empty password is turned into an empty string before the PDF is
                // opened.
                Aspose.Pdf.Document doc = new Aspose.Pdf.Document(files, string.IsNullOrEmpty(filePwd) ? "" : filePwd);
                intResult = doc.Pages.Count;
                doc.FreeMemory();
                doc.Dispose();
            }
            else if (ext == ".doc" || ext == ".docx" || ext == ".rtf" || ext == ".wps")
            {
                Aspose.Words.Document doc = new Aspose.Words.Document(files);
                intResult = doc.PageCount;
            }
            else if (ext == ".xlsx" || ext == ".et" || ext == ".xls")
            {
                // For spreadsheets the count is the number of worksheets, so a workbook with 3
                // sheets reports 3 whatever its printed length.
                Aspose.Cells.Workbook doc = new Aspose.Cells.Workbook(files);
                intResult = doc.Worksheets.Count;
                doc.Dispose();
            }
            else if (ext == ".ppt" || ext == ".pptx" || ext == ".dps")
            {
                Aspose.Slides.Presentation doc = new Aspose.Slides.Presentation(files);
                intResult = doc.Slides.Count;
                doc.Dispose();
            }
            if(bWriteRet)
                Console.WriteLine(string.Format("{0}", intResult));

            CToolPage.intResult = intResult;
            return 1;
        }
        catch (System.Exception e)
        {
            Console.WriteLine(string.Format("获取页码失败：{0}{1}", e.Message, e.StackTrace));
        }
        // Failure returns -1 here, where the other classes use 0.
        return -1;
    }

}
