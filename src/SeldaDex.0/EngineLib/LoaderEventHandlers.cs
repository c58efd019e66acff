/*
 * Declares delegate types for loader callbacks: decoded streams, CMS responses tagged with their
 * API type, decode and download completion, and progress counts.
 */
using System;
using System.IO;

namespace SeldaDex._0.EngineLib
{
    public delegate void ImageDecodeCompleteEventHandler(object sender, Stream aStream);
    public delegate void CMSHttpLoaderCompleteEventHandler(object sender, Stream aStream, CmsResHelper.TCmsApiType cmsApiType);
    public delegate void ImageDecodeCompleteEventHandle(object sender);
    public delegate void ImageDownloadCompleteEventHandler(Boolean IsSuccess);
    public delegate void DownloadProgressChangedEventHandle(int num);
}
