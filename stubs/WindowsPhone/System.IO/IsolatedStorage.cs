// Stand-in of the Windows Phone platform: System.IO.IsolatedStorage (the app's store under the phone data folder, phone path rules; in-memory settings).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Phone.StandIn;

namespace System.IO.IsolatedStorage
{
    public class IsolatedStorageException : Exception
    {
        public IsolatedStorageException(string message) : base(message) { }
    }

    public sealed class IsolatedStorageFile : IDisposable
    {
        readonly string _root;

        IsolatedStorageFile(string root) { _root = root; Directory.CreateDirectory(root); }

        public static IsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorageFile(Path.Combine(Phone.DataFolder, "isolated"));

        // '/' and '\' both separate; leading separators are ignored (the store is the root).
        internal string Full(string path)
        {
            var parts = (path ?? throw new ArgumentNullException(nameof(path))).Split('/', '\\').Where(p => p.Length > 0 && p != ".");
            return Path.Combine(new[] { _root }.Concat(parts).ToArray());
        }

        public bool FileExists(string path) => File.Exists(Full(path));
        public bool DirectoryExists(string path) => Directory.Exists(Full(path));
        public void CreateDirectory(string dir) => Directory.CreateDirectory(Full(dir));

        public void DeleteFile(string file)
        {
            if (!File.Exists(Full(file))) throw new IsolatedStorageException("Unable to delete file.");
            File.Delete(Full(file));
        }

        public void DeleteDirectory(string dir)
        {
            var f = Full(dir);
            if (!Directory.Exists(f) || Directory.EnumerateFileSystemEntries(f).Any()) throw new IsolatedStorageException("Unable to delete directory.");
            Directory.Delete(f);
        }

        public string[] GetFileNames() => GetFileNames("*");
        public string[] GetFileNames(string searchPattern) => Search(searchPattern, (d, p, o) => Directory.GetFiles(d, p, o));
        public string[] GetDirectoryNames() => GetDirectoryNames("*");
        public string[] GetDirectoryNames(string searchPattern) => Search(searchPattern, (d, p, o) => Directory.GetDirectories(d, p, o));

        // "dir/*.jpg", "dir\\*", "/x/y/name": the last part is the pattern, the rest the folder; bare names come back.
        string[] Search(string pattern, Func<string, string, EnumerationOptions, string[]> find)
        {
            var norm = pattern.Replace('\\', '/');
            int i = norm.LastIndexOf('/');
            var dir = Full(i < 0 ? "" : norm.Substring(0, i));
            var pat = i < 0 ? norm : norm.Substring(i + 1);
            if (!Directory.Exists(dir)) return new string[0];
            var opt = new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive, MatchType = MatchType.Win32 };
            return find(dir, pat.Length == 0 ? "*" : pat, opt).Select(Path.GetFileName).ToArray();
        }

        public IsolatedStorageFileStream CreateFile(string path) => OpenFile(path, FileMode.Create, FileAccess.ReadWrite);
        public IsolatedStorageFileStream OpenFile(string path, FileMode mode) => OpenFile(path, mode, mode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite);
        public IsolatedStorageFileStream OpenFile(string path, FileMode mode, FileAccess access) => OpenFile(path, mode, access, access == FileAccess.Read ? FileShare.Read : FileShare.None);

        public IsolatedStorageFileStream OpenFile(string path, FileMode mode, FileAccess access, FileShare share)
        {
            var f = Full(path);
            if (!Directory.Exists(Path.GetDirectoryName(f))) throw new IsolatedStorageException("Operation not permitted on IsolatedStorageFileStream.");
            return new IsolatedStorageFileStream(f, mode, access, share);
        }

        public void Dispose() { }
    }

    public class IsolatedStorageFileStream : FileStream
    {
        public IsolatedStorageFileStream(string path, FileMode mode, FileAccess access, IsolatedStorageFile isf)
            : this(isf.Full(path), mode, access, access == FileAccess.Read ? FileShare.Read : FileShare.None) { }

        internal IsolatedStorageFileStream(string fullPath, FileMode mode, FileAccess access, FileShare share) : base(fullPath, mode, access, share) { }
    }

    // The phone's settings dictionary: live objects in memory; Add throws on a key already there.
    public sealed class IsolatedStorageSettings : Dictionary<string, object>
    {
        static IsolatedStorageSettings _app = new IsolatedStorageSettings();

        public static IsolatedStorageSettings ApplicationSettings => _app;

        /// <summary>
        /// Reset is not on the phone's class: it puts a new, empty dictionary behind
        /// ApplicationSettings, and any reference held to the old one stays unchanged.
        /// </summary>
        internal static void Reset() => _app = new IsolatedStorageSettings();

        public bool Contains(string key) => ContainsKey(key);

        public bool TryGetValue<T>(string key, out T value)
        {
            if (base.TryGetValue(key, out var o)) { value = (T)o; return true; }
            value = default;
            return false;
        }

        /// <summary>
        /// Save does nothing in this stub, so the settings stay in this process's memory only and
        /// are lost when it ends; on the phone, Save writes the dictionary to the app's isolated
        /// store.
        /// </summary>
        public void Save() { }
    }
}
