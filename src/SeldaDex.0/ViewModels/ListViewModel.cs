/*
 * Runs list loading on a BackgroundWorker. LoadFirstPage starts the worker unless it is already
 * busy; subclasses override DoWork to fetch data, and on completion the list control's image
 * loader is started. A grid-item click stores the list's view model and the clicked index in
 * application settings. PageListViewModel adds page counters and loads the next page when the list
 * control asks for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using SeldaDex._0.EngineLib;
using SeldaDex._0.CustomCtrl;
using SeldaDex._0.PublicInc;
using SeldaDex._0.InterFace;
using System.IO;
using System.Windows;

namespace SeldaDex._0.ViewModels
{
    public class ListViewModel:BaseViewModel
    {
        /// <summary>
        /// Created only by the constructor that takes a list control. DoWork and RunWorkerCompleted
        /// are wired once there.
        /// </summary>
        private BackgroundWorker _backgroundWorker;
        public static readonly int KThreadSleepTime =50;

        /// <summary>
        /// Hooks the worker and the list's item click; the parameterless constructor leaves the
        /// worker null, so IsBackgroundRunning and LoadFirstPage throw on such an instance.
        /// </summary>
        public ListViewModel( ListInterface listCtrl)
            : base()
        {
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
            _backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
           
            ListControl = listCtrl;

            ListControl.ClickGridItem +=new ClickGridItemEventHandler(ListControl_ClickGridItem);
          
        }

        public ListViewModel():base()
        {
           
        }

        public ListInterface ListControl
        {
            get;
            private set;
        }

        /// <summary>
        /// Lets callers such as PageListViewModel skip new loads while a fetch is in progress.
        /// </summary>
        public bool IsBackgroundRunning()
        {

            return _backgroundWorker.IsBusy;
        }


        /// <summary>
        /// A call made while the worker is busy is dropped, not queued. RunWorkerAsync would throw
        /// if called on a busy worker.
        /// </summary>
        public override void LoadFirstPage()
        {
            if (_backgroundWorker.IsBusy)
                return;
           base.LoadFirstPage();
          _backgroundWorker.RunWorkerAsync();

        }

        public virtual void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
           
            

        }

        /// <summary>
        /// Runs after DoWork, including when DoWork threw. It starts image loading only if the
        /// loader is idle, so a loader still working from an earlier page is not started a second
        /// time.
        /// </summary>
        public virtual void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            if (ListControl == null)
                return;

            if (!ListControl.ImageLoaderEngine.IsLoaderBusy())
            {
                ListControl.ImageLoaderEngine.RunLoaderAsync();
            }
            
               
        }

        /// <summary>
        /// IsolatedStorageSettings.Add throws when the key already exists, so each key is removed
        /// first. The view model and index are only placed in the in-memory settings here; they are
        /// not saved to storage.
        /// </summary>
        public virtual void ListControl_ClickGridItem(object sender, int pos)
        {
            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains(AppSetting.KListViewModel))
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Remove(AppSetting.KListViewModel);
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Add(AppSetting.KListViewModel,ListControl.ListCtrlViewModel);

            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains(AppSetting.KFocusItemIndex))
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Remove(AppSetting.KFocusItemIndex);
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Add(AppSetting.KFocusItemIndex, pos);

           
            
        }


    }




    public class PageListViewModel:ListViewModel
    {
        /// <summary>
        /// When true, ListControl_LoadNextPage ignores next-page requests.
        /// </summary>
        protected bool notifyMsg;

        /// <summary>
        /// Page counters both start at 1 in the control-taking constructor. The parameterless one
        /// leaves them at 0.
        /// </summary>
        protected int curPage;
        protected int totalPage;
        protected Stream resJsonStream;

        public PageListViewModel(ListInterface listCtrl): base(listCtrl)
        {

         notifyMsg = false;
           curPage = 1;
          totalPage = 1;


          // Subscribes in addition to the click handler that the base constructor wires.
          ListControl.LoadNextPage +=new RoutedEventHandler(ListControl_LoadNextPage);
        }

        /// <summary>
        /// Uses the parameterless base constructor, so there is no worker, no control and no
        /// handlers.
        /// </summary>
        public PageListViewModel()
        {

        }

        /// <summary>
        /// A request that arrives while a fetch runs, or while notifyMsg is set, is dropped.
        /// </summary>
        public virtual void ListControl_LoadNextPage(object sender, RoutedEventArgs e)
        {
            if (IsBackgroundRunning() || notifyMsg )
                return;
            LoadNextPage();
        }
    }





}
