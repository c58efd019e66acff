/*
 * Declares the contracts for image tasks. IDecodeTask carries a display bitmap, an original
 * bitmap, a TDataMode and two decode flags. The other three interfaces each describe one kind of
 * source: a media library Picture, a storage path, or web image names, URLs and cache paths.
 */
using System;
using Microsoft.Xna.Framework.Media;
using SeldaDex._0.EnumLib;
using System.Windows.Media;

namespace SeldaDex._0.InterFace
{
    /// <summary>
    /// Data Task Interface
    /// </summary>
    public interface IDecodeTask
    {
        [System.Runtime.Serialization.DataMember]
        ImageSource ImageBitmap { get; set; }
        [System.Runtime.Serialization.DataMember]
        ImageSource OrignBitmap { get; set; }
        [System.Runtime.Serialization.DataMember]
        TDataMode DataMode { get; set; }
        [System.Runtime.Serialization.DataMember]
        Boolean IsDecoded { get; set; }
        [System.Runtime.Serialization.DataMember]
        Boolean IsODecoded { get; set; }
    }

    public interface IMobileTask
    {
        /// <summary>
        /// Picture is the XNA media library type.
        /// </summary>
        Picture ImageData { get; set; }
    }

    public interface IStorageTask
    {
        String Path { get; set; }
    }

    public interface IWebResTask
    {
        /// <summary>
        /// The cache paths are kept separately from the thumbnail and original URLs.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        String ImageName { get; set; }

        [System.Runtime.Serialization.DataMember]
        String CachePath { get; set; }

        [System.Runtime.Serialization.DataMember]
        String ThumbnailUrl { get; set; }

        [System.Runtime.Serialization.DataMember]
        String OriginalUrl { get; set; }

        [System.Runtime.Serialization.DataMember]
        String OriginlCachePath { get; set; }
    }
}
