using System.Timers;
using System.Windows;
using Wit.SDK.Modular.Language.Entity;
using Wit.SDK.Modular.WPF;

namespace Wit.GenSoftware.Modular.SearchDevice.Windows
{
    public partial class SearchDeviceWindow : Window
    {
        /// <summary>
        /// Created in the constructor and also set as the DataContext for bindings.
        /// </summary>
        public SearchDeviceWindowViewModel ViewModel;
        /// <summary>
        /// 正在停止搜索
        /// </summary>
        private Lang StoppingSearch = new Lang() { ZHCN = "正在停止搜索", EN = "Stopping search" };

        /// <summary>
        /// 搜索设备弹出窗口，用于搜索设备
        /// </summary>
        /// <param name="bolDeveloper"></param>
        public SearchDeviceWindow(bool bolDeveloper)
        {
            InitializeComponent();

            ViewModel = new SearchDeviceWindowViewModel(this, bolDeveloper);

            this.DataContext = ViewModel;
        }

        /// <summary>
        /// 搜索设备，搜索到设备后则连接该设备
        /// </summary>
        public void Search()
        {
            ViewModel.StartSearch();
        }
        
        /// <summary>
        /// 窗口关闭的时候执行操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 停止搜索
            ViewModel.Stop();
            // Stop has already set RunSearching to false, so the Msg setter replaces this text
            // with the end summary.
            ViewModel.Msg = StoppingSearch.ToString();
        }

        /// <summary>
        /// 窗口加载的时候执行操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A one-shot 5 ms timer runs the blocking search on a thread-pool thread after the
            // window has loaded, rather than inside the Loaded handler on the UI thread.
            Timer t = new Timer(5);
            t.Elapsed += SearchTimer;
            t.AutoReset = false;
            t.Enabled = true;
        }

        /// <summary>
        /// 处理搜索事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchTimer(object sender, ElapsedEventArgs e)
        {
            Search();
        }
    }
}
