/*
 * Reads the license text that another process has placed in a named shared-memory block: the
 * mapping is opened read-only, the whole view is copied into a byte array, decoded as ASCII and
 * cut at the first NUL.
 */
using System.IO.MemoryMappedFiles;
using System.Text;

namespace AsposeTools
{
    static class CShareMapFile
    {
        /// <summary>
        /// 共享内存名称，由调用程序创建并写入证书
        /// </summary>
        private const string MapName = "AsposeToolsLicense";
        /// <summary>
        /// 从共享内存读证书（base64 文本，到第一个 NUL 为止）；共享内存不存在时抛出异常
        /// </summary>
        /// <returns></returns>
        public static string GetLicense()
        {
            using (MemoryMappedFile map = MemoryMappedFile.OpenExisting(MapName, MemoryMappedFileRights.Read))
            using (MemoryMappedViewStream stream = map.CreateViewStream(0, 0, MemoryMappedFileAccess.Read))
            {
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
                string text = Encoding.ASCII.GetString(data);
                // Cutting at the first NUL drops that zero padding. With no NUL, the full view
                // text is returned.
                int end = text.IndexOf('\0');
                return end >= 0 ? text.Substring(0, end) : text;
            }
        }
    }
}
