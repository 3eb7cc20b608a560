// Aspose.Words 的替身（stand-in）：此处没有任何注册源提供 Aspose.Words，本文件只按本项目的调用写成。
// 文档就是一串段落（文字与“段前分页”）；.docx 经 DocumentFormat.OpenXml 读写，
// 排版很朴素（按页宽折行、每页固定行数、显式分页符另起一页），存 PDF 时经 Aspose.Pdf 替身画出同样的版面。
// .doc、.rtf、.wps 没有可用的包读写，一律抛出 NotSupportedException。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Aspose.Pdf;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    /// <summary>
    /// 证书（替身）：没有有效证书，总是拒绝
    /// </summary>
    public class License
    {
        /// <summary>
        /// The stream is never read, so even a valid license fails here, unlike Aspose.Words, which
        /// applies a valid license.
        /// </summary>
        public void SetLicense(Stream stream) => throw new InvalidOperationException("替身库不接受任何证书");
    }

    public enum SaveFormat { Pdf, Doc, Docx }
    public enum ImportFormatMode { KeepSourceFormatting }

    /// <summary>
    /// 段落
    /// </summary>
    public class Node
    {
        internal Document Owner;
        internal string Text = "";
        internal bool PageBreakBefore;

        public void Remove() => Owner.Nodes.Remove(this);
    }

    public class Document
    {
        internal readonly List<Node> Nodes = new List<Node>();

        /// <summary>
        /// 新文档：一个空段落
        /// </summary>
        public Document()
        {
            Nodes.Add(new Node { Owner = this });
        }

        public Document(string path)
        {
            using (FileStream fs = StandIn.Open(path, ".docx"))
            {
                Read(fs);
            }
        }

        public Document(Stream stream)
        {
            Read(StandIn.Rest(stream));
        }

        /// <summary>
        /// 读 .docx 的段落文字与分页符（w:br w:type="page"、pageBreakBefore）
        /// </summary>
        void Read(Stream stream)
        {
            using (WordprocessingDocument word = WordprocessingDocument.Open(stream, false))
            {
                bool pageBreak = false;
                // Only paragraph text and page breaks are kept. Paragraphs inside tables also come
                // back as plain paragraphs, whereas Aspose.Words keeps tables, formatting and
                // images.
                foreach (W.Paragraph paragraph in word.MainDocumentPart.Document.Body.Descendants<W.Paragraph>())
                {
                    var node = new Node { Owner = this, PageBreakBefore = pageBreak || paragraph.ParagraphProperties?.PageBreakBefore != null };
                    pageBreak = false;
                    foreach (OpenXmlElement element in paragraph.Descendants())
                    {
                        if (element is W.Text text)
                        {
                            node.Text += text.Text;
                        }
                        else if (element is W.Break br && br.Type?.Value == W.BreakValues.Page)
                        {
                            if (node.Text == "")
                            {
                                node.PageBreakBefore = true;
                            }
                            else
                            {
                                pageBreak = true;
                            }
                        }
                    }
                    Nodes.Add(node);
                }
            }
        }

        /// <summary>
        /// 每页的文字行各成一段，页与页之间分页
        /// </summary>
        internal static Document FromPages(IEnumerable<List<string>> pages)
        {
            var document = new Document();
            document.Nodes.Clear();
            foreach (List<string> lines in pages)
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    document.Nodes.Add(new Node { Owner = document, Text = lines[i], PageBreakBefore = i == 0 && document.Nodes.Count > 0 });
                }
            }
            return document;
        }

        /// <summary>
        /// 用于逐个删除：返回段落的副本
        /// </summary>
        public List<Node> ChildNodes => Nodes.ToList();

        /// <summary>
        /// 把另一文档的内容接在后面，另起一页
        /// </summary>
        public void AppendDocument(Document source, ImportFormatMode mode)
        {
            bool newPage = Nodes.Count > 0;
            foreach (Node node in source.Nodes)
            {
                Nodes.Add(new Node { Owner = this, Text = node.Text, PageBreakBefore = node.PageBreakBefore || newPage });
                newPage = false;
            }
        }

        /// <summary>
        /// 朴素排版：A4 页宽内折行，每页固定行数，段前分页另起一页
        /// </summary>
        List<List<string>> Pages()
        {
            var pages = new List<List<string>> { new List<string>() };
            foreach (Node node in Nodes)
            {
                if (node.PageBreakBefore && pages.Last().Count > 0)
                {
                    pages.Add(new List<string>());
                }
                foreach (string line in TextLayout.Wrap(node.Text, TextLayout.A4Width - 2 * TextLayout.Margin))
                {
                    if (pages.Last().Count == TextLayout.LinesPerPage(TextLayout.A4Height))
                    {
                        pages.Add(new List<string>());
                    }
                    pages.Last().Add(line);
                }
            }
            return pages;
        }

        /// <summary>
        /// The count comes from the fixed-lines-per-page layout in Pages, so it can differ from
        /// Aspose.Words, whose layout takes account of fonts, sizes and page setup.
        /// </summary>
        public int PageCount => Pages().Count;

        /// <summary>
        /// Of the options, only SaveFormat is used. Compliance, compression, font embedding and
        /// JPEG quality have no effect here, unlike in Aspose.Words.
        /// </summary>
        public void Save(Stream stream, Saving.PdfSaveOptions options) => Save(stream, options.SaveFormat);

        public void Save(Stream stream, SaveFormat format)
        {
            if (format == SaveFormat.Doc)
            {
                throw new NotSupportedException("替身库不能写 .doc（二进制 Word）格式");
            }
            if (format == SaveFormat.Pdf)
            {
                var pdf = new Pdf.Document();
                foreach (List<string> lines in Pages())
                {
                    pdf.Pages.Add().Paragraphs.Add(new Pdf.Text.TextFragment(string.Join("\n", lines)));
                }
                pdf.Save(stream);
                return;
            }
            using (WordprocessingDocument word = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
            {
                var body = new W.Body();
                foreach (Node node in Nodes)
                {
                    var run = new W.Run();
                    if (node.PageBreakBefore)
                    {
                        run.Append(new W.Break { Type = W.BreakValues.Page });
                    }
                    run.Append(new W.Text(node.Text) { Space = SpaceProcessingModeValues.Preserve });
                    body.Append(new W.Paragraph(run));
                }
                word.AddMainDocumentPart().Document = new W.Document(body);
            }
        }
    }
}

namespace Aspose.Words.Saving
{
    public enum PdfCompliance { PdfA1a, PdfA1b }
    public enum PdfFontEmbeddingMode { EmbedAll }
    public enum PdfImageCompression { Jpeg }
    public enum PdfTextCompression { None }

    public class PdfSaveOptions
    {
        public int JpegQuality { get; set; }
        public PdfCompliance Compliance { get; set; }
        public bool CreateNoteHyperlinks { get; set; }
        public bool ExportDocumentStructure { get; set; }
        public PdfFontEmbeddingMode FontEmbeddingMode { get; set; }
        public PdfImageCompression ImageCompression { get; set; }
        public PdfTextCompression TextCompression { get; set; }
        public SaveFormat SaveFormat { get; set; } = SaveFormat.Pdf;
    }
}
