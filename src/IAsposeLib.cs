/*
 * Declares the COM dispatch contract for the document tools. Fixed GUIDs and DispIds let
 * late-bound COM callers bind to page counting, Word and PDF conversion, and licensing, and an
 * empty events interface is exposed alongside.
 */
using System;
using System.Runtime.InteropServices;

namespace AsposeTools
{
    /// <summary>
    /// Keep this GUID and each DispId unchanged, because COM clients bind to them rather than to
    /// the method names.
    /// </summary>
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

    /// <summary>
    /// CAsTools 的 COM 事件接口（目前没有事件）
    /// </summary>
    [Guid("5d3c2a8e-7f41-4b6e-9c0d-2e8a61f4b7c3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAsposeLibEvents
    {
    }
}
