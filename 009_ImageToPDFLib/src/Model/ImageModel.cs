/*
 * Stands for one image file in the views and in PDF creation. The constructor records the path,
 * modification time and length; the properties derive the name, size texts, pixel size and rotated
 * WPF previews from them. The pixel size is read once by loading the image and then cached, while
 * Image opens a new GDI+ image on each read. Rotation is kept as a quarter-turn value, and
 * changing it raises change notices for the rotate/flip value and every preview so bound views
 * reload them. TiffImageModel stands for one frame of a multi-page TIFF: it saves that frame as a
 * temporary PNG for the previews, and its Image returns only that frame.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ImageToPDFLib.Util;
using ImageToPDFLib.ViewModel;

namespace ImageToPDFLib.Model
{
    /// <summary>An image file to be put into a PDF, with its rotation, selection and previews for the views.</summary>
    public class ImageModel : BaseViewModel, IImageModel
    {
        private Rotation m_Rotation = Rotation.Rotate0;
        private bool m_IsSelected;
        private System.Drawing.Size m_Size;

        public ImageModel(string path)
        {
            ImageFileFullPath = path;
            ImagePreviewFullPath = path;
            // FileInfo.Length throws FileNotFoundException when the file does not exist, so the
            // constructor fails for a missing file.
            FileInfo file = new FileInfo(path);
            ChangedDate = file.LastWriteTime;
            FileLength = file.Length;
        }

        public DateTime ChangedDate { get; private set; }
        public long FileLength { get; private set; }
        public string ImageFileFullPath { get; set; }

        /// <summary>The file the previews are made from: the image itself, or an extracted TIFF frame.</summary>
        public string ImagePreviewFullPath { get; set; }

        public virtual string Filename
        {
            get { return Path.GetFileName(ImageFileFullPath); }
        }

        /// <summary>The name shown and used for the image's bookmark.</summary>
        public virtual string Name
        {
            get { return Path.GetFileNameWithoutExtension(ImageFileFullPath); }
        }

        public string FileSize
        {
            get { return string.Format(new FileSizeFormatProvider(), "{0:fs}", FileLength); }
        }

        public string FormattedFileSize
        {
            // For example, the file-size text followed by " (800 x 600)". Reading it loads the
            // image if its size is not cached yet.
            get { return FileSize + " (" + ResolutionString + ")"; }
        }

        /// <summary>A new image object on every read: the caller disposes it.</summary>
        public virtual System.Drawing.Image Image
        {
            get { return System.Drawing.Image.FromFile(ImageFileFullPath); }
        }

        public System.Drawing.Size ImageSize
        {
            get
            {
                // An empty size means not read yet. An image that really is 0 x 0 is therefore
                // loaded again on every read.
                if (m_Size.IsEmpty)
                {
                    using (System.Drawing.Image image = Image)
                    {
                        m_Size = image.Size;
                    }
                }
                return m_Size;
            }
        }

        public int Height
        {
            get { return ImageSize.Height; }
            // Reading ImageSize first loads and caches the real size, so the width stays the
            // file's and only the height is replaced. No change notice is raised.
            set { m_Size = new System.Drawing.Size(ImageSize.Width, value); }
        }

        public long PixelCount
        {
            // The long cast keeps the product from overflowing int; for example, 50000 x 50000 =
            // 2,500,000,000 is above int.MaxValue.
            get { return (long)ImageSize.Width * ImageSize.Height; }
        }

        public string ResolutionString
        {
            get { return ImageSize.Width + " x " + ImageSize.Height; }
        }

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                m_IsSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        public Rotation ImageRotation
        {
            get { return m_Rotation; }
            set
            {
                m_Rotation = value;
                NotifyPropertyChanged("ImageRotation");
                NotifyPropertyChanged("ImageRotateFlipType");
                NotifyPropertyChanged("Thumbnail");
                NotifyPropertyChanged("Thumbnail128");
                NotifyPropertyChanged("FullSizeImageSource");
            }
        }

        public RotateFlipType ImageRotateFlipType
        {
            get
            {
                switch (m_Rotation)
                {
                    case Rotation.Rotate90: return RotateFlipType.Rotate90FlipNone;
                    case Rotation.Rotate180: return RotateFlipType.Rotate180FlipNone;
                    case Rotation.Rotate270: return RotateFlipType.Rotate270FlipNone;
                    default: return RotateFlipType.RotateNoneFlipNone;
                }
            }
        }

        public void RotateLeft()
        {
            // Adding 3 modulo 4 turns a quarter back without going negative, e.g. Rotate0 (0)
            // becomes 3, Rotate270. This relies on the Rotation values 0 to 3 standing for 0, 90,
            // 180 and 270 degrees.
            ImageRotation = (Rotation)(((int)m_Rotation + 3) % 4);
        }

        public void RotateRight()
        {
            // Wraps from Rotate270 (3) to Rotate0 (0).
            ImageRotation = (Rotation)(((int)m_Rotation + 1) % 4);
        }

        public ImageSource Thumbnail
        {
            get { return Preview(64); }
        }

        public ImageSource Thumbnail128
        {
            get { return Preview(128); }
        }

        public ImageSource FullSizeImageSource
        {
            get { return Preview(0); }
        }

        /// <summary>The preview, rotated, decoded at the given width (0 for full size); the file is not kept open.</summary>
        private ImageSource Preview(int width)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // OnLoad reads the whole file during EndInit, so the file is closed again afterwards.
            // Freeze makes the result read-only and usable from other threads.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(Path.GetFullPath(ImagePreviewFullPath));
            // A width of 0 decodes at natural size; any other width keeps the aspect ratio, e.g.
            // 64 for a 6400 x 4800 image gives 64 x 48.
            image.DecodePixelWidth = width;
            image.Rotation = m_Rotation;
            image.EndInit();
            image.Freeze();
            return image;
        }
    }

    /// <summary>One frame of a multi-page TIFF file; its preview is the frame saved as a PNG file.</summary>
    public class TiffImageModel : ImageModel
    {
        public TiffImageModel(string path, int frame, int frameCount)
            : base(path)
        {
            Frame = frame;
            FrameCount = frameCount;
            // A GUID name keeps the frames of one or many files from overwriting each other's
            // previews. Nothing shown here deletes the file.
            ImagePreviewFullPath = Path.Combine(PathHelper.GetTempPath(), Guid.NewGuid() + ".png");
            // Image is the override below, even inside this constructor. Frame is assigned before
            // this line, so the override selects the right frame.
            using (System.Drawing.Image image = Image)
            {
                image.Save(ImagePreviewFullPath, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        public int Frame { get; private set; }
        public int FrameCount { get; private set; }

        public override string Name
        {
            // Frame counts from 0 but is shown from 1, e.g. frame 0 of a 3-frame "scan.tif" gives
            // "scan (1/3)".
            get { return base.Name + " (" + (Frame + 1) + "/" + FrameCount + ")"; }
        }

        /// <summary>A new bitmap of this frame on every read: the caller disposes it.</summary>
        public override System.Drawing.Image Image
        {
            get
            {
                using (System.Drawing.Image file = System.Drawing.Image.FromFile(ImageFileFullPath))
                {
                    file.SelectActiveFrame(System.Drawing.Imaging.FrameDimension.Page, Frame);
                    // The new bitmap copies the active frame, so it stays valid after the file
                    // image is disposed. Its resolution is then set to the file's, replacing the
                    // new bitmap's default DPI.
                    Bitmap frame = new Bitmap(file);
                    frame.SetResolution(file.HorizontalResolution, file.VerticalResolution);
                    return frame;
                }
            }
        }
    }
}
