// Aspose.Pdf.Devices 的替身（stand-in）：不是真正的 PDF 渲染器。
// 只画出页面大小的白底图片，把 PdfPig 读出的词按原位置用黑色写上，经 System.Drawing 保存；
// libgdiplus 写不出 EMF，EmfDevice 自己写一个装着这张位图的 EMF 文件。
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using UglyToad.PdfPig.Content;

namespace Aspose.Pdf.Devices
{
    public class Resolution
    {
        internal int Value;

        public Resolution(int value)
        {
            Value = value;
        }
    }

    public abstract class ImageDevice
    {
        readonly Resolution resolution;

        protected ImageDevice(Resolution resolution)
        {
            this.resolution = resolution;
        }

        /// <summary>
        /// 把一页画成图片存到文件
        /// </summary>
        public void Process(Page page, string file)
        {
            double scale = resolution.Value / 72.0;
            double width = page.PdfPage.Width.Point, height = page.PdfPage.Height.Point;
            using (var bitmap = new Bitmap((int)(width * scale), (int)(height * scale), PixelFormat.Format24bppRgb))
            {
                bitmap.SetResolution(resolution.Value, resolution.Value);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    foreach (Word word in page.Read().GetWords())
                    {
                        double size = word.Letters[0].PointSize;
                        // Every word is drawn in the single FontResolver family at the point size
                        // of its first letter, whatever font the page uses, whereas the Aspose.Pdf
                        // devices render each glyph in its own font.
                        using (var font = new Font(FontResolver.FamilyName, (float)(size * scale), GraphicsUnit.Pixel))
                        {
                            g.DrawString(word.Text, font, Brushes.Black, (float)(word.BoundingBox.Left * scale), (float)((height - word.BoundingBox.Bottom - size) * scale));
                        }
                    }
                }
                Save(bitmap, file);
            }
        }

        protected abstract void Save(Bitmap bitmap, string file);
    }

    public class BmpDevice : ImageDevice
    {
        public BmpDevice(Resolution resolution) : base(resolution)
        {
        }

        protected override void Save(Bitmap bitmap, string file) => bitmap.Save(file, ImageFormat.Bmp);
    }

    public class JpegDevice : ImageDevice
    {
        readonly int quality;

        public JpegDevice(Resolution resolution, int quality) : base(resolution)
        {
            this.quality = quality;
        }

        protected override void Save(Bitmap bitmap, string file)
        {
            using (FileStream fs = File.Create(file))
            {
                Page.SaveJpeg(bitmap, fs, quality);
            }
        }
    }

    public class PngDevice : ImageDevice
    {
        public PngDevice(Resolution resolution) : base(resolution)
        {
        }

        protected override void Save(Bitmap bitmap, string file) => bitmap.Save(file, ImageFormat.Png);
    }

    public class GifDevice : ImageDevice
    {
        public GifDevice(Resolution resolution) : base(resolution)
        {
        }

        protected override void Save(Bitmap bitmap, string file) => bitmap.Save(file, ImageFormat.Gif);
    }

    public class EmfDevice : ImageDevice
    {
        public EmfDevice(Resolution resolution) : base(resolution)
        {
        }

        /// <summary>
        /// EMF：文件头、一条 EMR_STRETCHDIBITS（位图取自 BMP 文件去掉 14 字节文件头）、结束记录
        /// </summary>
        protected override void Save(Bitmap bitmap, string file)
        {
            var bmp = new MemoryStream();
            bitmap.Save(bmp, ImageFormat.Bmp);
            byte[] dib = bmp.ToArray();
            int bitsOffset = BitConverter.ToInt32(dib, 10) - 14;
            int width = bitmap.Width, height = bitmap.Height, dibLength = dib.Length - 14;
            int stretchSize = 80 + dibLength, total = 88 + stretchSize + 20;
            int widthMm = (int)(width * 25.4 / bitmap.HorizontalResolution), heightMm = (int)(height * 25.4 / bitmap.VerticalResolution);
            using (var w = new BinaryWriter(File.Create(file)))
            {
                // EMR_HEADER：边界、帧（0.01 毫米）、签名、版本、字节数、记录数、句柄数、参考设备
                foreach (int value in new[] { 1, 88, 0, 0, width - 1, height - 1, 0, 0, widthMm * 100, heightMm * 100, 0x464D4520, 0x10000, total, 3 })
                {
                    w.Write(value);
                }
                w.Write((short)1);
                w.Write((short)0);
                foreach (int value in new[] { 0, 0, 0, width, height, widthMm, heightMm })
                {
                    w.Write(value);
                }
                // EMR_STRETCHDIBITS：目标、源区域、位图信息与像素的位置、SRCCOPY
                foreach (int value in new[] { 81, stretchSize, 0, 0, width - 1, height - 1, 0, 0, 0, 0, width, height, 80, bitsOffset, 80 + bitsOffset, dibLength - bitsOffset, 0, 0x00CC0020, width, height })
                {
                    w.Write(value);
                }
                w.Write(dib, 14, dibLength);
                // EMR_EOF
                foreach (int value in new[] { 14, 20, 0, 16, 20 })
                {
                    w.Write(value);
                }
            }
        }
    }
}
