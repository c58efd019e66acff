/*
 * Declares a callback reporting download completion as a Boolean.
 */
using System;

namespace SeldaDex._0.ViewModels
{
    public delegate void DownloadCompletedEventHandle(Boolean Status);
}
