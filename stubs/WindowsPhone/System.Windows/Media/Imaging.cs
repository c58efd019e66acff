// Stand-in of the Windows Phone platform: System.Windows.Media.Imaging (bitmaps keep their bytes; size read from the JPEG/PNG header; nothing decoded).
using System;
using System.IO;

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; internal set; }
        public int PixelHeight { get; internal set; }

        // The encoded picture this bitmap holds (JPEG or PNG) and the size its header gives.
        internal byte[] Bytes;
        internal int BytesWidth, BytesHeight;

        public virtual void SetSource(Stream streamSource)
        {
            if (streamSource == null) throw new ArgumentNullException(nameof(streamSource));
            var b = ReadAll(streamSource);
            if (!ImageHeader.TryRead(b, out var w, out var h)) throw new Exception("The image could not be decoded.");
            Bytes = b; BytesWidth = PixelWidth = w; BytesHeight = PixelHeight = h;
        }

        internal static byte[] ReadAll(Stream s)
        {
            var ms = new MemoryStream();
            s.CopyTo(ms);
            return ms.ToArray();
        }
    }

    public sealed class BitmapImage : BitmapSource
    {
        Uri _uri;
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public event EventHandler<RoutedEventArgs> ImageOpened;
        internal bool Opened;
        void RaiseOpened() { Opened = true; ImageOpened?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }

        // A package URI ("/Resources/Images/x.jpg" or "Assembly;component/x") is read at once; web URIs are only kept.
        public Uri UriSource
        {
            get => _uri;
            set
            {
                _uri = value;
                Bytes = null; PixelWidth = PixelHeight = 0; Opened = false;
                if (value == null) return;
                // A web picture that fails to download or cannot be read is dropped without any
                // event, since this stub has no ImageFailed event, which the platform's
                // BitmapImage raises in that case.
                if (value.IsAbsoluteUri && (value.Scheme == "http" || value.Scheme == "https")) { Download(value); return; }
                try
                {
                    var info = Application.GetResourceStream(value);
                    if (info == null) return;
                    // A package resource that is missing or unreadable leaves the bitmap empty
                    // without any event, where the platform raises ImageFailed.
                    using (info.Stream) SetSource(info.Stream);
                }
                catch (Exception) { }
            }
        }

        static readonly System.Net.Http.HttpClient _http = new System.Net.Http.HttpClient();

        // Web pictures are fetched (through the default proxy) and opened on the UI thread, as the phone does.
        void Download(Uri uri)
        {
            var d = Dispatcher;
            d.AddPending(1);
            System.Threading.Tasks.Task.Run(async () =>
            {
                byte[] b = null;
                try { b = await _http.GetByteArrayAsync(uri); } catch (Exception) { }
                d.Post(() =>
                {
                    if (_uri != uri) return;
                    if (b != null && ImageHeader.TryRead(b, out var w, out var h)) { Bytes = b; BytesWidth = PixelWidth = w; BytesHeight = PixelHeight = h; RaiseOpened(); }
                });
                d.AddPending(-1);
            });
        }

        public override void SetSource(Stream streamSource)
        {
            base.SetSource(streamSource);
            Opened = false;
            Dispatcher.Post(RaiseOpened);
        }
    }

    public sealed class WriteableBitmap : BitmapSource
    {
        int[] _pixels;
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            if (pixelWidth < 0 || pixelHeight < 0) throw new ArgumentOutOfRangeException();
            PixelWidth = pixelWidth; PixelHeight = pixelHeight;
        }
        public WriteableBitmap(BitmapSource source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            PixelWidth = source.PixelWidth; PixelHeight = source.PixelHeight;
            Bytes = source.Bytes; BytesWidth = source.BytesWidth; BytesHeight = source.BytesHeight;
        }

        /// <summary>
        /// Always zeros until the caller writes them, since no picture is decoded, even for a
        /// bitmap made from a BitmapSource or loaded with LoadJpeg, where the platform fills Pixels
        /// with the decoded image.
        /// </summary>
        public int[] Pixels => _pixels ??= new int[(long)PixelWidth * PixelHeight];

        // Keeps the rendered image's picture when it is a bitmap of this very size; otherwise the content is blank.
        public void Render(UIElement element, Transform transform)
        {
            if (element is System.Windows.Controls.Image img && img.Source is BitmapSource src && src.Bytes != null
                && src.BytesWidth == PixelWidth && src.BytesHeight == PixelHeight && !(transform is TranslateTransform t && t.Y != 0))
            { Bytes = src.Bytes; BytesWidth = src.BytesWidth; BytesHeight = src.BytesHeight; }
            else Bytes = null;
        }

        public void Invalidate() { }

        internal void Load(byte[] b, int w, int h) { Bytes = b; BytesWidth = w; BytesHeight = h; _pixels = null; }
    }

    public static class Extensions
    {
        public static void LoadJpeg(this WriteableBitmap bitmap, Stream sourceStream)
        {
            if (bitmap == null || sourceStream == null) throw new ArgumentNullException();
            var b = BitmapSource.ReadAll(sourceStream);
            if (!ImageHeader.TryRead(b, out var w, out var h) || b[0] != 0xFF) throw new ArgumentException("Not a JPEG stream.");
            bitmap.Load(b, w, h);
        }

        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            if (bitmap == null || targetStream == null) throw new ArgumentNullException();
            var b = bitmap.Bytes;
            // Quality and orientation are ignored and nothing is encoded from Pixels: the stored
            // JPEG bytes are written unchanged when their size matches the target, and a mid-grey
            // JPEG of the target size otherwise, unlike the platform, which scales and encodes the
            // bitmap's pixels.
            if (b != null && b.Length > 2 && b[0] == 0xFF && bitmap.BytesWidth == targetWidth && bitmap.BytesHeight == targetHeight) targetStream.Write(b, 0, b.Length);
            else { var g = ImageHeader.GrayJpeg(targetWidth, targetHeight); targetStream.Write(g, 0, g.Length); }
        }
    }

    static class ImageHeader
    {
        // Pixel size from a JPEG SOFn segment or a PNG IHDR chunk.
        internal static bool TryRead(byte[] b, out int w, out int h)
        {
            w = h = 0;
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return w > 0 && h > 0;
            }
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < b.Length)
            {
                if (b[i] != 0xFF) { i++; continue; }
                int m = b[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
                if (m == 0xD9 || m == 0xDA) return false;
                int len = (b[i + 2] << 8) | b[i + 3];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = (b[i + 5] << 8) | b[i + 6];
                    w = (b[i + 7] << 8) | b[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + len;
            }
            return false;
        }

        // A valid baseline greyscale JPEG of the given size, every pixel mid grey.
        internal static byte[] GrayJpeg(int w, int h)
        {
            w = Math.Max(1, w); h = Math.Max(1, h);
            var ms = new MemoryStream();
            void Put(params int[] v) { foreach (var x in v) ms.WriteByte((byte)x); }
            Put(0xFF, 0xD8);
            Put(0xFF, 0xDB, 0, 67, 0); for (int i = 0; i < 64; i++) Put(1);
            Put(0xFF, 0xC0, 0, 11, 8, h >> 8, h & 255, w >> 8, w & 255, 1, 1, 0x11, 0);
            Put(0xFF, 0xC4, 0, 20, 0x00, 1); for (int i = 0; i < 15; i++) Put(0); Put(0);
            Put(0xFF, 0xC4, 0, 20, 0x10, 1); for (int i = 0; i < 15; i++) Put(0); Put(0);
            Put(0xFF, 0xDA, 0, 8, 1, 1, 0x00, 0, 63, 0);
            long blocks = (long)((w + 7) / 8) * ((h + 7) / 8);
            ms.Write(new byte[(blocks * 2 + 7) / 8], 0, (int)((blocks * 2 + 7) / 8));
            Put(0xFF, 0xD9);
            return ms.ToArray();
        }
    }
}
