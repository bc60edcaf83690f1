/*
 * Loads images from bytes or files through Magick.NET and re-encodes them as PNG, so formats GDI+
 * cannot read, such as HEIC, become System.Drawing Bitmaps. It also resizes images, applies EXIF
 * rotation and checks file extensions. Each loader follows the same pipeline: MagickImage decodes,
 * Format is set to PNG, ToByteArray encodes, the shared ImageConverter builds the Bitmap, and a
 * fractional DPI is then rounded. The static constructor preloads the native Magick library on
 * Unix before any of these calls run. Returned Bitmaps belong to the caller, who disposes them.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using ImageMagick;
using NLog;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace IxdaLin.Utils
{
    public class ImageUtil
    {

        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Builds a GDI+ Image from the encoded PNG bytes; callers cast the result to Bitmap.
        /// </summary>
        static readonly ImageConverter _imageConverter = new ImageConverter();
        /// <summary>
        /// Extensions without a leading dot, matched by IsImgFile.
        /// </summary>
        static string[] imgfileextlist = new string[] { "bmp", "jpg", "jpeg", "png", "gif", "heic", "heif" };

 

        /// <summary>
        /// EXIF tag id for Orientation, whose standard values run from 1 to 8.
        /// </summary>
        const int exifOrientationID = 0x0112;


        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string file, int mode);

        /// <summary>
        /// On Linux, Magick.Native carries its own GLib. Loaded before its first call with RTLD_NOW | RTLD_DEEPBIND, it
        /// keeps to that copy instead of clashing with the system GLib that libgdiplus (System.Drawing) loads, which
        /// aborts the process.
        /// </summary>
        static ImageUtil()
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // Only Arm64 is told apart; every other process architecture loads the x64 file
                // name.
                string arch = RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ? "arm64" : "x64";
                // The library is looked up in the application base directory under its
                // architecture-specific file name.
                dlopen(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libMagick.Native-Q8-" + arch + ".dll.so"), 0x2 | 0x8);
            }
        }

        public static bool IsImgFile(string fileext)
        {
            bool blRet = false;
            // Compares the lower-cased extension without a dot, so "JPG" matches, while ".jpg",
            // null or "" return false.
            foreach (string ext in imgfileextlist)
            {
                if (!string.IsNullOrEmpty(fileext) && string.Equals(fileext.ToLower(), ext))
                {
                    blRet = true;
                    break;
                }
            }
            return blRet;


        }

        public static Bitmap GetImageFromByteArray(Byte[] byteArray)
        {
            Bitmap retImage = null;
            // Magick exceptions, including one for an unreadable format, propagate unchanged here;
            // the file loaders instead turn a missing delegate into ArgumentException.
            using (MagickImage mimage = new MagickImage(byteArray))
            {
                // Setting Format only chooses the encoding ToByteArray uses; the decoded pixels
                // stay as they are.
                mimage.Format = MagickFormat.Png;// for heic convert

                Byte[] bitMapData = mimage.ToByteArray();
                retImage = (Bitmap)_imageConverter.ConvertFrom(bitMapData);
                if (retImage != null)
                {
                    // Rounds half up, and only when either axis has a fraction: 71.998 dpi becomes
                    // (int)(72.498) = 72.
                    if (retImage.HorizontalResolution != (int)retImage.HorizontalResolution ||
                            retImage.VerticalResolution != (int)retImage.VerticalResolution)
                    {
                        // Correct a strange glitch that has been observed in the test program when converting
                        //  from a PNG file image created by CopyImage() - the dpi value readback from the DIB
                        //  sometimes differs from the value that is put in, in the third decimal place.
                        retImage.SetResolution((((int)(retImage.HorizontalResolution + 0.5f))),
                                                        (((int)(retImage.VerticalResolution + 0.5f))));
                    }

                }
            }

            return retImage;
        }

        public static Bitmap GetImageFromFile(string filefullpath)
        {
            Bitmap retImage = null;
            try
            {
                using (MagickImage mimage = new MagickImage(filefullpath))
                {
                    mimage.Format = MagickFormat.Png;// for heic convert
                    logger.Debug("mimage.Orientation:" + mimage.Orientation.ToString());
                    //following code is because png file being rotate after convert from heic to png
                    switch (mimage.Orientation)
                    {
                        // Undoes each non-normal EXIF orientation before encoding. Flop mirrors
                        // left-right, so mirrored TopRight needs only Flop and BottomRight a 180°
                        // turn, while the transposed orientations combine Flop with a ±90° turn.
                        // TopLeft, Undefined and any other value fall to default and leave the
                        // pixels as decoded.
                        case OrientationType.TopRight:
                            mimage.Flop();
                            break;
                        case OrientationType.BottomRight:
                            mimage.Rotate(180);
                            break;
                        case OrientationType.BottomLeft:
                            mimage.Flop();
                            mimage.Rotate(180);
                            break;
                        case OrientationType.LeftTop:
                            mimage.Flop();
                            mimage.Rotate(-90);
                            break;
                        case OrientationType.RightTop:
                            mimage.Rotate(90);
                            break;
                        case OrientationType.RightBottom:
                            mimage.Flop();
                            mimage.Rotate(90);
                            break;
                        case OrientationType.LeftBottom:
                            mimage.Rotate(-90);
                            break;
                        default:
                            break;
                    }

                    Byte[] bitMapData = mimage.ToByteArray();
                    retImage = (Bitmap)_imageConverter.ConvertFrom(bitMapData);
                    if (retImage != null)
                    {

                        if (retImage.HorizontalResolution != (int)retImage.HorizontalResolution ||
                             retImage.VerticalResolution != (int)retImage.VerticalResolution)
                        {
                            retImage.SetResolution((((int)(retImage.HorizontalResolution + 0.5f))),
                                                            (((int)(retImage.VerticalResolution + 0.5f))));
                        }
                    }
                }
            }
            catch (MagickMissingDelegateErrorException)
            {
                // Only a missing-delegate error, meaning no decoder for the input, becomes
                // ArgumentException; other Magick exceptions propagate unchanged.
                throw new ArgumentException("Unreconized File!");
            }

            return retImage;
        }

        public static Bitmap GetResizedImageFromFile(string filefullpath, int width, int height)
        {
            Bitmap retImage = null;
            try
            {
                using (MagickImage mimage = new MagickImage(filefullpath))
                {
                    mimage.Format = MagickFormat.Png;// for heic convert
                    Byte[] bitMapData = mimage.ToByteArray();
                    // This intermediate Bitmap is disposed once ResizeImage has drawn from it; the
                    // returned image is a separate Bitmap of width × height.
                    using (Bitmap sourceimage = (Bitmap)_imageConverter.ConvertFrom(bitMapData))
                    {
                        if (sourceimage != null)
                        {
                            if (sourceimage.HorizontalResolution != (int)sourceimage.HorizontalResolution ||
                                sourceimage.VerticalResolution != (int)sourceimage.VerticalResolution)
                            {
                                sourceimage.SetResolution((((int)(sourceimage.HorizontalResolution + 0.5f))),
                                                                (((int)(sourceimage.VerticalResolution + 0.5f))));
                            }
                        }
                        retImage = ResizeImage(sourceimage, width, height);
                    }
                }
            }
            catch (MagickMissingDelegateErrorException)
            {
                throw new ArgumentException("Unreconized File!");
            }

            return retImage;
        }


        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            var resizedPoint = new Point(0, 0);
            var destX = 0;
            var destY = 0;
            var destWidth = width;
            var destHeight = height;

            // A portrait source is scaled to the target width and a landscape or square one to the
            // target height, keeping the aspect ratio with integer division. For 100×200 into
            // 50×50: destHeight = 200·50/100 = 100 and destY = (50 − 100)/2 = −25.
            if (image.Width < image.Height)
            {
                destHeight = (image.Height * width / image.Width);
                destY = (height - destHeight) / 2;
            }
            else
            {
                destWidth = (image.Width * height / image.Height);
                destX = (width - destWidth) / 2;
            }

            // The destination rectangle always starts at (0,0); destX and destY go to DrawImage as
            // the source origin. Whatever extends past the width × height canvas is clipped.
            var destRect = new Rectangle(resizedPoint.X, resizedPoint.Y, destWidth, destHeight);

            var destImage = new Bitmap(width, height);

            // Copies the source DPI so the output keeps the same resolution metadata.
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (Graphics g = Graphics.FromImage(destImage))
            {
                // SourceCopy writes pixels, alpha included, instead of blending them with the
                // canvas's initial transparent pixels.
                g.CompositingMode = CompositingMode.SourceCopy;
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;

                using (var wrapMode = new ImageAttributes())
                {
                    // TileFlipXY mirrors pixels beyond the source edges, so the bicubic filter
                    // samples image data at the borders instead of fading to transparent.
                    wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                    g.DrawImage(image, destRect, destX, destY, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }


        public static System.Drawing.Image ExifRotate(System.Drawing.Image img)
        {
            // An image without an Orientation tag is returned unchanged.
            if (!img.PropertyIdList.Contains(exifOrientationID))
                return img;

            var prop = img.GetPropertyItem(exifOrientationID);
            int val = BitConverter.ToUInt16(prop.Value, 0);
            var rot = System.Drawing.RotateFlipType.RotateNoneFlipNone;

            // Picks the rotation by value pairs, then adds FlipX for the mirrored values 2, 4, 5
            // and 7. Value 5 gives Rotate90FlipNone | RotateNoneFlipX = Rotate90FlipX, 2 gives a
            // plain FlipX, and 1 or an unknown value leaves rot at none.
            if (val == 3 || val == 4)
                rot = System.Drawing.RotateFlipType.Rotate180FlipNone;
            else if (val == 5 || val == 6)
                rot = System.Drawing.RotateFlipType.Rotate90FlipNone;
            else if (val == 7 || val == 8)
                rot = System.Drawing.RotateFlipType.Rotate270FlipNone;

            if (val == 2 || val == 4 || val == 5 || val == 7)
                rot |= System.Drawing.RotateFlipType.RotateNoneFlipX;

            if (rot != System.Drawing.RotateFlipType.RotateNoneFlipNone)
            {
                // RotateFlip changes img in place, so the returned object is the same instance
                // that was passed in.
                img.RotateFlip(rot);
            }

            return img;
        }


        /// <summary>
        /// not necessary to convert
        /// </summary>
        /// <param name="byteArray"></param>
        public void TestConvertImage(byte[] byteArray)
        {
            using (MagickImage mimage = new MagickImage(byteArray))
            {
                mimage.Format = MagickFormat.Png;// for heic convert  
                byte[] binaryData = mimage.ToByteArray();
            }
        }

    }

}
