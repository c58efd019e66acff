/*
 * Builds the left-hand six-item model view. The constructor wraps the XAML-declared Item0 to Item5
 * in a ModelItemView styled ELeftUpStyle and exposes it through ModelView for ModelInterface
 * callers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SeldaDex._0.InterFace;
using SeldaDex._0.ViewModels;
using SeldaDex._0.EnumLib;

namespace SeldaDex._0.CustomCtrl
{
    public partial class LeftModelCtrl : UserControl, ModelInterface
    {
        public LeftModelCtrl()
        {
            InitializeComponent();
            
            // The style is fixed here, and the view exists before any caller can read ModelView.
            this.ModelView = new ModelItemView(ModelItemView.TModelStyle.ELeftUpStyle);
            // Items are added in order, so ItemArray index n holds Item{n}. Callers that index
            // ItemArray depend on this order.
            this.ModelView.ItemArray.Add(Item0);
            this.ModelView.ItemArray.Add(Item1);
            this.ModelView.ItemArray.Add(Item2);
            this.ModelView.ItemArray.Add(Item3);
            this.ModelView.ItemArray.Add(Item4);
            this.ModelView.ItemArray.Add(Item5);
        }

        public ModelItemView ModelView
        {
            get;
            set;
        }
    }
}
