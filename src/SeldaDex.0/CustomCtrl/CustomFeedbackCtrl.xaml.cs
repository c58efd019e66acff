/*
 * Shows a placeholder prompt inside a text box until the user types, and clears it when the box
 * gains focus. It puts the prompt back when focus leaves an empty box. On each text change it
 * shows the remaining character count and greys the text only while the prompt is shown. The Text
 * property reports the trimmed input, or an empty string while only the prompt is present.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using SeldaDex._0.Resources.Strings;

namespace SeldaDex._0.CustomCtrl
{
    public partial class CustomFeedbackCtrl : UserControl
    {
        public CustomFeedbackCtrl()
        {
            InitializeComponent();
            // The handlers are attached after this assignment, so the change handler does not run
            // for this first prompt text.
            txtContent.Text = StringResources.STRING_WEIBO_FEEDBACK;
            txtContent.GotFocus += txtContent_GotFocus;
            txtContent.LostFocus += txtContent_LostFocus;
            txtContent.TextChanged += txtContent_TextChanged;
        }

        void txtContent_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only an exactly empty box gets the prompt back; whitespace-only input is kept as
            // typed.
            if (txtContent.Text == "")
            {
                txtContent.Text = StringResources.STRING_WEIBO_FEEDBACK;
            }
        }

        void txtContent_GotFocus(object sender, RoutedEventArgs e)
        {
            // The box is cleared only when it holds exactly the prompt, so real input survives
            // refocusing.
            if (txtContent.Text == StringResources.STRING_WEIBO_FEEDBACK)
            {
                txtContent.Text = "";
            }
        }


        public string Text
        {
            get
            {
                // Trimming both sides means the prompt surrounded by spaces is also reported as no
                // input.
                if (txtContent.Text.Trim() == StringResources.STRING_WEIBO_FEEDBACK)
                {
                    return "";
                }
                return txtContent.Text.Trim();
            }
        }

        public int MaxLength
        {
            get { return txtContent.MaxLength; }
        }


        // 字数统计
        void txtContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtContent.Text != StringResources.STRING_WEIBO_FEEDBACK)
            {
                var length = txtContent.Text.Length;
                // Remaining characters are MaxLength minus the current length, e.g. MaxLength 140
                // with 20 typed shows 120.
                length = txtContent.MaxLength - length;
                lableSize.Text = length.ToString();
                txtContent.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            }
            else
            {
                txtContent.Foreground = new SolidColorBrush(Color.FromArgb(255, 170, 170, 170));
            }
        }

    }
}
