/*
 * A user control that shows a message: setting Text writes it to txtMessage and also makes the
 * whole control visible, while reading Text returns the shown message without changing visibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace SeldaDex._0.CustomCtrl
{
    public partial class CustomListBoxLoading : UserControl
    {
        public CustomListBoxLoading()
        {
            InitializeComponent();
        }

        public String Text
        {
            set
            {
                this.txtMessage.Text = value;
                this.Visibility = Visibility.Visible;
            }
            get
            {
                return this.txtMessage.Text;
            }
        }
    }
}
