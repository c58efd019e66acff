/*
 * Holds the paging state shared by list models: the bound item collection, a current page counter
 * that starts at 0, the page total and a loading flag; LoadNextPage does nothing here.
 */
using System.Collections.ObjectModel;
using System.Windows;
using SeldaDex._0.EngineLib;
using SeldaDex._0.ViewModels;

namespace SeldaDex._0.ViewPages.CMSModule.ViewModels
{
    /// <summary>
    /// Base paging model; subclasses override LoadNextPage.
    /// </summary>
    public class LoadNextPageModel
    {
        public ObservableCollection<ItemViewModel> ListControl;
        protected int curPage = 0;
        protected int totalPage;
        protected bool notifymsg = false;
        protected string Format = "a";
        protected bool IsLoading = false;
        public bool IsSina = false;

        public virtual void LoadNextPage()
        { 
        }
    }
}
