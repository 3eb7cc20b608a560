using System;
using AsposeTools;

namespace ComClient
{
    /// <summary>
    /// 调用程序的示例：像 COM 调用方一样经 IAsposeLib 使用 CAsTools
    /// </summary>
    class Program
    {
        /// <summary>
        /// ComClient.exe 证书文本 源文件 输出PDF 输出Word
        /// </summary>
        static void Main(string[] args)
        {
            IAsposeLib lib = new CAsTools();
            Console.WriteLine(string.Format("SetLicense：{0}", lib.SetLicense(args[0])));
            Console.WriteLine(string.Format("GetPageCount：{0}", lib.GetPageCount(args[1], "")));
            Console.WriteLine(string.Format("FileToPdf：{0}", lib.FileToPdf(args[1], args[2], "")));
            Console.WriteLine(string.Format("FileToWord：{0}", lib.FileToWord(args[1], args[3], "", "")));
        }
    }
}
