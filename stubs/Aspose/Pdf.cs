// Aspose.Pdf 的替身（stand-in）：此处没有任何注册源提供 Aspose.Pdf，本文件只按本项目的调用写成。
// 读写、页面导入、加解密与绘制交给 PDFsharp，按阅读顺序取文字（带位置）交给 PdfPig；
// 排版很朴素：文字按页宽折行、逐行往下排，图片按像素大小（点）画在页边距之内。
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using Aspose.Pdf.Facades;
using Aspose.Pdf.Optimization;
using Aspose.Pdf.Text;

namespace Aspose.Pdf
{
    /// <summary>
    /// 证书（替身）：没有有效证书，总是拒绝
    /// </summary>
    public class License
    {
        /// <summary>
        /// Throws for every stream, a valid license file included. Aspose.Pdf would apply a valid
        /// license.
        /// </summary>
        public void SetLicense(Stream stream) => throw new InvalidOperationException("替身库不接受任何证书");
    }

    public enum SaveFormat { Excel, Pptx }
    public enum CryptoAlgorithm { AESx128 }
    public enum HorizontalAlignment { Center }
    public enum VerticalAlignment { Center }

    /// <summary>
    /// 文档权限；ForbidAll 禁止一切操作
    /// </summary>
    public class DocumentPrivilege
    {
        internal bool Allow;
        public static DocumentPrivilege ForbidAll => new DocumentPrivilege();
    }

    public class DocSaveOptions
    {
        public enum DocFormat { DocX }
        public enum RecognitionMode { Flow, Textbox }
        public DocFormat Format { get; set; }
        public bool RecognizeBullets { get; set; }
        public bool AddReturnToLineEnd { get; set; }
        public bool TryMergeAdjacentSameBackgroundImages { get; set; }
        public RecognitionMode Mode { get; set; }
        public int ImageResolutionX { get; set; }
        public int ImageResolutionY { get; set; }
    }

    public class ExcelSaveOptions
    {
        public enum ExcelFormat { XLSX }
        public ExcelFormat Format { get; set; }
        public bool UniformWorksheets { get; set; }
        public bool MinimizeTheNumberOfWorksheets { get; set; }
    }

    /// <summary>
    /// 所有字体族都取文鼎简宋（fonts-arphic-gbsn00lp），它有拉丁与中文字形
    /// </summary>
    internal class FontResolver : IFontResolver
    {
        internal const string FontFile = "/usr/share/fonts/truetype/arphic-gbsn00lp/gbsn00lp.ttf";
        internal const string FamilyName = "AR PL SungtiL GB";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) => new FontResolverInfo("gbsn00lp");

        public byte[] GetFont(string faceName) => File.ReadAllBytes(FontFile);

        internal static void Register()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new FontResolver();
            }
        }
    }

    /// <summary>
    /// 朴素排版：A4 页、四边 72 点边距、12 点字、每行 16 点
    /// </summary>
    internal static class TextLayout
    {
        internal const double Margin = 72, FontSize = 12, LineHeight = 16, A4Width = 595, A4Height = 842;
        static XGraphics measure;
        static XFont measureFont;

        internal static XFont Font(double size = FontSize)
        {
            FontResolver.Register();
            return new XFont(FontResolver.FamilyName, size);
        }

        internal static double Width(string text)
        {
            if (measure == null)
            {
                measure = XGraphics.CreateMeasureContext(new XSize(A4Width, A4Height), XGraphicsUnit.Point, XPageDirection.Downwards);
                measureFont = Font();
            }
            return measure.MeasureString(text, measureFont).Width;
        }

        internal static int LinesPerPage(double height) => (int)((height - 2 * Margin) / LineHeight);

        /// <summary>
        /// 把文本按 width 折行：在空格处断开，没有空格（如中文）时按字断开
        /// </summary>
        internal static List<string> Wrap(string text, double width)
        {
            var lines = new List<string>();
            foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                string line = paragraph;
                while (true)
                {
                    // 从头往后找放得下的最长前缀（至少一个字）
                    int end = 1;
                    while (end < line.Length && Width(line.Substring(0, end + 1)) <= width)
                    {
                        end++;
                    }
                    if (end >= line.Length)
                    {
                        break;
                    }
                    int space = line.LastIndexOf(' ', end - 1);
                    int cut = space > 0 ? space + 1 : end;
                    lines.Add(line.Substring(0, cut).TrimEnd());
                    line = line.Substring(cut);
                }
                lines.Add(line);
            }
            return lines;
        }
    }

    public class Rectangle
    {
        internal double LLX, LLY, URX, URY;

        public Rectangle(double llx, double lly, double urx, double ury)
        {
            LLX = llx; LLY = lly; URX = urx; URY = ury;
        }
    }

    public class MarginInfo
    {
        public double Top { get; set; } = TextLayout.Margin;
        public double Bottom { get; set; } = TextLayout.Margin;
        public double Left { get; set; } = TextLayout.Margin;
        public double Right { get; set; } = TextLayout.Margin;
    }

    public class PageInfo
    {
        public MarginInfo Margin { get; set; } = new MarginInfo();
    }

    /// <summary>
    /// 页面上待排版的内容，保存文档时才排到页上
    /// </summary>
    public abstract class BaseParagraph
    {
    }

    public class Image : BaseParagraph
    {
        public Stream ImageStream { get; set; }
    }

    public class TextStamp
    {
        internal FormattedText Text;

        public TextStamp(FormattedText formattedText)
        {
            Text = formattedText;
        }

        public double Opacity { get; set; } = 1;
        public double RotateAngle { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
    }

    public class Document : IDisposable
    {
        internal PdfDocument Pdf;
        internal string Password = "";
        /// <summary>
        /// 最近一次保存的结果与它的导入副本，文档一有变化就作废
        /// </summary>
        byte[] saved;
        PdfDocument importSource;

        public PageCollection Pages { get; }

        public Document()
        {
            Pdf = new PdfDocument();
            Pages = new PageCollection(this);
        }

        public Document(string path) : this(path, "")
        {
        }

        /// <summary>
        /// 打开 PDF；密码错误或缺少密码时抛出异常
        /// </summary>
        public Document(string path, string password) : this(File.ReadAllBytes(path), password)
        {
        }

        public Document(Stream stream) : this(StandIn.Rest(stream).ToArray(), "")
        {
        }

        Document(byte[] data, string password)
        {
            FontResolver.Register();
            Password = password ?? "";
            Pdf = PdfReader.Open(new MemoryStream(data), Password, PdfDocumentOpenMode.Modify);
            Pages = new PageCollection(this);
        }

        /// <summary>
        /// 文档有了变化，供导入页面的副本作废
        /// </summary>
        internal void Changed()
        {
            saved = null;
            importSource = null;
        }

        /// <summary>
        /// PDFsharp 只能从以导入方式打开的文档复制页面：取本文档当前内容的导入副本
        /// </summary>
        internal PdfDocument ImportSource()
        {
            if (saved == null)
            {
                Save(new MemoryStream());
            }
            return importSource ?? (importSource = PdfReader.Open(new MemoryStream(saved), Password, PdfDocumentOpenMode.Import));
        }

        public void Save(string path)
        {
            var ms = new MemoryStream();
            Save(ms);
            File.WriteAllBytes(path, ms.ToArray());
        }

        public void Save(Stream stream)
        {
            foreach (Page page in Pages.List.ToArray())
            {
                page.Layout();
            }
            // PDFsharp 的文档只能保存一次：存好后从结果重新打开，页面对象改指新文档
            var ms = new MemoryStream();
            Pdf.Save(ms, false);
            byte[] data = ms.ToArray();
            stream.Write(data, 0, data.Length);
            Pdf = PdfReader.Open(new MemoryStream(data), Password, PdfDocumentOpenMode.Modify);
            for (int i = 0; i < Pages.Count; i++)
            {
                Pages.List[i].PdfPage = Pdf.Pages[i];
            }
            saved = data;
            importSource = null;
        }

        /// <summary>
        /// 存为 .docx：每页的文字行各成一段，页与页之间分页
        /// </summary>
        public void Save(Stream stream, DocSaveOptions options) => Words.Document.FromPages(Pages.List.Select(p => p.Lines())).Save(stream, Words.SaveFormat.Docx);

        /// <summary>
        /// Every DocSaveOptions setting is ignored here, including Format, Mode, RecognizeBullets
        /// and the image resolutions. Only the text lines of each page reach the .docx, with no
        /// images, fonts or positions, whereas Aspose.Pdf carries layout and images over.
        /// </summary>
        public void Save(string path, DocSaveOptions options)
        {
            using (FileStream fs = File.Create(path))
            {
                Save(fs, options);
            }
        }

        /// <summary>
        /// The ExcelSaveOptions are ignored, so MinimizeTheNumberOfWorksheets and UniformWorksheets
        /// have no effect. Output is always .xlsx text with one sheet per page.
        /// </summary>
        public void Save(Stream stream, ExcelSaveOptions options) => Save(stream, SaveFormat.Excel);

        /// <summary>
        /// Excel：每页一个工作表，每行文字一行；Pptx：每页一张幻灯片
        /// </summary>
        public void Save(Stream stream, SaveFormat format)
        {
            var pages = Pages.List.Select(p => p.Lines()).ToList();
            if (format == SaveFormat.Excel)
            {
                Cells.Workbook.FromPages(pages).Save(stream, Cells.SaveFormat.Xlsx);
            }
            else
            {
                Slides.Presentation.FromPages(pages).Write(stream);
            }
        }

        public void Decrypt()
        {
            Pdf.SecurityHandler.SetEncryptionToNoneAndResetPasswords();
            Password = "";
            Changed();
        }

        /// <summary>
        /// cryptoAlgorithm and usePdf20 are ignored, and encryption is always AES-128 (security
        /// handler V4). Privileges are all-or-nothing: the single Allow flag turns every permission
        /// on or off together, so ForbidAll clears all seven of them.
        /// </summary>
        public void Encrypt(string userPassword, string ownerPassword, DocumentPrivilege privileges, CryptoAlgorithm cryptoAlgorithm, bool usePdf20)
        {
            PdfSharp.Pdf.Security.PdfSecuritySettings settings = Pdf.SecuritySettings;
            settings.UserPassword = userPassword;
            settings.OwnerPassword = ownerPassword;
            settings.PermitPrint = settings.PermitModifyDocument = settings.PermitExtractContent = settings.PermitAnnotations =
                settings.PermitFormsFill = settings.PermitAssembleDocument =
                settings.PermitFullQualityPrint = privileges.Allow;
            Pdf.SecurityHandler.SetEncryptionToV4UsingAES(true);
            Password = userPassword;
            Changed();
        }

        /// <summary>
        /// 流以最高压缩率 Flate 压缩；要求压缩图片时，页上的图片按 ImageQuality 重新存为 JPEG
        /// </summary>
        public void OptimizeResources(OptimizationOptions options)
        {
            Pdf.Options.CompressContentStreams = true;
            Pdf.Options.FlateEncodeMode = PdfFlateEncodeMode.BestCompression;
            if (options.ImageCompressionOptions.CompressImages)
            {
                foreach (Page page in Pages.List)
                {
                    page.CompressImages(options.ImageCompressionOptions.ImageQuality);
                }
            }
            Changed();
        }

        /// <summary>
        /// Empty in this stub: nothing is released.
        /// </summary>
        public void FreeMemory()
        {
        }

        /// <summary>
        /// Empty in this stub: the underlying PdfDocument is not closed or released, and Save still
        /// works after Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class PageCollection
    {
        readonly Document owner;
        internal readonly List<Page> List = new List<Page>();

        internal PageCollection(Document owner)
        {
            this.owner = owner;
            foreach (PdfPage page in owner.Pdf.Pages)
            {
                List.Add(new Page(owner, page));
            }
        }

        public int Count => List.Count;

        public Page this[int index] => List[index - 1];

        /// <summary>
        /// 在末尾新增一页空白 A4 页
        /// </summary>
        public Page Add()
        {
            PdfPage pdfPage = owner.Pdf.AddPage();
            pdfPage.Width = XUnit.FromPoint(TextLayout.A4Width);
            pdfPage.Height = XUnit.FromPoint(TextLayout.A4Height);
            var page = new Page(owner, pdfPage);
            List.Add(page);
            owner.Changed();
            return page;
        }

        /// <summary>
        /// 把任一文档的一页复制到末尾
        /// </summary>
        public Page Add(Page page)
        {
            int index = page.Owner.Pages.List.IndexOf(page);
            var copy = new Page(owner, owner.Pdf.AddPage(page.Owner.ImportSource().Pages[index]));
            List.Add(copy);
            owner.Changed();
            return copy;
        }

        public void Add(PageCollection pages)
        {
            foreach (Page page in pages.List.ToArray())
            {
                Add(page);
            }
        }

        /// <summary>
        /// 删除所有页
        /// </summary>
        public void Delete()
        {
            while (owner.Pdf.PageCount > 0)
            {
                owner.Pdf.Pages.RemoveAt(0);
            }
            List.Clear();
            owner.Changed();
        }
    }

    public class Page
    {
        internal readonly Document Owner;
        internal PdfPage PdfPage;

        internal Page(Document owner, PdfPage pdfPage)
        {
            Owner = owner;
            PdfPage = pdfPage;
        }

        public List<BaseParagraph> Paragraphs { get; } = new List<BaseParagraph>();

        public PageInfo PageInfo { get; set; } = new PageInfo();

        public Rectangle CropBox
        {
            set => PdfPage.CropBox = new PdfRectangle(new XPoint(value.LLX, value.LLY), new XPoint(value.URX, value.URY));
        }

        public void SetPageSize(double width, double height)
        {
            PdfPage.Width = XUnit.FromPoint(width);
            PdfPage.Height = XUnit.FromPoint(height);
        }

        public void FreeMemory()
        {
        }

        /// <summary>
        /// 把待排版的内容排到页上：文字折行逐行往下，排满则在后面插入新页继续
        /// </summary>
        internal void Layout()
        {
            if (Paragraphs.Count == 0)
            {
                return;
            }
            BaseParagraph[] items = Paragraphs.ToArray();
            Paragraphs.Clear();
            MarginInfo margin = PageInfo.Margin;
            double width = PdfPage.Width.Point - margin.Left - margin.Right;
            double bottom = PdfPage.Height.Point - margin.Bottom;
            Page page = this;
            XGraphics g = XGraphics.FromPdfPage(PdfPage);
            double y = margin.Top;
            foreach (BaseParagraph item in items)
            {
                if (item is Image image)
                {
                    image.ImageStream.Position = 0;
                    XImage picture = XImage.FromStream(image.ImageStream);
                    double scale = Math.Min(1, Math.Min(width / picture.PixelWidth, (bottom - y) / picture.PixelHeight));
                    g.DrawImage(picture, margin.Left, y, picture.PixelWidth * scale, picture.PixelHeight * scale);
                    y += picture.PixelHeight * scale;
                    continue;
                }
                var fragment = (TextFragment)item;
                if (fragment.Position != null)
                {
                    g.DrawString(fragment.Text, TextLayout.Font(), XBrushes.Black, fragment.Position.Value);
                    continue;
                }
                foreach (string line in TextLayout.Wrap(fragment.Text, width))
                {
                    if (y + TextLayout.LineHeight > bottom)
                    {
                        g.Dispose();
                        int index = Owner.Pages.List.IndexOf(page) + 1;
                        PdfPage next = Owner.Pdf.Pages.Insert(index);
                        next.Width = PdfPage.Width;
                        next.Height = PdfPage.Height;
                        page = new Page(Owner, next) { PageInfo = PageInfo };
                        Owner.Pages.List.Insert(index, page);
                        g = XGraphics.FromPdfPage(next);
                        y = margin.Top;
                    }
                    g.DrawString(line, TextLayout.Font(), XBrushes.Black, margin.Left, y + TextLayout.FontSize);
                    y += TextLayout.LineHeight;
                }
            }
            g.Dispose();
            Owner.Changed();
        }

        /// <summary>
        /// 盖文字印章：按对齐方式居中，旋转 RotateAngle 度，透明度 Opacity
        /// </summary>
        public void AddStamp(TextStamp stamp)
        {
            FormattedText text = stamp.Text;
            using (XGraphics g = XGraphics.FromPdfPage(PdfPage, XGraphicsPdfPageOptions.Append))
            {
                var center = new XPoint(PdfPage.Width.Point / 2, PdfPage.Height.Point / 2);
                var color = XColor.FromArgb((int)(stamp.Opacity * 255), text.Color.R, text.Color.G, text.Color.B);
                g.RotateAtTransform(-stamp.RotateAngle, center);
                g.DrawString(text.Text, TextLayout.Font(text.Size), new XSolidBrush(color), center, XStringFormats.Center);
            }
            Owner.Changed();
        }

        public void Accept(TextAbsorber absorber)
        {
            absorber.Text = string.Join(Environment.NewLine, Lines());
        }

        /// <summary>
        /// PdfPig 读出的本页（单独存成一份不加密的 PDF 再读）
        /// </summary>
        internal UglyToad.PdfPig.Content.Page Read()
        {
            var single = new PdfDocument();
            single.AddPage(Owner.ImportSource().Pages[Owner.Pages.List.IndexOf(this)]);
            var ms = new MemoryStream();
            single.Save(ms, false);
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(ms.ToArray()))
            {
                return document.GetPage(1);
            }
        }

        /// <summary>
        /// 本页的文字行，自上而下；同一行里相隔较远的文字之间放两个空格
        /// </summary>
        internal List<string> Lines()
        {
            var lines = new List<string>();
            foreach (var row in Read().Letters.GroupBy(l => Math.Round(l.StartBaseLine.Y)).OrderByDescending(r => r.Key))
            {
                string line = "";
                double end = double.NaN;
                foreach (UglyToad.PdfPig.Content.Letter letter in row.OrderBy(l => l.StartBaseLine.X))
                {
                    if (letter.StartBaseLine.X - end > letter.PointSize)
                    {
                        line += "  ";
                    }
                    line += letter.Value;
                    end = letter.EndBaseLine.X;
                }
                lines.Add(line);
            }
            return lines;
        }

        /// <summary>
        /// 把页上 8 位 RGB/灰度（Flate 或未压缩）与 JPEG 图片按 quality 重新存为 JPEG
        /// </summary>
        internal void CompressImages(int quality)
        {
            PdfDictionary xObjects = PdfPage.Resources.Elements.GetDictionary("/XObject");
            if (xObjects == null)
            {
                return;
            }
            foreach (PdfItem item in xObjects.Elements.Values)
            {
                var image = (item as PdfReference)?.Value as PdfDictionary;
                if (image?.Stream == null || image.Elements.GetName("/Subtype") != "/Image")
                {
                    continue;
                }
                using (Bitmap bitmap = Decode(image))
                {
                    if (bitmap == null)
                    {
                        continue;
                    }
                    var ms = new MemoryStream();
                    SaveJpeg(bitmap, ms, quality);
                    image.Stream.Value = ms.ToArray();
                    image.Elements.SetName("/Filter", "/DCTDecode");
                    image.Elements.SetName("/ColorSpace", "/DeviceRGB");
                    image.Elements.Remove("/DecodeParms");
                }
            }
            Owner.Changed();
        }

        static Bitmap Decode(PdfDictionary image)
        {
            if (image.Elements.GetName("/Filter") == "/DCTDecode")
            {
                return new Bitmap(new MemoryStream(image.Stream.Value));
            }
            string space = image.Elements.GetName("/ColorSpace");
            int channels = space == "/DeviceRGB" ? 3 : space == "/DeviceGray" ? 1 : 0;
            if (channels == 0 || image.Elements.GetInteger("/BitsPerComponent") != 8)
            {
                return null;
            }
            int width = image.Elements.GetInteger("/Width"), height = image.Elements.GetInteger("/Height");
            byte[] data = image.Stream.UnfilteredValue;
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            var row = new byte[bits.Stride];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int source = (y * width + x) * channels;
                    row[x * 3] = data[source + channels - 1];
                    row[x * 3 + 1] = data[source + channels / 2];
                    row[x * 3 + 2] = data[source];
                }
                Marshal.Copy(row, 0, bits.Scan0 + y * bits.Stride, bits.Stride);
            }
            bitmap.UnlockBits(bits);
            return bitmap;
        }

        internal static void SaveJpeg(System.Drawing.Image image, Stream stream, int quality)
        {
            ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            var parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
            image.Save(stream, codec, parameters);
        }
    }
}

namespace Aspose.Pdf.Text
{
    public class TextFragment : BaseParagraph
    {
        internal string Text;
        /// <summary>
        /// 有值时不参与排版，从该点（基线左端，自上而下的坐标）画一行
        /// </summary>
        internal XPoint? Position;

        public TextFragment(string text)
        {
            Text = text;
        }
    }

    public class TextAbsorber
    {
        public string Text { get; internal set; }
    }
}

namespace Aspose.Pdf.Facades
{
    public enum FontStyle { Helvetica }
    public enum EncodingType { Identity_h }

    public class FormattedText
    {
        internal string Text;
        internal Color Color;
        internal float Size;

        /// <summary>
        /// backColor, fontStyle, encoding and embed are ignored. Text is drawn in the one font the
        /// resolver supplies, not in the named font such as Helvetica, and no background is
        /// painted.
        /// </summary>
        public FormattedText(string text, Color textColor, Color backColor, FontStyle fontStyle, EncodingType encoding, bool embed, float fontSize)
        {
            Text = text;
            Color = textColor;
            Size = fontSize;
        }
    }

    public class PdfFileInfo
    {
        /// <summary>
        /// 文件是否加了密码
        /// </summary>
        public bool IsEncrypted { get; }

        public PdfFileInfo(string path)
        {
            try
            {
                using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(path))
                {
                    IsEncrypted = document.IsEncrypted;
                }
            }
            catch (UglyToad.PdfPig.Exceptions.PdfDocumentEncryptedException)
            {
                IsEncrypted = true;
            }
        }
    }
}

namespace Aspose.Pdf.Optimization
{
    public class ImageCompressionOptions
    {
        public bool CompressImages { get; set; }
        public int ImageQuality { get; set; }
    }

    public class OptimizationOptions
    {
        public bool LinkDuplcateStreams { get; set; }
        public bool RemoveUnusedObjects { get; set; }
        public bool RemoveUnusedStreams { get; set; }
        public bool AllowReusePageContent { get; set; }
        public bool UnembedFonts { get; set; }
        public ImageCompressionOptions ImageCompressionOptions { get; } = new ImageCompressionOptions();
    }
}
