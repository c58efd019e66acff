/*
 * Stores and loads cached images in the app's isolated storage. CacheImage writes a downloaded
 * stream into a folder and creates the folder if needed. IsImageCached checks whether a file
 * exists. LoadCachedImage opens a file for reading. The two ImageSource loaders decode a named
 * file, or the first .jpg in a folder, into a BitmapImage. Failures do not throw: the loaders
 * return null and CacheImage returns false. GetParseFileName takes the last segment of a URL to
 * use as the cache file name.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using System.IO;
using System.Windows.Resources;


namespace SeldaDex._0.PublicInc
{
    public class LocalFileMan
    {
        /// <summary>
        /// 从本地文件夹目录加载首个文件图片
        /// </summary>
        /// <param name="cachePath">文件夹目录</param>
        public static ImageSource LoadFirstImageSourceFromPath(string cachePath)
        {
            BitmapImage image = null;
            try
            {
                // Any exception from finding, opening or decoding the file is caught below, and
                // the method then returns null. The stream is disposed once SetSource has read it.
                using (Stream ImageStream = LoadFirstImageStreamFromPath(cachePath))
                {
                    image = new BitmapImage();
                    image.SetSource(ImageStream);
                }

                return image;
            }
            catch (Exception err)
            {
                image = null;
            }
            return image;
        }

        public static Stream LoadFirstImageStreamFromPath(string cachePath)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.DirectoryExists(cachePath))
            {
                try
                {
                    string searchPath = System.IO.Path.Combine(cachePath, "*.jpg");
                    // The search gives back bare file names, not paths, which is why cachePath is
                    // passed again to LoadCachedImage. "First" means whatever order the store
                    // returns, because the names are not sorted.
                    string[] fileNames = store.GetFileNames(searchPath);
                    if (fileNames.Length > 0)
                    {
                        // Only the first match is opened. A folder that exists but holds no .jpg
                        // files falls through to null, as does a missing folder or a search that
                        // throws.
                        return LocalFileMan.LoadCachedImage(fileNames[0], cachePath);
                    }
                }
                catch (Exception err)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// 从本地文件加载图片
        /// </summary>
        public static ImageSource LoadImageSourceFromFilePath(string imagePath)
        {
            BitmapImage image = null;
            try
            {
                IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                if (store.FileExists(imagePath))
                {
                    image = new BitmapImage();
                    // The full path goes in as the name with an empty folder, and Path.Combine("",
                    // "dir/a.jpg") returns "dir/a.jpg" unchanged.
                    using (Stream imageStream = LocalFileMan.LoadCachedImage(imagePath,""))
                        image.SetSource(imageStream);
                }
            }
            catch (Exception err)
            {
                image = null;
            }
            return image;
        }

        /// <summary>
        /// 加载独立存储文件里面的图片
        /// </summary>
        public static Stream LoadCachedImage(string imageName, string imageFolder)
        {
            // Returns null when the file is absent. Otherwise the caller owns the open read stream
            // and must dispose it.
            string path = System.IO.Path.Combine(imageFolder, imageName);
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (iso.FileExists(path) == false)
                {
                    return null;
                }
                // return contents of the file as a stream
                return iso.OpenFile(path, FileMode.Open, FileAccess.Read);
            }
        }

        /// <summary>
        /// 用于获取文件的文件名称
        /// </summary>
        public static string GetParseFileName(string url)
        {
            string imageName = url;
            int i = imageName.LastIndexOf("/");
            // "a/b/c.jpg" gives "c.jpg". A string with no slash, or one ending in a slash such as
            // "a/b/", comes back unchanged.
            if (i != -1 && i != imageName.Length - 1)
            {
                imageName = imageName.Substring(i + 1, imageName.Length - i - 1);
            }
            return imageName;
        }


        /// <summary>
        /// 判断是否下载图片成功
        /// </summary>
        public static bool IsImageCached(string cachePath, string imageName)
        {
            // Only checks that the file exists, so a zero-length or partly written file still
            // counts as cached.
            string path = System.IO.Path.Combine(cachePath, imageName);
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (iso.FileExists(path))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 缓存网络图片到本机独立存储
        /// </summary>
        public static bool CacheImage(Stream source, string imagename,string imagefolder)
        {
            string path = System.IO.Path.Combine(imagefolder, imagename);
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                try
                {
                    // The folder must exist before OpenFile can create the file inside it.
                    if (!iso.DirectoryExists(imagefolder))
                    {
                        iso.CreateDirectory(imagefolder);
                    }
                    // Create cuts an older copy short, so none of its tail is left behind.
                    using (IsolatedStorageFileStream isoFileStream = iso.OpenFile(path, FileMode.Create, FileAccess.Write))
                    {
                        isoFileStream.Position = 0;
                        // Copied until the source ends, however few bytes each read returns.
                        source.CopyTo(isoFileStream);
                        isoFileStream.Flush();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // Any storage or copy error becomes false. The store is still disposed by the
                    // using block.
                    return false;
                }
            }
        }
    }
}
