/*
 * Runs caller-supplied work on a BackgroundWorker behind a loading screen that shows a message.
 * StartLoading and ExitProgressBar_Loaded each create a new worker, attach the DoWork and
 * Completed handlers subscribed at that moment, and start it. Text keeps its field and the
 * on-screen label in step.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Threading;
using System.ComponentModel;

namespace SeldaDex._0.CustomCtrl
{
    public partial class CustomScreenLoadCtrl : UserControl
    {
        #region 事件

        /// <summary>
        /// DoWork handlers run on a worker thread, so they must not touch UI controls directly.
        /// </summary>
        public event DoWorkEventHandler DoWork;

        public event RunWorkerCompletedEventHandler Completed;

        #endregion

        #region 控件属性

        /// <summary>
        /// 当前操作描述
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                // Setting the label directly means Text must be set on the UI thread.
                _text = value;
                txtMsg.Text = value;
            }
        }

        /// <summary>
        /// 当前操作描述
        /// </summary>
        private string _text;

        #endregion

        #region 构造函数

        public CustomScreenLoadCtrl()
        {
            InitializeComponent();
        }

        #endregion

        #region 进度条加载

        /// <summary>
        /// 开始加载工作线程
        /// </summary>
        public void StartLoading()
        {
            //创建后台工作线程
            var work = new BackgroundWorker();

            // Handlers are read when loading starts; subscribers added later are not used for this
            // run.
            if (DoWork != null)
                work.DoWork += new DoWorkEventHandler(DoWork);

            if (Completed != null)
                work.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Completed);

            // Each call builds a fresh worker, so every call runs the DoWork handlers again.
            work.RunWorkerAsync();
        }

        /// <summary>
        /// Repeats the StartLoading steps after a one-second pause.
        /// </summary>
        private void ExitProgressBar_Loaded(object sender, RoutedEventArgs e)
        {
            // This blocks the UI thread for one second before the worker starts.
            Thread.Sleep(1000);
            //创建后台工作线程
            var work = new BackgroundWorker();

            if (DoWork != null)
                work.DoWork += new DoWorkEventHandler(DoWork);

            if (Completed != null)
                work.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Completed);

            work.RunWorkerAsync();
        }

        #endregion

    }
}
