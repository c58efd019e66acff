/*
 * Declares the list control contract a page view model drives. It raises paging and item-click
 * events, takes items through AddGridItem, shows tip text, and exposes its image loader, item
 * collection and state flags.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using SeldaDex._0.Model;
using SeldaDex._0.ViewModels;
using SeldaDex._0.CustomCtrl;
using SeldaDex._0.EnumLib;
using SeldaDex._0.EngineLib;

namespace SeldaDex._0.InterFace
{
    public interface ListInterface
    {
        event RoutedEventHandler LoadPrevPage;
        event RoutedEventHandler LoadNextPage;
        event ClickGridItemEventHandler ClickGridItem;
        void AddGridItem(ItemViewModel item, Boolean last);
        void SetTip(String strTip);
        /// <summary>
        /// Write-only: callers can set it but never read it back.
        /// </summary>
        Boolean IsEnabled { set; }
        Boolean NavigateTo { get; set; }
        Boolean IsScrolling { get; set; }
        ImageLoader ImageLoaderEngine { get; set; }
        ObservableCollection<ItemViewModel> ListCtrlViewModel { get; set; }
        TCmsType Type { get; set; }
        void StartSB();
        void StartTopicSB();
        Boolean IsAD { get; set; }
    }
}
