/*
 * Watches folders and turns each file dropped into one into a PDF. Start creates PDF, Finished and
 * work subfolders in each folder, attaches a FileSystemWatcher for top-level Created events, and
 * then blocks forever drawing a console spinner. For each new file, the handler moves it into work
 * under a random name, builds image models from it (one per TIFF page), and calls
 * ImageToPDF.GeneratePDF to write into PDF. On success, the work file moves to Finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ImageToPDFLib.Util;

using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;

namespace ImageToPDFLib
{
    public class Watcher
    {
        private List<string> _dirs;

        /// <summary>
        /// Folders missing at construction are dropped and are never watched, even if they appear
        /// later.
        /// </summary>
        public Watcher(IList<string> dirs)
        {
            _dirs = new List<string>();
            foreach (var dir in dirs)
            {
                if (Directory.Exists(dir))
                    _dirs.Add(dir);
            }
        }

        public void Start()
        {
            Console.WriteLine("infotext...");
            foreach (var dir in _dirs)
            {
                // Existence is checked again because a folder may be removed between construction
                // and Start.
                if (Directory.Exists(dir))
                {
                    Console.WriteLine(Path.GetFullPath(dir));

                    string destPath = Path.Combine(dir, "PDF");
                    string finishedPath = Path.Combine(dir, "Finished");
                    string workPath = Path.Combine(dir, "work");

                    // The subfolders lie inside the watched folder, but IncludeSubdirectories is
                    // false, so files written into them raise no further events.
                    CheckIfDirectoriesExist(destPath, finishedPath, workPath);

                    FileSystemWatcher watcher = new FileSystemWatcher();
                    watcher.Path = dir;
                    watcher.Created += new FileSystemEventHandler(watcher_Created);
                    watcher.IncludeSubdirectories = false;
                    watcher.EnableRaisingEvents = true;
                }
            }

            Console.WriteLine("\nObservation running...\n");
            string[] rotations = { @"-", @"\", @"|", @"-", @"/" };

            // x cycles 0 to 4 through the spinner characters, and the backspace overwrites the
            // previous one once a second. The loop never ends, so Start never returns while the
            // watchers raise their events on other threads.
            int x = 0;
            Console.Write(" ");
            while (true)
            {
                Console.Write("\b" + rotations[x]);
                Thread.Sleep(1000);
                if (++x == rotations.Length) x = 0;

            }
        }

        private static void watcher_Created(object sender, FileSystemEventArgs e)
        {
            // All three subfolders are taken from the new file's own folder, which is the watched
            // folder that raised the event.
            string destPath = Path.Combine(Path.GetDirectoryName(e.FullPath), "PDF");
            string finishedPath = Path.Combine(Path.GetDirectoryName(e.FullPath), "Finished");
            string workPath = Path.Combine(Path.GetDirectoryName(e.FullPath), "work");

            // The subfolders are created again in case they were deleted after Start.
            CheckIfDirectoriesExist(destPath, finishedPath, workPath);

            // The random name keeps the dropped file's extension.
            var workFilename = Path.Combine(workPath, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + Path.GetExtension(e.FullPath));

            // The creator may still hold the file, so the move is tried 11 times, 500 ms apart,
            // about 5 s in all; after the last failure the file is left where it was dropped and
            // the watching goes on.
            try
            {
                RetryUtility.RetryAction(() =>
                {
                    Console.WriteLine(".");
                    File.Move(e.FullPath, workFilename);
                }, 10, 500);
            }
            catch (Exception ex)
            {
                Console.WriteLine("File " + e.FullPath + " could not be moved: " + ex.Message);
                return;
            }

            // The PDF is named after the current ticks and the work file's random name, so events
            // in the same tick get names of their own.
            string targetFilename = Path.Combine(destPath, DateTime.Now.Ticks + "_" + Path.GetFileNameWithoutExtension(workFilename) + ".pdf");
            var images = new SafeObservable<ImageToPDFLib.Model.ImageModel>();

            // If the work file is gone, images stays empty and GeneratePDF is still called with
            // it.
            if (File.Exists(workFilename))
            {
                AddFile(images, workFilename);
            }

            ImageToPDFParameter parameter = new ImageToPDFParameter();

            if (ImageToPDF.GeneratePDF(images, targetFilename, null, parameter, true))
            {
                // The finished file gets back its original name. If that name is taken, the ticks
                // are appended with no separator: scan.png becomes something like scan638…png.
                var finishedFilename = Path.Combine(finishedPath, Path.GetFileName(e.FullPath));
                if (File.Exists(finishedFilename))
                {
                    finishedFilename = Path.Combine(finishedPath, Path.GetFileNameWithoutExtension(e.FullPath) + DateTime.Now.Ticks + Path.GetExtension(e.FullPath));
                }
                // When GeneratePDF returns false, this move is skipped and the file stays in work
                // under its random name.
                File.Move(workFilename, finishedFilename);
            }
        }

        /// <summary>
        /// Creates each of the three folders that is missing.
        /// </summary>
        private static void CheckIfDirectoriesExist(string destPath, string finishedPath, string workPath)
        {
            if (!Directory.Exists(destPath)) Directory.CreateDirectory(destPath);
            if (!Directory.Exists(finishedPath)) Directory.CreateDirectory(finishedPath);
            if (!Directory.Exists(workPath)) Directory.CreateDirectory(workPath);
        }

        /// <summary>
        /// Unsupported files only print a message and leave images unchanged. A TIFF is opened as a
        /// Bitmap just to count its pages, then disposed. Each page index from 0 to frames-1
        /// becomes its own TiffImageModel together with the total page count.
        /// </summary>
        private static void AddFile(SafeObservable<ImageToPDFLib.Model.ImageModel> images, string filename)
        {
            if (ImageUtilities.CheckFileFormat(filename))
            {
                if (ImageUtilities.IsTifImage(filename))
                {
                    var tiffImage = new System.Drawing.Bitmap(filename);

                    var frames = tiffImage.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page);
                    for (int frame = 0; frame < frames; frame++)
                    {
                        images.Add(new ImageToPDFLib.Model.TiffImageModel(filename, frame, frames));
                    }
                    tiffImage.Dispose();
                }
                else
                {
                    images.DoAdd(new ImageToPDFLib.Model.ImageModel(filename));
                }
            }
            else
            {
                Console.WriteLine("File format of " + filename + " is not supported. File is skipped.");
            }
        }
    }
}
