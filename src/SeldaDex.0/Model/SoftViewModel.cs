/*
 * A web view model fixed to the software data mode, with a settable ID.
 */
using SeldaDex._0.ViewModels;

namespace SeldaDex._0.Model
{
    public class SoftViewModel:WebBaseViewModel
    {
        public override SeldaDex._0.EnumLib.TDataMode DataMode
        {
            get
            {
                return SeldaDex._0.EnumLib.TDataMode.ESoftWare;
            }
            // Assignments are ignored, and DataMode stays ESoftWare.
            set
            {
                
            }
        }

        public string ID
        { get; set; }
    }
}
