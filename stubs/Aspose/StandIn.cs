// Aspose 各库替身（stand-in）共用的小工具，不属于 Aspose 的接口。
using System;
using System.IO;

namespace Aspose
{
    internal static class StandIn
    {
        /// <summary>
        /// 打开要读的文件；替身库只读得了 extension 一种格式，其余格式抛出 NotSupportedException
        /// </summary>
        internal static FileStream Open(string path, string extension)
        {
            string actual = Path.GetExtension(path).ToLower();
            if (actual != extension)
            {
                throw new NotSupportedException(string.Format("替身库不能读取 {0} 格式", actual));
            }
            return File.OpenRead(path);
        }

        /// <summary>
        /// 从流的当前位置读起：取出余下的内容
        /// </summary>
        internal static MemoryStream Rest(Stream stream)
        {
            var rest = new MemoryStream();
            stream.CopyTo(rest);
            rest.Position = 0;
            return rest;
        }
    }
}
