using System;
using System.Runtime.InteropServices;

namespace AsposeTools
{
    [Guid("eb58a6d0-14e6-4e3f-a89d-89ce2711dfda")]
    public interface IAsposeLib
    {
        [DispId(1)]
        int SetLicense(string strLicense);

        [DispId(2)]
        int GetPageCount(string files, string filePwd);

        [DispId(3)]
        int FileToWord(string files, string outFile, string pageRange, string filePwd);

        [DispId(4)]
        int FileToPdf(string files, string outFile, string pageRange);
    }
}
