// Aspose.CAD 的替身（stand-in）：CAD 系统不在此处重建，也没有可用的包读取图纸。
// 本替身只读 ASCII DXF（组码/值成对），认得 STYLE 表与 LINE、CIRCLE、ARC、LWPOLYLINE、TEXT 图元；
// 另存 DXF 时原样写回组码/值（字体名取当前值），出图时把图纸缩放到页面大小，
// 图片经 System.Drawing、PDF 经 PDFsharp 画出线条与文字。DWG 等其他格式抛出 NotSupportedException。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Aspose.CAD.FileFormats.Cad;
using Aspose.CAD.FileFormats.Cad.CadTables;
using Aspose.CAD.ImageOptions;

namespace Aspose.CAD
{
    /// <summary>
    /// 证书（替身）：没有有效证书，总是拒绝
    /// </summary>
    public class License
    {
        /// <summary>
        /// Throws for every stream, a valid license file included. Aspose.CAD would apply a valid
        /// license.
        /// </summary>
        public void SetLicense(Stream stream) => throw new InvalidOperationException("替身库不接受任何证书");
    }

    public struct Color
    {
        internal int R, G, B;

        public static Color FromArgb(int r, int g, int b) => new Color { R = r, G = g, B = b };
    }

    public abstract class Image
    {
        /// <summary>
        /// 读 ASCII DXF 图纸
        /// </summary>
        public static Image Load(string path)
        {
            using (var reader = new StreamReader(StandIn.Open(path, ".dxf")))
            {
                return new CadImage(reader.ReadToEnd().Split('\n'));
            }
        }

        public abstract void Save(string path);

        public abstract void Save(string path, ImageOptionsBase options);
    }
}

namespace Aspose.CAD.FileFormats.Cad
{
    public enum CadDrawTypeMode { UseDrawColor, UseObjectColor }

    public class CadImage : Image
    {
        /// <summary>
        /// 图元：类型与它的组码/值
        /// </summary>
        class Entity
        {
            internal string Type;
            internal List<KeyValuePair<int, string>> Pairs = new List<KeyValuePair<int, string>>();

            internal double Value(int code) => double.Parse(Pairs.FirstOrDefault(p => p.Key == code).Value ?? "0", CultureInfo.InvariantCulture);

            internal List<double> Values(int code) => Pairs.Where(p => p.Key == code).Select(p => double.Parse(p.Value, CultureInfo.InvariantCulture)).ToList();

            internal string Text(int code) => Pairs.FirstOrDefault(p => p.Key == code).Value;
        }

        static readonly string[] Drawn = { "LINE", "CIRCLE", "ARC", "LWPOLYLINE", "TEXT" };
        static readonly System.Drawing.Color[] Colors = { System.Drawing.Color.Red, System.Drawing.Color.Yellow, System.Drawing.Color.Lime, System.Drawing.Color.Cyan, System.Drawing.Color.Blue, System.Drawing.Color.Magenta };

        readonly List<KeyValuePair<int, string>> pairs = new List<KeyValuePair<int, string>>();
        readonly List<Entity> entities = new List<Entity>();
        readonly Dictionary<CadStyleTableObject, int> fontPairs = new Dictionary<CadStyleTableObject, int>();

        public CadStylesList Styles { get; } = new CadStylesList();

        internal CadImage(string[] lines)
        {
            string section = "";
            Entity record = null;
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                var pair = new KeyValuePair<int, string>(int.Parse(lines[i].Trim()), lines[i + 1].TrimEnd('\r'));
                pairs.Add(pair);
                if (pair.Key == 0)
                {
                    record = new Entity { Type = pair.Value.Trim() };
                    if (section == "ENTITIES" && Drawn.Contains(record.Type))
                    {
                        entities.Add(record);
                    }
                    else if (section == "TABLES" && record.Type == "STYLE")
                    {
                        Styles.Items.Add(new CadStyleTableObject());
                    }
                }
                else if (pair.Key == 2 && record?.Type == "SECTION")
                {
                    section = pair.Value.Trim();
                }
                else if (section == "TABLES" && record?.Type == "STYLE" && (pair.Key == 2 || pair.Key == 3))
                {
                    var style = (CadStyleTableObject)Styles.Items[Styles.Items.Count - 1];
                    if (pair.Key == 2)
                    {
                        style.Name = pair.Value.Trim();
                    }
                    else
                    {
                        style.PrimaryFontName = pair.Value.Trim();
                        fontPairs[style] = pairs.Count - 1;
                    }
                }
                record?.Pairs.Add(pair);
            }
        }

        /// <summary>
        /// 另存为 ASCII DXF，样式字体取当前的名称
        /// </summary>
        public override void Save(string path)
        {
            foreach (KeyValuePair<CadStyleTableObject, int> font in fontPairs)
            {
                pairs[font.Value] = new KeyValuePair<int, string>(3, font.Key.PrimaryFontName);
            }
            File.WriteAllLines(path, pairs.SelectMany(p => new[] { p.Key.ToString().PadLeft(3), p.Value }));
        }

        /// <summary>
        /// 按选项出图：JPEG、BMP、PNG 图片（像素）或 PDF（点）
        /// </summary>
        public override void Save(string path, ImageOptionsBase options)
        {
            CadRasterizationOptions raster = options.VectorRasterizationOptions;
            var back = System.Drawing.Color.FromArgb(raster.BackgroundColor.R, raster.BackgroundColor.G, raster.BackgroundColor.B);
            if (options is PdfOptions)
            {
                var pdf = new PdfDocument();
                PdfPage page = pdf.AddPage();
                page.Width = XUnit.FromPoint(raster.PageWidth);
                page.Height = XUnit.FromPoint(raster.PageHeight);
                using (XGraphics g = XGraphics.FromPdfPage(page))
                {
                    g.DrawRectangle(new XSolidBrush(XColor.FromArgb(back.ToArgb())), 0, 0, raster.PageWidth, raster.PageHeight);
                    Draw(raster, back,
                        (color, x1, y1, x2, y2) => g.DrawLine(new XPen(XColor.FromArgb(color.ToArgb())), x1, y1, x2, y2),
                        (color, x, y, r, start, sweep) => g.DrawArc(new XPen(XColor.FromArgb(color.ToArgb())), x - r, y - r, 2 * r, 2 * r, start, sweep),
                        (color, text, font, x, y, size) => g.DrawString(text, Pdf.TextLayout.Font(size), new XSolidBrush(XColor.FromArgb(color.ToArgb())), x, y));
                }
                pdf.Save(path);
                return;
            }
            using (var bitmap = new Bitmap((int)raster.PageWidth, (int)raster.PageHeight, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(back);
                    Draw(raster, back,
                        (color, x1, y1, x2, y2) => g.DrawLine(new Pen(color), (float)x1, (float)y1, (float)x2, (float)y2),
                        (color, x, y, r, start, sweep) => g.DrawArc(new Pen(color), (float)(x - r), (float)(y - r), (float)(2 * r), (float)(2 * r), (float)start, (float)sweep),
                        (color, text, font, x, y, size) => g.DrawString(text, new Font(font, (float)size, GraphicsUnit.Pixel), new SolidBrush(color), (float)x, (float)(y - size)));
                }
                bitmap.Save(path, options is JpegOptions ? ImageFormat.Jpeg : options is BmpOptions ? ImageFormat.Bmp : ImageFormat.Png);
            }
        }

        /// <summary>
        /// 把图纸缩放到页面（留 5% 边），y 轴向下；弧的角度按顺时针给出
        /// </summary>
        void Draw(CadRasterizationOptions raster, System.Drawing.Color back,
            Action<System.Drawing.Color, double, double, double, double> line,
            Action<System.Drawing.Color, double, double, double, double, double> arc,
            Action<System.Drawing.Color, string, string, double, double, double> text)
        {
            var xs = new List<double>();
            var ys = new List<double>();
            foreach (Entity e in entities)
            {
                double r = e.Type == "CIRCLE" || e.Type == "ARC" ? e.Value(40) : 0;
                double length = e.Type == "TEXT" ? e.Value(40) * (e.Text(1) ?? "").Length * 0.6 : 0;
                xs.AddRange(e.Values(10).Concat(e.Values(11)).SelectMany(v => new[] { v - r, v + r + length }));
                ys.AddRange(e.Values(20).Concat(e.Values(21)).SelectMany(v => new[] { v - r, v + r + (e.Type == "TEXT" ? e.Value(40) : 0) }));
            }
            if (xs.Count == 0)
            {
                return;
            }
            double margin = Math.Min(raster.PageWidth, raster.PageHeight) * 0.05;
            double minX = xs.Min(), minY = ys.Min(), spanX = xs.Max() - minX, spanY = ys.Max() - minY;
            double scale = Math.Min((raster.PageWidth - 2 * margin) / Math.Max(spanX, 1e-9), (raster.PageHeight - 2 * margin) / Math.Max(spanY, 1e-9));
            double left = (raster.PageWidth - spanX * scale) / 2, top = (raster.PageHeight - spanY * scale) / 2;
            Func<double, double> X = x => left + (x - minX) * scale;
            Func<double, double> Y = y => raster.PageHeight - top - (y - minY) * scale;
            var contrast = back.R * 299 + back.G * 587 + back.B * 114 < 128000 ? System.Drawing.Color.White : System.Drawing.Color.Black;
            foreach (Entity e in entities)
            {
                int number = (int)e.Value(62);
                // With UseObjectColor, Aspose.CAD draws each entity in its own color. Here only
                // color numbers 1 to 6 map to the standard red, yellow, green, cyan, blue and
                // magenta. Every other number, a missing group 62, and every entity under
                // UseDrawColor instead get black or white, picked by the background's weighted
                // brightness (for example white on a background of 0,0,0, since 0 < 128000). Layer
                // colors are never read.
                System.Drawing.Color color = raster.DrawType == CadDrawTypeMode.UseObjectColor && number >= 1 && number <= 6 ? Colors[number - 1] : contrast;
                List<double> px = e.Values(10), py = e.Values(20);
                switch (e.Type)
                {
                    case "LINE":
                        line(color, X(px[0]), Y(py[0]), X(e.Value(11)), Y(e.Value(21)));
                        break;
                    case "CIRCLE":
                        arc(color, X(px[0]), Y(py[0]), e.Value(40) * scale, 0, 360);
                        break;
                    case "ARC":
                        double sweep = ((e.Value(51) - e.Value(50)) % 360 + 360) % 360;
                        arc(color, X(px[0]), Y(py[0]), e.Value(40) * scale, -e.Value(51), sweep);
                        break;
                    case "LWPOLYLINE":
                        int count = ((int)e.Value(70) & 1) == 1 ? px.Count : px.Count - 1;
                        for (int i = 0; i < count; i++)
                        {
                            line(color, X(px[i]), Y(py[i]), X(px[(i + 1) % px.Count]), Y(py[(i + 1) % px.Count]));
                        }
                        break;
                    default:
                        CadStyleTableObject style = Styles.Items.Cast<CadStyleTableObject>().FirstOrDefault(s => s.Name == (e.Text(7) ?? "STANDARD"));
                        text(color, e.Text(1) ?? "", style?.PrimaryFontName ?? "", X(px[0]), Y(py[0]), e.Value(40) * scale);
                        break;
                }
            }
        }
    }
}

namespace Aspose.CAD.FileFormats.Cad.CadTables
{
    /// <summary>
    /// STYLE 表的各项
    /// </summary>
    public class CadStylesList : IEnumerable
    {
        internal readonly ArrayList Items = new ArrayList();

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class CadStyleTableObject
    {
        internal string Name;

        public string PrimaryFontName { get; set; }
    }
}

namespace Aspose.CAD.ImageOptions
{
    public class CadRasterizationOptions
    {
        public Color BackgroundColor { get; set; }
        public float PageWidth { get; set; }
        public float PageHeight { get; set; }
        public CadDrawTypeMode DrawType { get; set; }
    }

    public class ImageOptionsBase
    {
        public CadRasterizationOptions VectorRasterizationOptions { get; set; }
    }

    public class JpegOptions : ImageOptionsBase
    {
    }

    public class BmpOptions : ImageOptionsBase
    {
    }

    public class PngOptions : ImageOptionsBase
    {
    }

    public class PdfOptions : ImageOptionsBase
    {
    }
}
