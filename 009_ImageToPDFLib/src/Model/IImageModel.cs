/*
 * Describes an image taken into a PDF job: its file data (name, path, date, length, formatted
 * size), its pixel size and resolution, and its WPF sources for full view and thumbnails. It also
 * exposes a System.Drawing image, a rotation that RotateLeft and RotateRight change, and a
 * selection flag.
 */
using System;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ImageToPDFLib.Model
{
    public interface IImageModel
    {
        DateTime ChangedDate { get; }
        long FileLength { get; }
        string Filename { get; }
        string FileSize { get; }
        string FormattedFileSize { get; }
        ImageSource FullSizeImageSource { get; }
        int Height { get; set; }
        System.Drawing.Image Image { get; }
        string ImageFileFullPath { get; set; }
        string ImagePreviewFullPath { get; set; }
        RotateFlipType ImageRotateFlipType { get; }
        Rotation ImageRotation { get; set; }
        Size ImageSize { get; }
        bool IsSelected { get; set; }
        string Name { get; }
        long PixelCount { get; }
        string ResolutionString { get; }
        void RotateLeft();
        void RotateRight();
        ImageSource Thumbnail { get; }
        ImageSource Thumbnail128 { get; }
    }
}
