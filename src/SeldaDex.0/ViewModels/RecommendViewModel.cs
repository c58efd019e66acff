/*
 * Empty view model: it has only a parameterless constructor and holds no state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using SeldaDex._0.PublicInc;
using Newtonsoft.Json.Linq;

namespace SeldaDex._0.ViewModels
{
    public class RecommendViewModel
    {
        public RecommendViewModel()
        {
            
        }
    }
}
