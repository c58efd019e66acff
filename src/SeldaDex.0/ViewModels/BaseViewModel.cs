/*
 * Base for view models: two empty paging hooks for subclasses to override, and a loaded flag that
 * starts false.
 */
using SeldaDex._0.EngineLib;
using SeldaDex._0.CustomCtrl;
using SeldaDex._0.PublicInc;
using SeldaDex._0.InterFace;

namespace SeldaDex._0.ViewModels
{
    public class BaseViewModel
    {
        public BaseViewModel()
        {
             IsDataLoaded = false;

        }

        public virtual void LoadFirstPage()
        {
        }

        public virtual void LoadNextPage()
        {

        }

         public bool IsDataLoaded
         {
             get;
             set;
         }
    }
}
