using System;
using System.Collections.Generic;
using System.Linq;
using ImageToPDFLib;
using ImageToPDFLib.Misc;
using ImageToPDFLib.Model;

namespace ImageToPdfConsole
{
    /// <summary>
    /// Example caller of the PDF library:
    ///   images OUT.pdf IMAGE...      one PDF of the images, one per A4 page (TIFF files give one page per frame)
    ///   combine OUT.pdf PDF...       the PDFs one after another, with a bookmark per file
    ///   merge OUT.pdf SOURCE...      images (a page each) and PDFs or their page ranges (file.pdf:2-3), with bookmarks
    ///   watch FOLDER...              hot folders: each image dropped in becomes a PDF in FOLDER\PDF
    /// </summary>
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: ImageToPdfConsole images OUT.pdf IMAGE... | combine OUT.pdf PDF... | merge OUT.pdf IMAGE|PDF[:START-END]... | watch FOLDER...");
                return 1;
            }
            string[] inputs = args.Skip(2).ToArray();
            switch (args[0])
            {
                case "images":
                    return Images(args[1], inputs);
                case "combine":
                    List<MergingSource> sources = inputs.Select(f => new MergingSource { filename = f, startPage = 1, endPage = PdfMerger.GetPageCount(f) }).ToList();
                    PdfMerger.CombineMultiplePDFs(sources, args[1], true, false, false);
                    Console.WriteLine("{0}: {1} pages", args[1], PdfMerger.GetPageCount(args[1]));
                    return 0;
                case "merge":
                    PdfMerger.MergePDFs(inputs.Select(ToSource).ToList(), args[1], false, new System.Drawing.Font("Arial", 10), 90, true);
                    Console.WriteLine("{0}: {1} pages", args[1], PdfMerger.GetPageCount(args[1]));
                    return 0;
                case "watch":
                    new Watcher(args.Skip(1).ToList()).Start();
                    return 0;
            }
            return 1;
        }

        // IMAGE, PDF (all pages) or PDF:RANGE, the range as the library reads it ("2-3", "-3", "2-").
        static MergingSource ToSource(string argument)
        {
            int colon = argument.LastIndexOf(':');
            string range = colon > 1 ? argument.Substring(colon + 1) : null;
            MergingSource source = new MergingSource { filename = range == null ? argument : argument.Substring(0, colon) };
            if (source.filename.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                int count = PdfMerger.GetPageCount(source.filename);
                List<int> pages = RangeParser.Parse(range ?? "1-", 1, count).ToList();
                source.startPage = pages.First();
                source.endPage = pages.Last();
            }
            return source;
        }

        // Kept apart from Main: it needs the WPF assemblies, which only Windows has.
        static int Images(string output, string[] inputs)
        {
            SafeObservable<ImageModel> images = new SafeObservable<ImageModel>();
            foreach (string file in inputs.Where(ImageUtilities.CheckFileFormat))
            {
                if (ImageUtilities.IsTifImage(file))
                {
                    using (System.Drawing.Image tiff = System.Drawing.Image.FromFile(file))
                    {
                        int frames = tiff.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page);
                        for (int frame = 0; frame < frames; frame++)
                        {
                            images.DoAdd(new TiffImageModel(file, frame, frames));
                        }
                    }
                }
                else
                {
                    images.DoAdd(new ImageModel(file));
                }
            }
            ImageToPDFParameter parameter = new ImageToPDFParameter { CreateBookmarks = true };
            return ImageToPDF.GeneratePDF(images, output, null, parameter, true) ? 0 : 2;
        }
    }
}
