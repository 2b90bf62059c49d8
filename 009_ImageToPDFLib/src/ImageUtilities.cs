using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace ImageToPDFLib
{
    public static class ImageUtilities
    {
        private static readonly string[] SupportedExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff" };

        /// <summary>Whether the file is an image the library can put into a PDF, by its extension.</summary>
        public static bool CheckFileFormat(string filename)
        {
            return SupportedExtensions.Contains(Path.GetExtension(filename).ToLowerInvariant());
        }

        public static bool IsTifImage(string filename)
        {
            string extension = Path.GetExtension(filename).ToLowerInvariant();
            return extension == ".tif" || extension == ".tiff";
        }

        /// <summary>A copy of the image at the given pixel size, resampled with high quality.</summary>
        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            Bitmap result = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            // The same physical size at the new pixel count; an image of unknown resolution keeps the default.
            if (image.HorizontalResolution > 0 && image.VerticalResolution > 0)
            {
                result.SetResolution(image.HorizontalResolution * width / image.Width, image.VerticalResolution * height / image.Height);
            }
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.DrawImage(image, new Rectangle(0, 0, width, height));
            }
            return result;
        }

        /// <summary>Saves the image as a JPEG file of the given quality (0 to 100).</summary>
        public static void SaveJpeg(string path, Image image, int quality)
        {
            ImageCodecInfo jpeg = ImageCodecInfo.GetImageEncoders().First(e => e.MimeType == "image/jpeg");
            using (EncoderParameters parameters = new EncoderParameters(1))
            {
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
                image.Save(path, jpeg, parameters);
            }
        }

        /// <summary>A grey-scale 8 bits per pixel copy of the bitmap at the given size.</summary>
        public static Bitmap BitmapTo8Bpp(Bitmap bitmap, int width, int height)
        {
            using (Bitmap resized = ResizeImage(bitmap, width, height))
            {
                Bitmap result = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
                ColorPalette palette = result.Palette;
                for (int i = 0; i < 256; i++)
                {
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                }
                result.Palette = palette;
                BitmapData data = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                byte[] row = new byte[data.Stride];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color color = resized.GetPixel(x, y);
                        row[x] = (byte)(0.299 * color.R + 0.587 * color.G + 0.114 * color.B);
                    }
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
                }
                result.UnlockBits(data);
                return result;
            }
        }

        /// <summary>
        /// The angle in degrees (-20 to 20) by which the text lines of a scanned page are tilted, found with a Hough
        /// transform over the lower edges of dark pixels: the angle whose lines gather those edges best wins.
        /// </summary>
        public static double GetSkewAngle(Bitmap bitmap)
        {
            const double range = 20, step = 0.2;
            int angles = (int)(2 * range / step) + 1;
            int diagonal = (int)Math.Ceiling(Math.Sqrt((double)bitmap.Width * bitmap.Width + (double)bitmap.Height * bitmap.Height));
            int[,] hough = new int[angles, 2 * diagonal + 1];
            double[] sin = new double[angles], cos = new double[angles];
            for (int i = 0; i < angles; i++)
            {
                double radians = (-range + i * step) * Math.PI / 180;
                sin[i] = Math.Sin(radians);
                cos[i] = Math.Cos(radians);
            }
            for (int y = 0; y < bitmap.Height - 1; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    if (IsDark(bitmap.GetPixel(x, y)) && !IsDark(bitmap.GetPixel(x, y + 1)))
                    {
                        for (int i = 0; i < angles; i++)
                        {
                            hough[i, (int)(y * cos[i] - x * sin[i]) + diagonal]++;
                        }
                    }
                }
            }
            int best = angles / 2;
            long bestScore = 0;
            for (int i = 0; i < angles; i++)
            {
                long score = 0;
                for (int d = 0; d <= 2 * diagonal; d++)
                {
                    score += (long)hough[i, d] * hough[i, d];
                }
                if (score > bestScore)
                {
                    bestScore = score;
                    best = i;
                }
            }
            return -range + best * step;
        }

        /// <summary>The image as PNG data, for PDF images made from a GDI+ image.</summary>
        public static Stream ToPngStream(Image image)
        {
            MemoryStream stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            return stream;
        }

        private static bool IsDark(Color color)
        {
            return color.GetBrightness() < 0.55f;
        }
    }
}
