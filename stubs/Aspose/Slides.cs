// Aspose.Slides 的替身（stand-in）：此处没有任何注册源提供 Aspose.Slides，本文件只按本项目的调用写成。
// 演示文稿就是一串幻灯片（各形状的文字）；.pptx 经 DocumentFormat.OpenXml 读写，
// 存 PDF 是朴素的渲染：每张幻灯片一页横向页面，写上它的文字。.ppt、.dps 没有可用的包读写，抛出 NotSupportedException。
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using Aspose.Pdf.Text;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace Aspose.Slides
{
    /// <summary>
    /// 证书（替身）：没有有效证书，总是拒绝
    /// </summary>
    public class License
    {
        /// <summary>
        /// The stream is never read, so even a valid license fails here, unlike Aspose.Slides,
        /// which applies a valid license.
        /// </summary>
        public void SetLicense(Stream stream) => throw new InvalidOperationException("替身库不接受任何证书");
    }

    public interface ISlide
    {
    }

    /// <summary>
    /// 幻灯片：每个形状的文字一项
    /// </summary>
    internal class Slide : ISlide
    {
        internal List<string> Texts = new List<string>();
    }

    public class SlideCollection : IEnumerable<ISlide>
    {
        internal readonly List<Slide> List = new List<Slide>();

        public int Count => List.Count;

        /// <summary>
        /// 把任一演示文稿的一张幻灯片复制到末尾
        /// </summary>
        public void AddClone(ISlide slide) => List.Add(new Slide { Texts = ((Slide)slide).Texts.ToList() });

        public IEnumerator<ISlide> GetEnumerator() => List.Cast<ISlide>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Presentation : IDisposable
    {
        const string Namespaces = "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\"";
        const string EmptyTree = "<p:nvGrpSpPr><p:cNvPr id=\"1\" name=\"\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr/>";

        public SlideCollection Slides { get; } = new SlideCollection();

        Presentation()
        {
        }

        public Presentation(string path)
        {
            using (FileStream fs = StandIn.Open(path, ".pptx"))
            {
                Read(fs);
            }
        }

        public Presentation(Stream stream)
        {
            Read(StandIn.Rest(stream));
        }

        /// <summary>
        /// 按演示文稿的幻灯片列表顺序读各形状的文字
        /// </summary>
        void Read(Stream stream)
        {
            using (PresentationDocument document = PresentationDocument.Open(stream, false))
            {
                PresentationPart part = document.PresentationPart;
                foreach (P.SlideId id in part.Presentation.SlideIdList.Elements<P.SlideId>())
                {
                    var slide = new Slide();
                    // Only the text of shapes that have a text body is kept; tables, pictures and
                    // other content that Aspose.Slides loads are dropped.
                    foreach (P.Shape shape in ((SlidePart)part.GetPartById(id.RelationshipId)).Slide.Descendants<P.Shape>().Where(s => s.TextBody != null))
                    {
                        slide.Texts.Add(string.Join("\n", shape.TextBody.Elements<A.Paragraph>().Select(p => p.InnerText)));
                    }
                    Slides.List.Add(slide);
                }
            }
        }

        /// <summary>
        /// 每页一张幻灯片，写上该页的文字
        /// </summary>
        internal static Presentation FromPages(List<List<string>> pages)
        {
            var presentation = new Presentation();
            foreach (List<string> lines in pages)
            {
                presentation.Slides.List.Add(new Slide { Texts = { string.Join("\n", lines) } });
            }
            return presentation;
        }

        /// <summary>
        /// 把所列幻灯片（从 1 起）存为 PDF，每张一页横向页面
        /// </summary>
        public void Save(Stream stream, int[] slides, Export.SaveFormat format)
        {
            var pdf = new Pdf.Document();
            foreach (int number in slides)
            {
                Pdf.Page page = pdf.Pages.Add();
                page.SetPageSize(Pdf.TextLayout.A4Height, Pdf.TextLayout.A4Width);
                page.Paragraphs.Add(new TextFragment(string.Join("\n", Slides.List[number - 1].Texts)));
            }
            pdf.Save(stream);
        }

        /// <summary>
        /// Only SaveFormat.Ppt is refused: SaveFormat.Pdf still writes a .pptx package here, while
        /// Aspose.Slides would write a PDF.
        /// </summary>
        public void Save(string path, Export.SaveFormat format)
        {
            if (format == Export.SaveFormat.Ppt)
            {
                throw new NotSupportedException("替身库不能写 .ppt（二进制 PowerPoint）格式");
            }
            using (FileStream fs = File.Create(path))
            {
                Write(fs);
            }
        }

        /// <summary>
        /// 写 .pptx：一个母版、一个版式、一个主题，每张幻灯片一个文本框
        /// </summary>
        internal void Write(Stream stream)
        {
            using (PresentationDocument document = PresentationDocument.Create(stream, DocumentFormat.OpenXml.PresentationDocumentType.Presentation))
            {
                PresentationPart part = document.AddPresentationPart();
                var master = part.AddNewPart<SlideMasterPart>("rId1");
                var layout = master.AddNewPart<SlideLayoutPart>("rId1");
                layout.AddPart(master, "rId1");
                ThemePart theme = master.AddNewPart<ThemePart>("rId2");
                part.AddPart(theme, "rId2");
                Feed(theme, Theme());
                Feed(layout, "<p:sldLayout " + Namespaces + "><p:cSld><p:spTree>" + EmptyTree + "</p:spTree></p:cSld><p:clrMapOvr><a:masterClrMapping/></p:clrMapOvr></p:sldLayout>");
                Feed(master, "<p:sldMaster " + Namespaces + "><p:cSld><p:spTree>" + EmptyTree + "</p:spTree></p:cSld>"
                    + "<p:clrMap bg1=\"lt1\" tx1=\"dk1\" bg2=\"lt2\" tx2=\"dk2\" accent1=\"accent1\" accent2=\"accent2\" accent3=\"accent3\" accent4=\"accent4\" accent5=\"accent5\" accent6=\"accent6\" hlink=\"hlink\" folHlink=\"folHlink\"/>"
                    + "<p:sldLayoutIdLst><p:sldLayoutId id=\"2147483649\" r:id=\"rId1\"/></p:sldLayoutIdLst></p:sldMaster>");
                var ids = new StringBuilder();
                for (int i = 0; i < Slides.Count; i++)
                {
                    string id = "rId" + (i + 3);
                    var slidePart = part.AddNewPart<SlidePart>(id);
                    slidePart.AddPart(layout, "rId1");
                    string paragraphs = string.Concat(Slides.List[i].Texts.SelectMany(t => t.Split('\n')).Select(t => "<a:p><a:r><a:rPr lang=\"zh-CN\"/><a:t>" + SecurityElement.Escape(t) + "</a:t></a:r></a:p>"));
                    Feed(slidePart, "<p:sld " + Namespaces + "><p:cSld><p:spTree>" + EmptyTree
                        + "<p:sp><p:nvSpPr><p:cNvPr id=\"2\" name=\"TextBox 1\"/><p:cNvSpPr txBox=\"1\"/><p:nvPr/></p:nvSpPr>"
                        + "<p:spPr><a:xfrm><a:off x=\"457200\" y=\"457200\"/><a:ext cx=\"8229600\" cy=\"5943600\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></p:spPr>"
                        + "<p:txBody><a:bodyPr wrap=\"square\"/><a:lstStyle/>" + (paragraphs == "" ? "<a:p/>" : paragraphs) + "</p:txBody></p:sp></p:spTree></p:cSld>"
                        + "<p:clrMapOvr><a:masterClrMapping/></p:clrMapOvr></p:sld>");
                    ids.AppendFormat("<p:sldId id=\"{0}\" r:id=\"{1}\"/>", 256 + i, id);
                }
                Feed(part, "<p:presentation " + Namespaces + "><p:sldMasterIdLst><p:sldMasterId id=\"2147483648\" r:id=\"rId1\"/></p:sldMasterIdLst>"
                    + (ids.Length > 0 ? "<p:sldIdLst>" + ids + "</p:sldIdLst>" : "")
                    + "<p:sldSz cx=\"9144000\" cy=\"6858000\"/><p:notesSz cx=\"6858000\" cy=\"9144000\"/></p:presentation>");
            }
        }

        static void Feed(OpenXmlPart part, string xml) => part.FeedData(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

        /// <summary>
        /// 最简主题：12 种颜色、字体、各 3 种填充、线条、效果与背景
        /// </summary>
        static string Theme()
        {
            string colors = string.Concat(new[] { "dk1", "lt1", "dk2", "lt2", "accent1", "accent2", "accent3", "accent4", "accent5", "accent6", "hlink", "folHlink" }
                .Select((name, i) => string.Format("<a:{0}><a:srgbClr val=\"{1}\"/></a:{0}>", name, i % 2 == 0 ? "000000" : "FFFFFF")));
            string font = "<a:latin typeface=\"Arial\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/>";
            string fill = "<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>";
            string three = fill + fill + fill;
            string line = "<a:ln w=\"9525\">" + fill + "</a:ln>";
            string effect = "<a:effectStyle><a:effectLst/></a:effectStyle>";
            return "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"Office\"><a:themeElements>"
                + "<a:clrScheme name=\"Office\">" + colors + "</a:clrScheme>"
                + "<a:fontScheme name=\"Office\"><a:majorFont>" + font + "</a:majorFont><a:minorFont>" + font + "</a:minorFont></a:fontScheme>"
                + "<a:fmtScheme name=\"Office\"><a:fillStyleLst>" + three + "</a:fillStyleLst><a:lnStyleLst>" + line + line + line + "</a:lnStyleLst>"
                + "<a:effectStyleLst>" + effect + effect + effect + "</a:effectStyleLst><a:bgFillStyleLst>" + three + "</a:bgFillStyleLst></a:fmtScheme>"
                + "</a:themeElements></a:theme>";
        }

        public void Dispose()
        {
        }
    }
}

namespace Aspose.Slides.Export
{
    public enum SaveFormat { Pdf, Pptx, Ppt }
}
