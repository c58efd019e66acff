/*
 * Shows a short text message in a Popup that slides down from above, stays for a while, then
 * slides back up and closes. Show wraps the control in a new Popup and sets the text. Opening the
 * popup raises Loaded, and ShowStoryboard then animates the grid and text into place. A
 * BackgroundWorker then sleeps for ShowTime seconds. Its completion handler plays the upward
 * animation, and when that ends the parent Popup is closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Threading;
using SeldaDex._0.EngineLib;
using SeldaDex._0.PublicInc;

namespace SeldaDex._0.CustomCtrl
{
    public partial class CustomToastPrompt : UserControl
    {
        /// <summary>
        /// Length in seconds of each slide animation. It also sets the stagger delays: MoveTime/3
        /// for the text coming in and MoveTime/4 for the grid going out.
        /// </summary>
        public double MoveTime = 0.4; // 动画时间
        /// <summary>
        /// Seconds the toast stays in place before sliding out. It is read on the worker thread in
        /// _bwClose_DoWork.
        /// </summary>
        public double ShowTime = 2; //显示时间

        /// <summary>
        /// Set in Show. Closing does not use this field; it looks the popup up through Parent.
        /// </summary>
        private Popup _Popup;

        public CustomToastPrompt()
        {
            InitializeComponent();

            // The animation waits for Loaded so it runs after the popup has put the control in the
            // visual tree.
            Loaded += new RoutedEventHandler(ToastPrompt_Loaded);
        }

        void ToastPrompt_Loaded(object sender, RoutedEventArgs e)
        {
            ShowStoryboard();
        }

        public void Show(string strMessage)
        {
            // A null or empty message opens no popup and shows nothing.
            if (string.IsNullOrEmpty(strMessage))
            {
                return;
            }

            _Popup = new Popup();
            _Popup.Child = this;
            _Popup.IsOpen = true;

            // Longer messages keep only their first 25 characters. For example, a 30-character
            // message shows characters 0 to 24.
            if (strMessage.Length > 25)
            {
                strMessage = strMessage.Substring(0, 25);
            }

            ToastText.Text = strMessage;
        }

        private void ShowStoryboard()
        {
            // Forces a layout pass so ToastGrid.ActualHeight is measured before it is used as the
            // start offset.
            UpdateLayout();

            // 向下移动
            Storyboard myStoryboard = new Storyboard();
            DoubleAnimation daT = DAHelper.Create(ToastGridTransform, MoveTime, 0, new PropertyPath(CompositeTransform.TranslateYProperty));
            // The grid starts one full height above its resting place. For a 40 px grid it moves
            // from -40 to 0.
            daT.From = 0 - ToastGrid.ActualHeight;
            daT.EasingFunction = new CubicEase() { EasingMode = EasingMode.EaseInOut};
            myStoryboard.Children.Add(daT);

            // Fades the grid to full opacity over the same duration. No From is set, so it starts
            // from the current opacity.
            daT = DAHelper.Create(ToastGrid, MoveTime, 1, new PropertyPath(UIElement.OpacityProperty));
            myStoryboard.Children.Add(daT);

            // Text 向下移动
            daT = DAHelper.Create(ToastTextTransform, MoveTime, 0, new PropertyPath(CompositeTransform.TranslateYProperty));
            daT.From = 0 - ToastGrid.ActualHeight;
            // The text starts MoveTime/3 later (about 0.133 s at 0.4), so it trails the grid.
            daT.BeginTime = TimeSpan.FromSeconds(MoveTime/3);
            daT.EasingFunction = new CubicEase() { EasingMode = EasingMode.EaseInOut };
            myStoryboard.Children.Add(daT);
            
            myStoryboard.Begin();

            ///////////////////////////////////////////////
            // 设置完成后 移动回去
            BackgroundWorker _bwClose = new BackgroundWorker();
            _bwClose.DoWork += new DoWorkEventHandler(_bwClose_DoWork);
            _bwClose.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_bwClose_RunWorkerCompleted);
            // The wait runs off the UI thread. RunWorkerCompleted is raised back on the thread
            // that started the worker, which lets the handler touch controls.
            _bwClose.RunWorkerAsync();
        }

        private void _bwClose_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Storyboard myStoryboard = new Storyboard();
            // 向上移动
            DoubleAnimation daT = DAHelper.Create(ToastTextTransform, MoveTime, 0 - ToastGrid.ActualHeight, new PropertyPath(CompositeTransform.TranslateYProperty));
            // Reverses the entrance: from 0 up to minus the grid height. The text leaves first,
            // and the grid follows MoveTime/4 later.
            daT.From = 0;
            daT.EasingFunction = new CubicEase() { EasingMode = EasingMode.EaseInOut };
            myStoryboard.Children.Add(daT);

            //  向上移动
            daT = DAHelper.Create(ToastGridTransform, MoveTime, 0 - ToastGrid.ActualHeight, new PropertyPath(CompositeTransform.TranslateYProperty));
            daT.From = 0;
            daT.EasingFunction = new CubicEase() { EasingMode = EasingMode.EaseInOut };
            daT.BeginTime = TimeSpan.FromSeconds(MoveTime / 4);
            myStoryboard.Children.Add(daT);

            myStoryboard.Begin();

            // Completed fires when the whole storyboard has finished, including the delayed grid
            // animation.
            myStoryboard.Completed += new EventHandler(showstoryboard_Completed);
        }

        void showstoryboard_Completed(object sender, EventArgs e)
        {
            // 关闭 popup
            Popup popup = Parent as Popup;
            // Parent is the Popup that Show set this control into. If the control has no Popup
            // parent, nothing is closed.
            if (popup != null)
            {
                popup.IsOpen = false;
            }
        }


        private void _bwClose_DoWork(object sender, DoWorkEventArgs e)
        {
            // Blocks only the worker thread for the display time.
            Thread.Sleep(TimeSpan.FromSeconds(ShowTime));
        }
        

        private void GridToastPrompt_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {

        }
    }
}
