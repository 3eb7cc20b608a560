/*
 * Runs each tool command end to end through Program.Main with the same arguments a user would
 * type, collects the exit code and console output, and checks the files it writes by reading them
 * back with PdfPig, System.Drawing or NPOI. xUnit builds a new instance for every test, so each
 * test gets its own temporary directory from the constructor, and Dispose removes it. Most inputs
 * are made by earlier commands in the same test. For example, txt2pdf builds the PDFs that
 * pdfencrypt, pdfsplit or pdfmerge then read, so a txt2pdf failure shows up in many tests. Office
 * and CAD inputs come from a samples folder beside the test binaries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using UglyToad.PdfPig;
using Xunit;

namespace AsposeTools.Tests
{
    /// <summary>
    /// 每个作业经 Program.Main 按用户的方式运行；程序有静态状态并写控制台，测试放在一个类里逐个运行
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// A GUID suffix keeps the directories of separate test instances apart.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "astools" + Guid.NewGuid().ToString("N"));

        public JobTests()
        {
            Directory.CreateDirectory(dir);
            // Points the process-wide TEMP variable at this directory, so whatever the program
            // puts under TEMP is deleted with it; the variable is not restored afterwards.
            Environment.SetEnvironmentVariable("TEMP", dir);
        }

        /// <summary>
        /// The delete is recursive and throws if any output file is still held open.
        /// </summary>
        public void Dispose() => Directory.Delete(dir, true);

        string F(string name) => Path.Combine(dir, name);

        /// <summary>
        /// Resolved from the test binary folder, so the sample files must be copied to the build
        /// output.
        /// </summary>
        static string Sample(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", name);

        /// <summary>
        /// 执行 action，返回它写到控制台的内容
        /// </summary>
        static string Output(Action action)
        {
            // The previous writer is kept so the finally block can restore it even if the action
            // throws. Without this, later tests would write into a discarded StringWriter.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>
        /// 运行一条命令，返回退出码与控制台输出
        /// </summary>
        static (int code, string output) Run(params string[] args)
        {
            int code = 0;
            // The lambda assigns the captured local, so the exit code survives the Output call; it
            // stays 0 only if Main returns 0.
            string output = Output(() => code = Program.Main(args));
            return (code, output);
        }

        /// <summary>
        /// Trimming each end drops the trailing newline and the '\r' left by splitting on '\n',
        /// e.g. "msg\r\n3\r\n" gives "3".
        /// </summary>
        static string LastLine(string output) => output.Trim().Split('\n').Last().Trim();

        /// <summary>
        /// 各页的文字，自上而下每行一行
        /// </summary>
        static List<string> PdfPages(string path, string password = "")
        {
            using (PdfDocument pdf = PdfDocument.Open(path, new ParsingOptions { Password = password }))
            {
                // Letters are grouped by rounded baseline Y and sorted descending because PDF Y
                // grows upward, so the top line comes first. Within a line, letters keep the order
                // PdfPig returns them. A page without letters yields "".
                return pdf.GetPages().Select(p => string.Join("\n", p.Letters.GroupBy(l => Math.Round(l.StartBaseLine.Y)).OrderByDescending(g => g.Key).Select(g => string.Concat(g.Select(l => l.Value))))).ToList();
            }
        }

        /// <summary>
        /// Tests identify pages by their first line, such as the "pageN" headings of ThreePagePdf.
        /// </summary>
        static IEnumerable<string> FirstLines(List<string> pages) => pages.Select(p => p.Split('\n')[0]);

        string TextPdf(string name, string text)
        {
            File.WriteAllText(F(name + ".txt"), text);
            // Asserting here makes a txt2pdf failure fail at its source instead of in a later
            // check.
            Assert.Equal(0, Run("txt2pdf", F(name + ".txt"), F(name + ".pdf")).code);
            return F(name + ".pdf");
        }

        /// <summary>
        /// 三页 PDF：每页 43 行，第 n 页的首行是 pagen
        /// </summary>
        string ThreePagePdf() => TextPdf("three", string.Join("\n", Enumerable.Range(0, 129).Select(i => i % 43 == 0 ? "page" + (i / 43 + 1) : "line " + i)));

        string Picture(string name, int width, int height, bool noise)
        {
            // The fixed seed makes the noisy picture identical on every run. Noise makes it hard
            // to compress, unlike the flat SkyBlue picture.
            var random = new Random(7);
            using (var bitmap = new Bitmap(width, height))
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Red and blue are random; green is a diagonal gradient (x + y) % 256.
                        bitmap.SetPixel(x, y, noise ? Color.FromArgb(random.Next(256), (x + y) % 256, random.Next(256)) : Color.SkyBlue);
                    }
                }
                // Always saved as PNG, whatever extension the name carries.
                bitmap.Save(F(name), ImageFormat.Png);
            }
            return F(name);
        }

        [Fact]
        public void PageCount_CountsPdfPagesWithAndWithoutPassword()
        {
            string pdf = ThreePagePdf();
            // An empty password is passed for the unprotected file; the count is the last line
            // printed.
            Assert.Equal("3", LastLine(Run("pagecount", pdf, "").output));
            Run("pdfencrypt", pdf, F("enc.pdf"), "pw");
            Assert.Equal("3", LastLine(Run("pagecount", F("enc.pdf"), "pw").output));
            // Opening the encrypted copy with an empty password fails with -1 and the 获取页码失败
            // message.
            var wrong = Run("pagecount", F("enc.pdf"), "");
            Assert.Equal(-1, wrong.code);
            Assert.Contains("获取页码失败", wrong.output);
        }

        [Fact]
        public void IsPdfProtected_AndCheckPdfPwd_TellPasswords()
        {
            string pdf = TextPdf("a", "text");
            Run("pdfencrypt", pdf, F("enc.pdf"), "pw");
            // ispdfprotected prints 0 or 1 and takes no password.
            Assert.Equal("0", LastLine(Run("ispdfprotected", pdf).output));
            Assert.Equal("1", LastLine(Run("ispdfprotected", F("enc.pdf")).output));
            var right = Run("checkpdfpwd", F("enc.pdf"), "pw");
            Assert.Equal((0, "1"), (right.code, LastLine(right.output)));
            var wrong = Run("checkpdfpwd", F("enc.pdf"), "bad");
            Assert.Equal(-1, wrong.code);
            Assert.Contains("检测密码失败", wrong.output);
        }

        [Fact]
        public void Txt2Pdf_RunsOverOntoNewPages_AndPdf2TxtTakesSelectedPages()
        {
            string pdf = ThreePagePdf();
            Assert.Equal(new[] { "page1", "page2", "page3" }, FirstLines(PdfPages(pdf)));
            // The arguments are source, target, page range "2" and an empty password.
            Assert.Equal(0, Run("pdf2txt", pdf, F("out.txt"), "2", "").code);
            string text = File.ReadAllText(F("out.txt"));
            Assert.Contains("page2", text);
            Assert.DoesNotContain("page1", text);
            Assert.DoesNotContain("page3", text);
        }

        [Theory]
        [InlineData("bmp")]
        [InlineData("jpg")]
        [InlineData("png")]
        [InlineData("gif")]
        [InlineData("emf")]
        public void File2Image_WritesSelectedPagesAt300Dpi(string format)
        {
            string pdf = ThreePagePdf();
            Assert.Equal(0, Run("file2image", pdf, F("img"), "2", "", format).code);
            // Output goes into the img folder, one file per page named by page number and format;
            // the backslash ties the path to Windows.
            string file = F("img") + "\\2." + format;
            // Only page 2 was selected, so no file for page 1 may exist.
            Assert.False(File.Exists(F("img") + "\\1." + format));
            if (format == "emf")
            {
                byte[] emf = File.ReadAllBytes(file);
                // Checks the EMF header record type, its signature field at offset 40, and its
                // total-size field at offset 48, which must equal the file length.
                Assert.Equal(new[] { 1, 0x464D4520, emf.Length }, new[] { BitConverter.ToInt32(emf, 0), BitConverter.ToInt32(emf, 40), BitConverter.ToInt32(emf, 48) });
                return;
            }
            using (var image = new Bitmap(file))
            {
                // The size of a 595 x 842 point page at 300 dpi: 595/72*300 ≈ 2479 and 842/72*300
                // ≈ 3508.
                Assert.Equal(new Size(2479, 3508), image.Size);
                // At least one dark pixel in row 340 between x 300 and 599 shows text was drawn,
                // not a blank page.
                Assert.Contains(Enumerable.Range(300, 300), x => image.GetPixel(x, 340).GetBrightness() < 0.5);
            }
        }

        [Fact]
        public void ImageToPdf_JobsMakePagesOfImageSize()
        {
            // The pictures differ in size so the page-size check can tell the pages apart.
            string photo = Picture("photo.png", 120, 80, true), plain = Picture("plain.png", 200, 100, false);
            Assert.Equal(0, Run("image2pdf", F("one.pdf"), photo).code);
            Assert.Equal(0, Run("imagelist2pdf", F("two.pdf"), photo, plain).code);
            using (PdfDocument pdf = PdfDocument.Open(F("two.pdf")))
            {
                // Page sizes match the pixel sizes, read as points, in argument order: 120x80,
                // then 200x100.
                Assert.Equal(new[] { 120.0, 80, 200, 100 }, pdf.GetPages().SelectMany(p => new[] { p.Width, p.Height }));
                Assert.Single(pdf.GetPage(1).GetImages());
            }
            // PdfPages is used here only to count pages.
            Assert.Single(PdfPages(F("one.pdf")));
        }

        [Fact]
        public void ImageAddToPdf_AppendsLastPageOrCreatesPdf()
        {
            string pdf = TextPdf("a", "text"), plain = Picture("plain.png", 200, 100, false);
            Assert.Equal(0, Run("imageaddtopdf", plain, pdf).code);
            // The existing "text" page stays first, and the appended image page has no letters, so
            // it reads as "".
            Assert.Equal(new[] { "text", "" }, PdfPages(pdf));
            // A target that does not exist is created instead of appended to.
            Assert.Equal(0, Run("imageaddtopdf", plain, F("new.pdf")).code);
            Assert.Single(PdfPages(F("new.pdf")));
        }

        [Fact]
        public void PdfSplit_KeepsSelectedPages()
        {
            string pdf = ThreePagePdf();
            // A reversed range "3-2" still yields pages 2 and 3 in ascending order, as ParsePage
            // does.
            Assert.Equal(0, Run("pdfsplit", pdf, F("out.pdf"), "3-2", "").code);
            Assert.Equal(new[] { "page2", "page3" }, FirstLines(PdfPages(F("out.pdf"))));
        }

        [Fact]
        public void PdfEncrypt_UsesAes128_AndPdfDecodeRemovesIt()
        {
            string pdf = TextPdf("a", "secret text");
            Assert.Equal(0, Run("pdfencrypt", pdf, F("enc.pdf"), "pw").code);
            // The encryption dictionary is not itself encrypted, so its /AESV2 crypt filter name
            // appears in the raw bytes.
            string raw = File.ReadAllText(F("enc.pdf"));
            Assert.Contains("/AESV2", raw);
            Assert.Equal(new[] { "secret text" }, PdfPages(F("enc.pdf"), "pw"));
            Assert.Equal(0, Run("pdfdecode", F("enc.pdf"), F("dec.pdf"), "pw").code);
            Assert.Equal("0", LastLine(Run("ispdfprotected", F("dec.pdf")).output));
            Assert.Equal(new[] { "secret text" }, PdfPages(F("dec.pdf")));
        }

        [Fact]
        public void MergeToPdf_AppendsSelectedPagesOrCreatesPdf()
        {
            string pdf = ThreePagePdf();
            // The first call creates out.pdf with page 3 and the second appends page 1, so the
            // page order follows the calls.
            Assert.Equal(0, Run("mergetopdf", pdf, "3", "", F("out.pdf")).code);
            Assert.Equal(0, Run("mergetopdf", pdf, "1", "", F("out.pdf")).code);
            Assert.Equal(new[] { "page3", "page1" }, FirstLines(PdfPages(F("out.pdf"))));
        }

        [Fact]
        public void PdfMerge_TakesFilePasswordAndRangeItems()
        {
            string pdf = ThreePagePdf(), single = TextPdf("a", "single");
            Run("pdfencrypt", pdf, F("enc.pdf"), "pw");
            // Each item is file|password|range. A bare path takes all pages without a password,
            // and "||1" means an empty password and page 1.
            Assert.Equal(0, Run("pdfmerge", F("out.pdf"), single, F("enc.pdf") + "|pw|2-3", pdf + "||1").code);
            Assert.Equal(new[] { "single", "page2", "page3", "page1" }, FirstLines(PdfPages(F("out.pdf"))));
            // An encrypted source given without a password fails the whole merge.
            Assert.Equal(-1, Run("pdfmerge", F("bad.pdf"), F("enc.pdf")).code);
        }

        [Fact]
        public void PdfCompress_ShrinksImages_StampsFirstPages_OrExits2()
        {
            // Two noisy photos give a PDF with large images for the compressor to shrink.
            Run("imagelist2pdf", F("photos.pdf"), Picture("p1.png", 300, 200, true), Picture("p2.png", 300, 200, true));
            // With these arguments, quality 30, an empty field, stamp text 机密 and "1", the output
            // must be smaller and stamped.
            Assert.Equal(0, Run("pdfcompress", F("photos.pdf"), F("small.pdf"), "30", "", "机密", "1").code);
            Assert.True(new FileInfo(F("small.pdf")).Length < new FileInfo(F("photos.pdf")).Length);
            List<string> pages = PdfPages(F("small.pdf"));
            Assert.Contains("机", pages[0]);
            // The second page has no letters, so the stamp landed on the first page only.
            Assert.Equal("", pages[1]);
            string text = TextPdf("a", "nothing to shrink");
            // A text-only PDF has nothing to shrink. The command exits with 2, prints 无法压缩, and
            // writes no target.
            var result = Run("pdfcompress", text, F("same.pdf"), "30");
            Assert.Equal(2, result.code);
            Assert.Contains("无法压缩", result.output);
            Assert.False(File.Exists(F("same.pdf")));
        }

        [Fact]
        public void WrongCommandAndMissingSource_Fail()
        {
            var wrong = Run("nosuch", "x");
            // An unknown command prints 参数错误 as its last line and returns -1.
            Assert.Equal((-1, "参数错误"), (wrong.code, LastLine(wrong.output)));
            // The missing-source check is covered on both the PDF route and the Office route.
            foreach (string[] args in new[] { new[] { "pdfsplit", F("none.pdf"), F("o.pdf"), "", "" }, new[] { "file2pdf", F("none.docx"), F("o.pdf"), "" } })
            {
                var result = Run(args);
                Assert.Equal(-1, result.code);
                Assert.Contains("源文件不存在", result.output);
            }
        }

        [Fact]
        public void ParsePage_Rules()
        {
            // Arguments are range, page count, path and password. Reversed ranges come back
            // ascending.
            Assert.Equal(new[] { 2, 3 }, Util.ParsePage("2-3", 5, "", ""));
            Assert.Equal(new[] { 1, 2, 3 }, Util.ParsePage("3-1", 5, "", ""));
            // 9 exceeds the count of 5 and 0 is not a page, so both drop, and the duplicate 1 from
            // "0-1" is kept once, giving 1 and 3.
            Assert.Equal(new[] { 1, 3 }, Util.ParsePage("1,3,9,0-1", 5, "", ""));
            Assert.Empty(Util.ParsePage("0", 5, "", ""));
            // An empty range gives null, while "0" gives an empty list.
            Assert.Null(Util.ParsePage("", 5, "", ""));
            // With count -1, the count is read from the file, so the three-page PDF caps the range
            // to 2 and 3, even at int.MaxValue.
            Assert.Equal(new[] { 2, 3 }, Util.ParsePage("2-2147483647", -1, ThreePagePdf(), ""));
            // ParsePageList does not sort. Descending ranges expand descending and the list order
            // is kept, so "3-1,0-4" yields 3, 2, 1, then 4.
            Assert.Equal(new[] { 1, 2, 3, 5 }, Util.ParsePageList("1-3,5"));
            Assert.Equal(new[] { 3, 2, 1, 4 }, Util.ParsePageList("3-1,0-4"));
        }

        [Fact]
        public void Word_PageCountAndFile2Pdf_FollowPageBreaksAndRange()
        {
            Assert.Equal("3", LastLine(Run("pagecount", Sample("sample.docx"), "").output));
            // Even with range "0", all three pages are written.
            Assert.Equal(0, Run("file2pdf", Sample("sample.docx"), F("all.pdf"), "0").code);
            List<string> pages = PdfPages(F("all.pdf"));
            Assert.Equal(3, pages.Count);
            Assert.Contains("第一页：各地区收入均有增长。", pages[0]);
            Assert.Equal(0, Run("file2pdf", Sample("sample.docx"), F("part.pdf"), "2-3").code);
            // The partial conversion must match pages 2 and 3 of the full one exactly.
            Assert.Equal(pages.Skip(1), PdfPages(F("part.pdf")));
        }

        [Fact]
        public void File2Word_TakesSelectedPagesOfProtectedPdf()
        {
            Run("pdfencrypt", ThreePagePdf(), F("enc.pdf"), "pw");
            // Pages 2-3 are taken from the encrypted PDF using its password.
            Assert.Equal(0, Run("file2word", F("enc.pdf"), F("out.docx"), "2-3", "pw").code);
            Assert.Equal("2", LastLine(Run("pagecount", F("out.docx"), "").output));
            // A round trip back to PDF lets the page headings be checked.
            Run("file2pdf", F("out.docx"), F("back.pdf"), "");
            Assert.Equal(new[] { "page2", "page3" }, FirstLines(PdfPages(F("back.pdf"))));
        }

        [Fact]
        public void File2Word_WordToWordKeepsText()
        {
            // The docx-to-docx output is judged by rendering both files and comparing their text
            // page by page.
            Assert.Equal(0, Run("file2word", Sample("sample.docx"), F("word.docx"), "", "").code);
            Run("file2pdf", F("word.docx"), F("word.pdf"), "");
            Run("file2pdf", Sample("sample.docx"), F("sample.pdf"), "");
            Assert.Equal(PdfPages(F("sample.pdf")), PdfPages(F("word.pdf")));
        }

        [Fact]
        public void File2Word_ToDocFallsBackToPdfToWord2()
        {
            Run("file2pdf", Sample("sample.docx"), F("sample.pdf"), "");
            // The .doc output is counted after copying it to a .docx name, so the count passing
            // shows the file reads as a .docx package.
            Assert.Equal(0, Run("file2word", F("sample.pdf"), F("out.doc"), "", "").code);
            File.Copy(F("out.doc"), F("doc.docx"));
            Assert.Equal("3", LastLine(Run("pagecount", F("doc.docx"), "").output));
        }

        [Fact]
        public void ComClass_StopsAtLicenceCheck_ButCountsPages()
        {
            // SetLicense returns 0 for an arbitrary key. After that, the conversions return -1 and
            // write nothing.
            IAsposeLib lib = new CAsTools();
            Assert.Equal(0, lib.SetLicense("no key"));
            string output = Output(() =>
            {
                Assert.Equal(-1, lib.FileToPdf(Sample("sample.docx"), F("out.pdf"), ""));
                Assert.Equal(-1, lib.FileToWord(Sample("sample.docx"), F("out.docx"), "", ""));
                // GetPageCount returns 1 as a status, while the count of 3 goes to the console.
                Assert.Equal(1, lib.GetPageCount(Sample("sample.docx"), ""));
            });
            Assert.Equal("3", LastLine(output));
            Assert.False(File.Exists(F("out.pdf")) || File.Exists(F("out.docx")));
        }

        [Theory]
        [InlineData("sample.xlsx")]
        [InlineData("sample.xls")]
        public void Excel_PageCountAndFile2Pdf_ShowOneSheetAPage(string sample)
        {
            // Each of the three sheets renders as one page.
            Assert.Equal("3", LastLine(Run("pagecount", Sample(sample), "").output));
            Assert.Equal(0, Run("file2pdf", Sample(sample), F("all.pdf"), "").code);
            List<string> pages = PdfPages(F("all.pdf"));
            Assert.Equal(3, pages.Count);
            Assert.Contains("North", pages[0]);
            Assert.Contains("Rent", pages[1]);
            Assert.Contains("备注", pages[2]);
            // Range "2" picks the second sheet alone, with text identical to page 2 of the full
            // output.
            Assert.Equal(0, Run("file2pdf", Sample(sample), F("costs.pdf"), "2").code);
            Assert.Equal(new[] { pages[1] }, PdfPages(F("costs.pdf")));
        }

        [Fact]
        public void Pptx_PageCountAndFile2Pdf_PickSlides()
        {
            Assert.Equal("3", LastLine(Run("pagecount", Sample("sample.pptx"), "").output));
            // Range "1,3" gives two landscape pages holding slides one and three.
            Assert.Equal(0, Run("file2pdf", Sample("sample.pptx"), F("out.pdf"), "1,3").code);
            using (PdfDocument pdf = PdfDocument.Open(F("out.pdf")))
            {
                Assert.Equal(2, pdf.NumberOfPages);
                Assert.True(pdf.GetPage(1).Width > pdf.GetPage(1).Height);
            }
            List<string> pages = PdfPages(F("out.pdf"));
            Assert.Contains("one", pages[0]);
            Assert.Contains("three", pages[1]);
        }

        [Theory]
        [InlineData(".xlsx")]
        [InlineData(".xls")]
        public void File2Excel_MakesSheetPerPageWithCells(string extension)
        {
            // The encrypted PDF made from the workbook is the input.
            Run("file2pdf", Sample("sample.xlsx"), F("sheets.pdf"), "");
            Run("pdfencrypt", F("sheets.pdf"), F("enc.pdf"), "pw");
            Assert.Equal(0, Run("file2excel", F("enc.pdf"), F("out" + extension), "1-2", "pw").code);
            using (FileStream fs = File.OpenRead(F("out" + extension)))
            {
                // WorkbookFactory reads both .xls and .xlsx, so one check covers both outputs.
                IWorkbook book = WorkbookFactory.Create(fs);
                Assert.Equal(new[] { "1", "2" }, Enumerable.Range(0, book.NumberOfSheets).Select(book.GetSheetName));
                // One sheet is made per page, named by page number. Cells come back as strings,
                // e.g. B2 holds "1200".
                Assert.Equal("1200", book.GetSheetAt(0).GetRow(1).GetCell(1).StringCellValue);
                Assert.Equal("Rent", book.GetSheetAt(1).GetRow(0).GetCell(0).StringCellValue);
            }
        }

        [Fact]
        public void File2Ppt_MakesSlidePerPage()
        {
            Run("file2pdf", Sample("sample.xlsx"), F("sheets.pdf"), "");
            // Three PDF pages become three slides, which pagecount confirms.
            Assert.Equal(0, Run("file2ppt", F("sheets.pdf"), F("out.pptx"), "", "").code);
            Assert.Equal("3", LastLine(Run("pagecount", F("out.pptx"), "").output));
            Run("file2pdf", F("out.pptx"), F("slides.pdf"), "3");
            Assert.Contains("备注", PdfPages(F("slides.pdf"))[0]);
            // A .ppt target returns -1.
            Assert.Equal(-1, Run("file2ppt", F("sheets.pdf"), F("out.ppt"), "", "").code);
        }

        [Fact]
        public void Cad2Pdf_FitsPage_InObjectOrContrastColour()
        {
            // The arguments after the paths are a decimal background colour, a flag, then width
            // and height. Only the exit code is checked for colour.pdf.
            Assert.Equal(0, Run("cad2pdf", Sample("sample.dxf"), F("colour.pdf"), "16777215", "1", "800", "600").code);
            Assert.Equal(0, Run("cad2pdf", Sample("sample.dxf"), F("black.pdf"), "0", "0", "800", "600").code);
            using (PdfDocument pdf = PdfDocument.Open(F("black.pdf")))
            {
                UglyToad.PdfPig.Content.Page page = pdf.GetPage(1);
                // The page is exactly the requested 800 x 600 points.
                Assert.Equal((800.0, 600.0), (page.Width, page.Height));
                Assert.Equal("HOUSE A-1", string.Concat(page.Letters.Select(l => l.Value)));
                // On a black background with flag 0, the letters come out white.
                Assert.Equal((1.0, 1.0, 1.0), page.Letters[0].Color.ToRGBValues());
            }
        }

        /// <summary>
        /// The background colour is read as 0xRRGGBB: 255 is blue (0,0,255) and 16711680 (0xFF0000)
        /// is red.
        /// </summary>
        [Theory]
        [InlineData("out.png", 16777215, 255, 255, 255)]
        [InlineData("out.jpg", 255, 0, 0, 255)]
        [InlineData("out.bmp", 16711680, 255, 0, 0)]
        public void Cad2Image_DrawsOnBackgroundColour(string name, int back, int r, int g, int b)
        {
            Assert.Equal(0, Run("cad2image", Sample("sample.dxf"), F(name), back.ToString(), "1", "800", "600").code);
            using (var image = new Bitmap(F(name)))
            {
                Assert.Equal(new Size(800, 600), image.Size);
                Color corner = image.GetPixel(2, 2);
                // A summed channel tolerance of 30 allows for JPEG artefacts in the corner pixel.
                Assert.True(Math.Abs(corner.R - r) + Math.Abs(corner.G - g) + Math.Abs(corner.B - b) < 30);
                // Some pixel in the centre column must differ from the background, showing the
                // drawing was rendered.
                Assert.Contains(Enumerable.Range(0, 600), y => image.GetPixel(400, y) != corner);
            }
        }

        [Fact]
        public void CadFormat_SavesDrawingThatLoadsAgain()
        {
            Assert.Equal(0, Run("cadformat", Sample("sample.dxf"), F("out.dxf")).code);
            string[] lines = File.ReadAllLines(F("out.dxf")).Select(l => l.Trim()).ToArray();
            // The saved DXF must match the sample line by line, ignoring surrounding whitespace.
            Assert.Equal(File.ReadAllLines(Sample("sample.dxf")).Select(l => l.Trim()), lines);
            // Rendering the saved file again proves it loads.
            Assert.Equal(0, Run("cad2image", F("out.dxf"), F("again.png"), "0", "0", "80", "60").code);
            // A missing .dwg source fails with -1 and the 转换失败 message.
            var dwg = Run("cadformat", F("none.dwg"), F("x.dxf"));
            Assert.Equal(-1, dwg.code);
            Assert.Contains("转换失败", dwg.output);
        }
    }
}
