using System;
using System.Windows;
using Wit.IxtaNex.Core.Windows;
using Wit.SDK.Modular.Aop.Attribute;
using Wit.SDK.Modular.Language.Entity;

namespace Wit.GenSoftware.Windows
{
    /// <summary>
    /// 主窗口
    /// Menu on top, the device panel on the left, the data view in the middle.
    /// </summary>
    [Compoment]
    public partial class MainWindow : Window
    {
        private Lang RecordingTips = new Lang() { ZHCN = "● 记录中", EN = "● Recording" };

        /// <summary>
        /// 主界面数据模型
        /// </summary>
        [Resource]
        public MainWindowViewModel ViewModel { get; set; }

        public MainWindow()
        {
            InitializeComponent();
            RecordStatusBarItem.Content = RecordingTips.ToString();
        }

        /// <summary>
        /// Runs once every bean has its resources, before the window is shown.
        /// </summary>
        [PostConstruct]
        public void Init()
        {
            DataContext = ViewModel;
            MainMenu.SetViewModel(ViewModel);
        }

        /// <summary>
        /// Builds the device panel, the data view and the recorders of the current model.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.DeviceVM.ChangeModel();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            ViewModel.OnDispose();
        }
    }
}
