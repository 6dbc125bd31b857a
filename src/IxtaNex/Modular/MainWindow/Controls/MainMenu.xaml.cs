/*
 * Hosts the main window's menu and title-bar buttons and turns clicks into calls on the
 * MainWindowViewModel handed in through SetViewModel. Every handler that touches ViewModel needs
 * that call to have happened first. On load it picks a logo by language and registers a receiver
 * under the "RecordConfigurator" broadcast key, passing itself so RecordData can be driven from
 * outside the menu. Language and skin choices share one pattern: confirm in a HandyControl message
 * box, write the new value to the application config, then restart the process. Other items open
 * dialogs for device search, settings, playback and updating, or launch external programs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Wit.SDK.Modular.Broadcast.Context;
using Wit.IxtaNex.Core.Context;
using Wit.IxtaNex.Core.Windows;
using Wit.SDK.Modular.Sensor.DeviceManager;
using HandyControl.Controls;
using HandyControl.Data;
using System.Windows.Threading;
using System.Diagnostics;
using System.Windows.Controls.Primitives;
using Wit.IxtaNex.Modular.SearchDevice.Protocol;
using Wit.IxtaNex.UseWizard.Windows;
using Wit.IxtaNex.Modular.Receiver;
using Wit.SDK.Modular.Broadcast.Interface;
using System.IO;
using Wit.SDK.Modular.Sensor.Device;
using Wit.IxtaNex.Core.Modular.Usb2;
using Wit.IxtaNex.Core.Modular.SoftConfig;
using Wit.Controls.Modular.DataView.Modular.Unity3DModelView.Controls;
using Wit.SDK.Modular.Language;
using Wit.SDK.Modular.Language.Entity;
using Wit.SDK.Modular.Language.Emuns;
using Wit.IxtaNex.Core.Modular.SearchDevice.Windows;
using Wit.SDK.Modular.Sensor.Modular.Connector.Role;
using Wit.SDK.Utils;

namespace Wit.IxtaNex.Modular.MainWindow.Controls
{
    /// <summary>
    /// Interaction logic for MainMenu.xaml
    /// </summary>
    public partial class MainMenu : UserControl
    {
        /// <summary>
        /// 主界面数据模型
        /// </summary>
        private MainWindowViewModel ViewModel;

        /// <summary>
        /// 设备管理器
        /// </summary>
        private DeviceManager DeviceManager = DeviceManager.GetInstance();

        /// <summary>
        /// 默认皮肤对应的皮肤值
        /// </summary>
        private const SkinType DefaultSkinType = (SkinType)3;

        public MainMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Kept in a property so CloseButton_Click can unregister the same instance that
        /// UserControl_Loaded registered.
        /// </summary>
        private RecordConfiguratorReceiver recordConfiguratorReceiver { get; set; }

        /// <summary>
        /// Each Lang pairs a Chinese and an English text and is turned into a string with ToString
        /// where it is shown. The underscore in "(_E)" and "(_S)" marks the menu access-key letter
        /// in WPF.
        /// </summary>
        private Lang EndRecordTips = new Lang { ZHCN = "结束记录(_E)", EN = "End Record (_E)" };
        private Lang StartRecordTips = new Lang { ZHCN = "开始记录(_S)", EN = "Start Record (_S)" };
        private Lang UpdateFileMissTips = new Lang { ZHCN = "缺少更新程序,无法检查更新！！！", EN = "Update program is missing, unable to check update!!!" };

        /// <summary>
        /// 设置界面数据模型
        /// </summary>
        /// <param name="viewModel"></param>
        public void SetViewModel(MainWindowViewModel viewModel)
        {
            // Stored for the click handlers and also set as DataContext, so XAML bindings resolve
            // against the same view model the handlers call.
            this.ViewModel = viewModel;
            this.DataContext = viewModel;
        }


        /// <summary>
        /// 界面加载数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The logo follows the language in the same way as the About panel: ZHCN gets one
            // image, every other language the other.
            if (LanguageHelper.LanguageType == LanguageType.ZHCN)
                IconImage.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/logoNew1.png"));
            else
                IconImage.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/logoNew2.png"));
            // A new receiver is built with a reference to this menu, so broadcasts sent under
            // "RecordConfigurator" can reach RecordData.
            recordConfiguratorReceiver = new RecordConfiguratorReceiver(this);
            AppBroadcastContext.RegisterReceiver("RecordConfigurator", recordConfiguratorReceiver);
        }

        private void CalcMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("calc.exe");
        }



        /// <summary>
        /// 搜索捷联惯导
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MoCap_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OpenMoCapWindow();
        }

        /// <summary>
        /// 设置记录按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToggleRecordClick(object sender, RoutedEventArgs e)
        {
            // This only toggles the recorder view model. The status bar item and menu header are
            // updated by RecordData, not by this handler.
            ViewModel.RecorderVM.Toggle();
        }

        /// <summary>
        /// 记录中按钮启停
        /// </summary>
        public void RecordData()
        {
            // Start or stop is chosen from the current Recording flag, and the status bar item and
            // menu header are switched to match. While recording, the bar is visible and the
            // header offers "End Record"; after stopping, the bar is hidden (it still keeps its
            // layout space) and the header offers "Start Record".
            Action action = () =>
            {
                if (!ViewModel.RecorderVM.Recording)
                {
                    ViewModel.RecorderVM.Start();
                    ViewModel.MainWindow.RecordStatusBarItem.Visibility = Visibility.Visible;
                    RecordMenuItem.Header = EndRecordTips.ToString();
                }
                else
                {
                    ViewModel.RecorderVM.Stop();
                    ViewModel.MainWindow.RecordStatusBarItem.Visibility = Visibility.Hidden;
                    RecordMenuItem.Header = StartRecordTips.ToString();
                }
            };
            // Dispatcher.Invoke runs the action on this control's UI thread and blocks the caller
            // until it finishes, because the action touches UI elements and RecordData is public
            // for outside callers.
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// One confirmation text is shared by both language buttons and all three skin items, since
        /// each of them restarts the program.
        /// </summary>
        private Lang RestartTips = new Lang { ZHCN = "软件将重启,请问是否继续？", EN = "The software will restart, please ask whether to continue ?" };
        private Lang TipTips = new Lang
        {
            ZHCN = "提示",
            EN = "Tips"
        };
        /// <summary>
        /// 简体中文
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChineseBtn_Click(object sender, RoutedEventArgs e)
        {
            var result = HandyControl.Controls.MessageBox.Show(new MessageBoxInfo
            {
                Message = RestartTips.ToString(),
                Caption = TipTips.ToString(),
                Button = MessageBoxButton.YesNo,
                IconBrushKey = "AccentBrush",
                IconKey = "AskGeometry"
            });
            // Any answer other than Yes leaves the config untouched and the program running.
            if (result == MessageBoxResult.Yes)
            {
                // The new language is written to the application config before ReStart, so the
                // relaunched process reads it from there.
                WitApplication.ApplicationConfig.LanguageType = LanguageType.ZHCN;
                ReStart();
            }
        }

        /// <summary>
        /// 英语
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EnglishBtn_Click(object sender, RoutedEventArgs e)
        {
            var result = HandyControl.Controls.MessageBox.Show(new MessageBoxInfo
            {
                Message = RestartTips.ToString(),
                Caption = TipTips.ToString(),
                Button = MessageBoxButton.YesNo,
                IconBrushKey = "AccentBrush",
                IconKey = "AskGeometry"
            });
            if (result == MessageBoxResult.Yes)
            {
                WitApplication.ApplicationConfig.LanguageType = LanguageType.EN;
                ReStart();
            }
        }
        /// <summary>
        /// 开发者客户端
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Developer_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.EnterDeveloper();
        }

        /// <summary>
        /// 打开升级窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Upgrade_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OpenUpgradeWindow();
        }
        /// <summary>
        /// 打开ISP升级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ISPUpgradeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OpenISPUpgradeWindow();
        }

        /// <summary>
        /// 记录设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RecorderSettingMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.RecorderVM.ShowSetting();
        }

        /// <summary>
        /// 数据源
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SoftwareDataSource_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OpenSoftwareDataSource();
        }

        /// <summary>
        /// 打开数据视图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void EveryMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Any state other than Visible, whether Collapsed or Hidden, becomes Visible. Visible
            // itself becomes Collapsed.
            if (ViewModel.ViewVisibility == Visibility.Visible)
            {
                ViewModel.ViewVisibility = Visibility.Collapsed;
            }
            else
            {
                ViewModel.ViewVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 打开数据回放窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlaybackMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OpenPlaybackWindow();
        }

        /// <summary>
        /// 打开Hex数据回放窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WITHexPlaybackMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.WITHexOpenPlaybackWindow();
        }

        private void WITRawPlaybackMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.WITRawOpenPlaybackWindow();
        }

        /// <summary>
        /// 最小化窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MinButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.MainWindow.WindowState = WindowState.Minimized;

        }

        /// <summary>
        /// 最大化窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MaxButton_Click(object sender, RoutedEventArgs e)
        {
            // From Minimized or Normal the window goes to Maximized. Only Maximized goes back to
            // Normal.
            if (ViewModel.MainWindow.WindowState != WindowState.Maximized)
                ViewModel.MainWindow.WindowState = WindowState.Maximized;
            else
                ViewModel.MainWindow.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Teardown runs in this order: unregister the broadcast receiver, close the main
            // window, shut down the WPF application, then Environment.Exit(0) to end the process
            // even if other threads are still running.
            AppBroadcastContext.UnregisterReceiver(recordConfiguratorReceiver);
            ViewModel.MainWindow.Close();
            Application.Current.Shutdown();
            Environment.Exit(0);
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // This only closes the main window. Unlike the close button, it neither unregisters
            // the receiver nor forces the process to exit.
            ViewModel.MainWindow.Close();
        }


        /// <summary>
        /// 智能匹配产品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MatchProducts_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the match window closes, so IsMatchSuccess and ResultInfo
            // are final when they are read below.
            FrmAutoMatchProducts autoMatchProducts = new FrmAutoMatchProducts();
            autoMatchProducts.ShowDialog();
            if (autoMatchProducts.IsMatchSuccess)
            {
                string addr = "";
                // Only Modbus results get an address, formatted as "0x" plus two uppercase hex
                // digits; for example, DevAddr 80 gives "0x50". For other protocols the address
                // passed stays as initialised above.
                if (autoMatchProducts.ResultInfo.protocolType == SearchProtocolType.ModbusProtocol)
                {//modbus设备类型
                    addr = "0x" + autoMatchProducts.ResultInfo.DevAddr.ToString("X2");
                }
                var DeviceVM = ViewModel.DeviceVM;
                DeviceVM.AppendDevice(
                    autoMatchProducts.ResultInfo.sPortName,
                    autoMatchProducts.ResultInfo.iRate,
                    addr
                    );
            }
            // The window is disposed whether or not the match succeeded.
            autoMatchProducts.Dispose();
            autoMatchProducts = null;
        }

        /// <summary>
        /// 软件注册编辑器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SoftwareRegEditor_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OpenRegEditor();
        }

        /// <summary>
        /// 检查升级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckUpgradeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The directory string and the file name are joined without adding a separator. If the
            // file does not exist, only a message is shown and nothing else happens.
            var updateFilePath = AppDirectoryUtils.GetAutoUpdateProgramDir() + "WitUpdateApp.exe";
            if (!File.Exists(updateFilePath))
            {
                HandyControl.Controls.MessageBox.Show(new MessageBoxInfo
                {
                    Message = UpdateFileMissTips.ToString(),
                    Caption = TipTips.ToString(),
                    Button = MessageBoxButton.OK,
                    IconBrushKey = "AccentBrush",
                    IconKey = "AskGeometry"
                });
            }
            else
            {
                // The shared instances of the 3D scatter, model and joint model views are disposed
                // before the updater starts.
                Wit.Framework.DataView.Modular.ControlViews.FOGView.Controls.Unity3DScatterView.DisposeInstance();
                Unity3DModelView.DisposeInstance();
                Wit.Controls.Modular.DataView.Modular.UnityJointModelView.Controls.UnityJointModelView.DisposeInstance();
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = updateFilePath,
                    Arguments = "IxtaNex 1"
                };
                // 启动进程
                Process process = Process.Start(startInfo);
                // 等待进程完成
                if (process != null)
                {
                    // WaitForExit blocks the UI thread, so the menu stays unresponsive until the
                    // updater process ends. Process.Start may return null, which skips the wait.
                    process.WaitForExit(); // 阻塞等待进程完成
                }
            }
        }

        /// <summary>
        /// 打开设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            FrmSetting setting = new FrmSetting();
            // Modal: the menu waits here until the settings window is closed.
            setting.ShowDialog();
        }
        /// <summary>
        /// Usb2搜索BLE
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ble2_0_Search_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The same search window serves two menu items. This one passes 1, the advanced-config
            // item passes 2, and both pass the device manager's current device list.
            new FrmBleSearch(1, DeviceManager.DeviceModels).ShowDialog();
        }
        /// <summary>
        /// Usb2高级配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ble2_0_AdvancedConfig_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            new FrmBleSearch(2, DeviceManager.DeviceModels).ShowDialog();
        }

        /// <summary>
        /// 默认皮肤
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DefaultSkinMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Follows the same confirm, save and restart pattern as the language buttons, here for
            // the skin.
            var result = HandyControl.Controls.MessageBox.Show(new MessageBoxInfo
            {
                Message = RestartTips.ToString(),
                Caption = TipTips.ToString(),
                Button = MessageBoxButton.YesNo,
                IconBrushKey = "AccentBrush",
                IconKey = "AskGeometry"
            });
            if (result == MessageBoxResult.Yes)
            {
                // This item stores the DefaultSkinType constant, while the light item below stores
                // SkinType.Default.
                WitApplication.ApplicationConfig.SkinType = DefaultSkinType;
                ReStart();
            }
        }

        /// <summary>
        /// 深色皮肤
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DarkSkinMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var result = HandyControl.Controls.MessageBox.Show(new MessageBoxInfo
            {
                Message = RestartTips.ToString(),
                Caption = TipTips.ToString(),
                Button = MessageBoxButton.YesNo,
                IconBrushKey = "AccentBrush",
                IconKey = "AskGeometry"
            });
            if (result == MessageBoxResult.Yes)
            {
                WitApplication.ApplicationConfig.SkinType = SkinType.Dark;
                ReStart();
            }
        }

        /// <summary>
        /// 浅色皮肤
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LightSkinMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var result = HandyControl.Controls.MessageBox.Show(new MessageBoxInfo
            {
                Message = RestartTips.ToString(),
                Caption = TipTips.ToString(),
                Button = MessageBoxButton.YesNo,
                IconBrushKey = "AccentBrush",
                IconKey = "AskGeometry"
            });
            if (result == MessageBoxResult.Yes)
            {
                WitApplication.ApplicationConfig.SkinType = SkinType.Default;
                ReStart();
            }
        }

        /// <summary>
        /// 重新启动
        /// </summary>
        private void ReStart()
        {
            // Starts a new copy of the application's entry assembly first, then shuts this
            // instance down and force-exits it, so the new process picks up whatever the config
            // now holds.
            System.Diagnostics.Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
            Environment.Exit(0);
        }

        /// <summary>
        /// 快捷使用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UseWizard_Click(object sender, RoutedEventArgs e)
        {
            // Show is non-modal and returns at once, unlike the ShowDialog calls used by the other
            // windows in this menu.
            new UseWizardWindow().Show();
        }

        /// <summary>
        /// 快捷入口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewRecordFileMenuItemClick(object sender, RoutedEventArgs e)
        {
            string directoryPath = WitApplication.RecordDir;
            // Opens the configured record directory in Windows Explorer.
            Process.Start("explorer.exe", directoryPath);
        }
        /// <summary>
        /// 配置网口设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfigureTheNetwork_Click(object sender, RoutedEventArgs e)
        {
            new Wit.Sensor.Modular.Standard.WT901WIFI.Windows.FrmWiredDistributionNetwork().ShowDialog();
        }

        private void Ble5_0_Search_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Every device in the manager is cleared before the search window opens, even if the
            // user then closes it without choosing one.
            DeviceManager.ClearDevice();
            // The current product mode supplies the searcher options; false is passed as the
            // window's second argument.
            var dataProductOption = WitApplication.NowMode;
            Wit.GenSoftware.Modular.SearchDevice.Windows.Ble5SearchDeviceWindow ble5SearchDeviceWindow = new Wit.GenSoftware.Modular.SearchDevice.Windows.Ble5SearchDeviceWindow(dataProductOption.SearcherOption, false);
            ble5SearchDeviceWindow.ShowDialog();
            if (ble5SearchDeviceWindow.ChooseDevice != null)
            {
                // The cast assumes the chosen device's connector is an SPConnector; any other
                // connector type throws InvalidCastException here.
                var connector = (SPConnector)ble5SearchDeviceWindow.ChooseDevice.Connector;
                // The port name and baud rate come from the chosen device's serial port, followed
                // by the fixed values "50" and 200000.
                ViewModel.DeviceVM.AppendDevice(connector.SerialPort.PortName, connector.SerialPort.BaudRate, "50", 200000);
            }
        }
    }
}
