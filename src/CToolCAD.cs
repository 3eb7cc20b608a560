/*
 * Loads a CAD drawing with Aspose.CAD and writes it as a raster image, as a PDF, or through a
 * plain save to another path. The image and PDF routes share SetOptions, which turns a packed RGB
 * integer into the background colour, sets the page size and chooses how entity colours are drawn.
 * Each public method returns 1 on success and 0 when an exception is caught, printing the message
 * and stack trace instead of rethrowing.
 */
using Aspose.CAD.FileFormats.Cad;
using Aspose.CAD.ImageOptions;
using System;
using System.IO;
using Aspose.CAD;

class CToolCAD
{
    /// <summary>
    /// The output format comes only from outFile's extension; .jpg, .jpeg, .bmp and .png are
    /// handled, and any other extension skips every branch and returns 0 with no file written, even
    /// though the drawing was loaded.
    /// </summary>
    public static int Cad2Image(string files, string outFile, int backColor, bool bObjColor, int width, int height)
    {
        try
        {
            Aspose.CAD.Image img = Aspose.CAD.Image.Load(files);
            CadRasterizationOptions cadRasterOpt = new CadRasterizationOptions();
            SetOptions(ref cadRasterOpt, backColor, bObjColor, width, height);
            // Lowercasing makes ".PNG" and ".png" take the same branch.
            string ext = Path.GetExtension(outFile).ToLower();
            if (ext == ".jpg" || ext == ".jpeg")
            {
                JpegOptions op = new JpegOptions();
                // Every branch attaches the same rasterization options, so background, page size
                // and colour mode match whichever format is chosen.
                op.VectorRasterizationOptions = cadRasterOpt;
                img.Save(outFile, op);
                return 1;
            }
            else if (ext == ".bmp")
            {
                BmpOptions op = new BmpOptions();
                op.VectorRasterizationOptions = cadRasterOpt;
                img.Save(outFile, op);
                return 1;
            }
            else if (ext == ".png")
            {
                PngOptions op = new PngOptions();
                op.VectorRasterizationOptions = cadRasterOpt;
                img.Save(outFile, op);
                return 1;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(string.Format("转换失败：{0}{1}", e.Message, e.StackTrace));
        }
        return 0;
    }

    /// <summary>
    /// The result of Load is cast to CadImage, so a loaded image of another type throws here and
    /// ends in the catch, returning 0.
    /// </summary>
    public static int CadExportToPdf(string files, string outFile, int backColor, bool bObjColor, int width, int height)
    {
        try
        {
            //加载CAD文件
            CadImage cadImage = (CadImage)Aspose.CAD.Image.Load(files);
            
            //设置字体避免乱字
            var enumerator = cadImage.Styles.GetEnumerator();
            // Every text style's primary font is replaced with Arial before rendering; only the
            // in-memory drawing changes, not the source file.
            while (enumerator.MoveNext())
            {
                ((Aspose.CAD.FileFormats.Cad.CadTables.CadStyleTableObject)(enumerator.Current)).PrimaryFontName = "Arial";
            }

            CadRasterizationOptions cadRasterOpt = new CadRasterizationOptions();
            SetOptions(ref cadRasterOpt, backColor, bObjColor, width, height);
            var pdfOptions = new PdfOptions();
            pdfOptions.VectorRasterizationOptions = cadRasterOpt;
            cadImage.Save(outFile, pdfOptions);
            return 1;
        }
        catch (Exception e)
        {
            Console.WriteLine(string.Format("转换失败：{0}{1}", e.Message, e.StackTrace));
        }
        return 0;
    }

    public static int CadFormatConversion(string files, string outFile)
    {
        try
        {
            // No save options are passed, so no background, page size or colour mode from
            // SetOptions applies to this output.
            Aspose.CAD.Image img = Aspose.CAD.Image.Load(files);
            img.Save(outFile);
            return 1;
        }
        catch (Exception e)
        {
            Console.WriteLine(string.Format("转换失败：{0}{1}", e.Message, e.StackTrace));
        }
        return 0;
    }

    /// <summary>
    /// Fills the given rasterization options in place; the callers create the options, pass them
    /// here and then attach them to their save options.
    /// </summary>
    private static void SetOptions(ref CadRasterizationOptions cadRasterOpt, int backColor, bool bObjColor, int width, int height)
    {
        // Worked example: backColor 0x336699 gives R = 0x33 (51), G = 0x66 (102), B = 0x99 (153);
        // bits above the low 24, such as an alpha byte, are masked away.
        int R = (backColor & 0xff0000) >> 16;
        int G = (backColor & 0xff00) >> 8;
        int B = (backColor & 0xff);
        cadRasterOpt.BackgroundColor = Aspose.CAD.Color.FromArgb(R, G, B);

        // Width and height are passed through unchanged as the page size.
        cadRasterOpt.PageWidth = width;
        cadRasterOpt.PageHeight = height;
        
        // true draws each entity in its own colour; false selects the draw-colour mode instead.
        if (bObjColor)
        {
            cadRasterOpt.DrawType = CadDrawTypeMode.UseObjectColor;
        }
        else
        {
            cadRasterOpt.DrawType = CadDrawTypeMode.UseDrawColor;
        }
    }
}
