// Stand-in of XNA on the phone: Microsoft.Xna.Framework.Media picture library (pictures saved as files in the phone data folder's pictures).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Xna.Framework { internal static class XnaFrameworkNamespace { } }

namespace Microsoft.Xna.Framework.Media
{
    public sealed class MediaLibrary : IDisposable
    {
        internal static string Folder { get { var d = Path.Combine(Microsoft.Phone.StandIn.Phone.DataFolder, "pictures"); Directory.CreateDirectory(d); return d; } }

        public PictureCollection Pictures => new PictureCollection(Directory.GetFiles(Folder).OrderBy(File.GetLastWriteTimeUtc).Select(f => new Picture(f)).ToList());

        public Picture SavePicture(string name, Stream source)
        {
            var file = Path.Combine(Folder, Path.GetFileName(name));
            for (int i = 2; File.Exists(file); i++) file = Path.Combine(Folder, Path.GetFileNameWithoutExtension(name) + " (" + i + ")" + Path.GetExtension(name));
            using (var f = File.Create(file)) source.CopyTo(f);
            return new Picture(file);
        }

        public void Dispose() { }
    }

    public sealed class PictureCollection : IEnumerable<Picture>
    {
        readonly List<Picture> _items;
        internal PictureCollection(List<Picture> items) { _items = items; }
        public int Count => _items.Count;
        public Picture this[int index] => _items[index];
        public IEnumerator<Picture> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    public sealed class Picture
    {
        readonly string _file;
        internal Picture(string file) { _file = file; }
        public string Name => Path.GetFileName(_file);
        public Stream GetImage() => File.OpenRead(_file);
        /// <summary>
        /// This opens the full picture file here; the platform returns a smaller thumbnail image.
        /// </summary>
        public Stream GetThumbnail() => File.OpenRead(_file);
    }
}
