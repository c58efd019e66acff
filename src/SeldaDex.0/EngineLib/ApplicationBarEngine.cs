/*
 * Builds the phone application bar and its icon buttons. Each button factory creates a new button
 * with a label, an icon and a click handler. Every handler first logs an analytics event and then
 * navigates or launches a task, and any exception it raises is swallowed. HomeScoreBar groups the
 * score and offline buttons, while HomeButton is offered on its own for other bars.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;

namespace SeldaDex._0.EngineLib
{
    /// <summary>
    /// Holds no state, so one instance can build buttons for any number of pages, and each call
    /// returns fresh buttons.
    /// </summary>
    public class ApplicationBarEngine
    {
        public ApplicationBar HomeScoreBar()
        {
            // Starts minimized, showing only the dots until the user expands it.
            return new ApplicationBar
            {
                Mode = ApplicationBarMode.Minimized,
                Buttons = { ScoreButton(), offlineButton() }
            };
        }


        /// <summary>
        /// A new button is built on each call, so adding it to two bars wires two separate click
        /// subscriptions.
        /// </summary>
        public ApplicationBarIconButton offlineButton()
        {
            ApplicationBarIconButton offlineButton = new ApplicationBarIconButton();
            offlineButton.Text = "离线下载";
            offlineButton.IconUri = new Uri("/Resources/Images/offlineicon.png", UriKind.Relative);
            offlineButton.Click += offlineButton_Click;
            return offlineButton;
        }


        /// <summary>
        /// Navigation failures are swallowed so a tap can never crash the app.
        /// </summary>
        private void offlineButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The event is logged before navigating, so it is counted even when navigation
                // then fails.
                UmengSDK.UmengAnalytics.onEvent("AppBar_Click_Offline");
                App.RootFrame.Navigate(new Uri("/ViewPages/offline.xaml", UriKind.Relative));
            }
            catch (Exception) { }
        }

        public ApplicationBarIconButton HomeButton()
        {
            ApplicationBarIconButton homeButton = new ApplicationBarIconButton();
            homeButton.Text = "返回首页";
            homeButton.IconUri = new Uri("/Resources/Images/home.png", UriKind.Relative);
            homeButton.Click += homeButton_Click;
            return homeButton;
        }

        private void homeButton_Click(object sender, EventArgs e)
        {
            try
            {
                UmengSDK.UmengAnalytics.onEvent("AppBar_Click_Home");
                // Trims history to one entry, the oldest, then goes back to it, landing on the
                // first page.
                while (App.RootFrame.BackStack.Count() > 1)
                {
                    // Count() enumerates the stack again on each pass; with four entries the loop
                    // runs three times.
                    App.RootFrame.RemoveBackEntry();
                }
                // If the stack is already empty, as on the first page, nothing happens.
                if (App.RootFrame.CanGoBack)
                {
                    App.RootFrame.GoBack();
                }
            }
            catch (Exception) { }
        }

        public ApplicationBarIconButton ScoreButton()
        {
            ApplicationBarIconButton scoreButton = new ApplicationBarIconButton();
            scoreButton.Text = "给个好评";
            scoreButton.IconUri = new Uri("/Resources/Images/score.png", UriKind.Relative);
            scoreButton.Click += scoreButton_Click;
            return scoreButton;
        }

        /// <summary>
        /// Opens the store review page; failures from the launcher are ignored.
        /// </summary>
        private void scoreButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Logged before the task opens, so a failed launch still records the tap.
                UmengSDK.UmengAnalytics.onEvent("AppBar_Click_Comment");
                MarketplaceReviewTask mark = new MarketplaceReviewTask();
                mark.Show();
            }
            catch (Exception) { }
        }
    }
}
