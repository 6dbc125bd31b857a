/*
 * Main window view model that builds the sensor data views and a per-device configuration menu,
 * and opens the tool windows for configuration, firmware and ISP upgrade, register editing, data
 * sources, motion capture and playback. RenderView debounces render requests on a background
 * thread. ToRenderView and RenderConfigMenu then move their work onto the main window's
 * dispatcher. Several tools need BolDeveloper, which a lock file or a password dialog turns on.
 * Product choices come from WitApplication.NowMode and devices from the shared DeviceManager, and
 * OnDispose releases the broadcast receivers the constructor registers.
 */
using HandyControl.Data;
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Wit.Controls.Modular.DataView.Controls;
using Wit.GenSoftware.Windows;
using Wit.SDK.Modular.Aop.Attribute;
using Wit.SDK.Modular.Language;
using Wit.SDK.Modular.Language.Entity;
using Wit.SDK.Modular.Sensor.Modular.Connector.Entity;
using Wit.SDK.Modular.Sensor.Modular.Configurator.Interface;
using Wit.SDK.Modular.Sensor.DeviceManager;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.WPF;
using Wit.IxtaNex.Core.Context;
using Wit.IxtaNex.Core.Receiver;
using Wit.IxtaNex.Core.Services;
using Wit.Controls.Modular.IapUpdate;
using Wit.IxtaNex.Windows;
using static Wit.Framework.Communicate.Serial.Entity.SerialPortOption;
using Wit.IxtaNex.Core.Modular.WitSensor.Entity;
using Wit.Controls.Modular.Stm32ISP.Entity;
using Wit.Controls.Modular.Stm32ISP.Froms;
using Wit.SDK.Modular.Broadcast.Context;
using Wit.Controls.Modular.DataView.Modular.Unity3DModelView.Controls;
using Wit.Controls.Modular.DataView.Modular.UnityJointModelView.Controls;
using Wit.SDK.Utils;
using HandyControl.Controls;
using Wit.Controls.Modular.Configurator.Windows;
using Wit.Framework.DataView.Modular.ControlViews.FOGView.Controls;
using Wit.Controls.Modular.MoCap.Windows;
using Wit.Controls.Modular.DeviceModelDataSource;
using Wit.Controls.Modular.Dialog;
using Wit.RegEditor.Forms;
using Wit.IxtaNex.Core.Modular.WitSensor.Context;

using Wit.IxtaNex.Modular.Receiver;
using Wit.IxtaNex.Modular.PlayBack;


namespace Wit.IxtaNex.Core.Windows
{
    [Compoment]
    public class MainWindowViewModel : BaseViewModel
    {
        /// <summary>
        /// Created by ToRenderView when still null and reused after that, so UpdateCurrentControl
        /// does nothing before the first render.
        /// </summary>
        public ViewContainer ViewContainer;


        /// <summary>
        /// Passed to the configurator and the view layout, and required by the register editor and
        /// the data source window. Within this class it is only ever set to true.
        /// </summary>
        private bool _BolDeveloper = false;
        public bool BolDeveloper
        {
            get
            {
                return _BolDeveloper;
            }
            set
            {
                // Raises a change notification only when the value really changes.
                if (_BolDeveloper != value)
                {
                    _BolDeveloper = value;
                    NotifyPropertyChange("BolDeveloper");
                }
            }
        }

        private Visibility _ViewVisibility = Visibility.Visible;
        public Visibility ViewVisibility
        {
            get
            {
                return _ViewVisibility;
            }
            set
            {
                if (_ViewVisibility != value)
                {
                    _ViewVisibility = value;
                    NotifyPropertyChange("ViewVisibility");
                }
            }
        }

        [Resource]
        public MainWindow MainWindow { set; get; }
        [Resource]
        public PlaybackWindow PlaybackWindow { set; get; }
        [Resource]
        public WITHexPlaybackWindow WITHexPlaybackWindow { set; get; }
        [Resource]
        public WitRawPlaybackWindow WitRawPlaybackWindow { set; get; }

        [Resource]
        public DeviceViewModel DeviceVM { get; set; }

        [Resource]
        public Wit.IxtaNex.Windows.RecorderViewModel RecorderVM { get; set; }

        private OpenConfiguratorReceiver OpenConfiguratorReceiver { get; set; }

        private OpenIspUpgradeReceiver OpenIspUpgradeReceiver { get; set; }

        public string _DepictInfo;

        /// <summary>
        /// Window caption text, set in the constructor from the product name text and
        /// Program.Version.
        /// </summary>
        public string DepictInfo
        {
            get
            {
                return _DepictInfo;
            }
            set
            {
                if (_DepictInfo != value)
                {
                    _DepictInfo = value;
                    NotifyPropertyChange("DepictInfo");
                }
            }
        }

        #region 文本
        /// <summary>
        /// Bilingual texts; where shown, each is turned into a string through interpolation, as in
        /// $"{UnableOpenTips}".
        /// </summary>
        private Lang IxtaNexTips = new Lang()
        {
            ZHCN = "IxtaNex上位机",
            EN = "IxtaNex",
        };
        private Lang UnableOpenTips = new Lang()
        {
            ZHCN = "无法打开配置窗口",
            EN = "Unable to open the configuration window",
        };
        private Lang promptTips = new Lang()
        {
            ZHCN = "提示",
            EN = "prompt",
        };
        private Lang developerModeTips = new Lang()
        {
            ZHCN = "开发者模式",
            EN = "The developer mode",
        };
        private Lang PleasePasswordTips = new Lang()
        {
            ZHCN = "请输入密码进入开发者模式",
            EN = "Please enter the password into developer mode",
        };

        private Lang enteredTips = new Lang()
        {
            ZHCN = "已进入开发者模式",
            EN = "Has entered the developer mode",
        };
        private Lang AlreadyTips = new Lang()
        {
            ZHCN = "已经处于开发者模式",
            EN = "Already in developer mode",
        };
        private Lang openDeviceTips = new Lang()
        {
            ZHCN = "请先打开设备",
            EN = "Please open the device",
        };
        /// <summary>
        /// Shared device registry; menus, windows and views all read its DeviceModels and
        /// FirstDeviceModel.
        /// </summary>
        DeviceManager DeviceManager = DeviceManager.GetInstance();
        /// <summary>
        /// Snapshot of the constructing thread's UI culture at construction time, used here only to
        /// format DepictInfo.
        /// </summary>
        internal System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(CultureInfo.CurrentUICulture.Name);
        #endregion


        #region 阀值与参考系
        /// <summary>
        /// Deadline timestamp for the render debounce, in the units of DateTimeUtils.GetTimeStamp;
        /// RenderView writes it and its background thread polls it.
        /// </summary>
        long RenderTime = 0;
        #endregion





        public MainWindowViewModel()
        {
            // A lock file in the config's StartupCmd folder switches developer mode on without the
            // password dialog.
            if (File.Exists(WitApplication.ApplicationConfigDir + "StartupCmd\\锁定开发者模式.txt"))
            {
                this.BolDeveloper = true;
            }
            DepictInfo = string.Format(cultureInfo, $"{IxtaNexTips}-{Program.Version}");

            OpenConfiguratorReceiver = new OpenConfiguratorReceiver(this);
            // The receivers are kept in properties so Dispose can unregister the same instances.
            AppBroadcastContext.RegisterReceiver("OpenConfigurator", OpenConfiguratorReceiver);


            OpenIspUpgradeReceiver = new OpenIspUpgradeReceiver(this);
            AppBroadcastContext.RegisterReceiver("OpenIspUpgrade", OpenIspUpgradeReceiver);
        }


        /// <summary>
        /// 渲染配置菜单
        /// </summary>
        public void RenderConfigMenu()
        {

            if (MainWindow != null && MainWindow.Dispatcher != null)
            {
                // Invoke runs the rebuild synchronously on the UI thread, so ToRenderView can call
                // this from RenderView's background thread.
                MainWindow.Dispatcher.Invoke(new Action(() =>
                {
                    // The menu is rebuilt from scratch each time with one entry per open device;
                    // closed devices get none, so an empty menu means no device is open.
                    MainWindow.MainMenu.ConfigMenuItem.Items.Clear();
                    for (int i = 0; i < DeviceManager.DeviceModels.Count; i++)
                    {
                        DeviceModel deviceModel = DeviceManager.DeviceModels[i];
                        if (deviceModel.IsOpen)
                        {
                            MenuItem itemBtn = new MenuItem();
                            itemBtn.Header = deviceModel.DeviceName;
                            itemBtn.Padding = new Thickness(0, 0, 5, 0);
                            // The device travels in DataContext so that OpenMultiConfig can recover
                            // it from the clicked item.
                            itemBtn.DataContext = deviceModel;


                            itemBtn.Click += OpenMultiConfig;
                            MainWindow.MainMenu.ConfigMenuItem.Items.Add(itemBtn);
                        }
                    }
                }));
            }
        }

        private void OpenMultiConfig(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                if (menuItem.DataContext is DeviceModel deviceModel)
                {
                    OpenConfigurator(deviceModel);
                }
            }
        }


        /// <summary>
        /// Looks the device up by id on the UI thread, and an unknown id does nothing. MainWindow
        /// must already be set, because this path does not check it.
        /// </summary>
        public void OpenConfigurator(string deviceId)
        {
            MainWindow.Dispatcher.Invoke(new Action(() =>
            {
                DeviceModel deviceModel = DeviceManager.FindDeviceById(deviceId);
                if (deviceModel != null)
                {
                    OpenConfigurator(deviceModel);
                }
            }));
        }

        /// <summary>
        /// Builds a fresh configurator by reflection from NowMode.ConfiguratorType and passes it,
        /// the device and the developer flag to a new SensorConfigWindow. Any exception on the way,
        /// including a null NowMode or a type that does not implement IConfigurator, ends in the
        /// "unable to open" message box.
        /// </summary>
        public void OpenConfigurator(DeviceModel deviceModel)
        {
            try
            {
                WitProductOption nowOption = WitApplication.NowMode;

                Type tempType = nowOption.ConfiguratorType;

                // Assembly.CreateInstance uses the type's public parameterless constructor and
                // returns null when the name is not found in that assembly.
                IConfigurator configurator = (IConfigurator)tempType.Assembly.CreateInstance(tempType.FullName);

                SensorConfigWindow sensorConfigWindow = new SensorConfigWindow();
                sensorConfigWindow.Init(configurator, deviceModel, BolDeveloper);
            }
            catch (Exception)
            {
                HandyControl.Controls.MessageBox.Show(new MessageBoxInfo()
                {
                    Message = $"{UnableOpenTips}",
                    Caption = $"{promptTips}",
                    Button = MessageBoxButton.OK,
                    IconBrushKey = "AccentBrush",
                    IconKey = "AskGeometry",
                });

                return;
            }
        }



        /// <summary>
        /// Shows a modal password prompt owned by the main window; ShowDialog blocks, so the check
        /// below runs after the user closes it. The lower-cased input is compared with a fixed
        /// string, so the case of the typed text is ignored. A mismatch closes without any message
        /// and leaves developer mode off.
        /// </summary>
        private void OpenDeveloperDialog()
        {
            InputDialogViewModel inputDialogViewModel = new InputDialogViewModel();
            inputDialogViewModel.Title = $"{developerModeTips}";
            inputDialogViewModel.Text = $"{PleasePasswordTips}";
            inputDialogViewModel.Value = "";
            InputDialog inputDialog = new InputDialog(inputDialogViewModel);
            inputDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            inputDialog.Owner = this.MainWindow;
            inputDialog.ShowDialog();

            if (!inputDialogViewModel.Value.Equals("") && inputDialogViewModel.Value.ToLower().Equals("developer-password-placeholder"))
            {
                BolDeveloper = true;
                HandyControl.Controls.MessageBox.Show(new MessageBoxInfo()
                {
                    Message = $"{enteredTips}",
                    Caption = $"{promptTips}",
                    Button = MessageBoxButton.OK,
                    IconBrushKey = "AccentBrush",
                    IconKey = "AskGeometry",
                });
            }
        }


        /// <summary>
        /// Tells the user when developer mode is already on; otherwise asks for the password.
        /// </summary>
        public void EnterDeveloper()
        {
            if (BolDeveloper)
            {
                HandyControl.Controls.MessageBox.Show(new MessageBoxInfo()
                {
                    Message = $"{AlreadyTips}",
                    Caption = $"{promptTips}",
                    Button = MessageBoxButton.OK,
                    IconBrushKey = "AccentBrush",
                    IconKey = "AskGeometry",
                });
            }
            else
            {
                OpenDeveloperDialog();
            }


        }

        /// <summary>
        /// Gives the data source window every device model, refreshes it, then shows it without
        /// blocking.
        /// </summary>
        private void OpenSoftwareDataSourceWindow()
        {
            DataSourceWindow dataSourceWindow = new DataSourceWindow();
            dataSourceWindow.SetDeviceModelList(DeviceManager.DeviceModels);
            dataSourceWindow.Refersh();
            dataSourceWindow.Show();
        }

        /// <summary>
        /// BolDeveloper is checked again after the dialog because the modal prompt may have just
        /// turned it on, and a wrong password leaves the editor closed. OpenSoftwareDataSource
        /// follows the same pattern.
        /// </summary>
        public void OpenRegEditor()
        {
            if (this.BolDeveloper)
            {
                OpenRegEditorWindow();
            }
            else
            {
                OpenDeveloperDialog();
                if (this.BolDeveloper)
                {
                    OpenRegEditorWindow();
                }
            }
        }
        /// <summary>
        /// Gives the register editor every device model and NowMode's protocol type.
        /// </summary>
        private void OpenRegEditorWindow()
        {
            WitProductOption nowOption = WitApplication.NowMode;
            FrmRegEditor frmRegEditor = new FrmRegEditor(DeviceManager.DeviceModels, nowOption.ProtocolType);
            frmRegEditor.Show();
        }
  
        public void OpenSoftwareDataSource()
        {
            if (this.BolDeveloper)
            {
                OpenSoftwareDataSourceWindow();
            }
            else
            {
                OpenDeveloperDialog();
                if (this.BolDeveloper)
                {
                    OpenSoftwareDataSourceWindow();
                }
            }
        }
        public void OpenMoCapWindow()
        {
            Wit.Controls.Modular.MoCap.Windows.MoCapWindow moCapWindow = new Wit.Controls.Modular.MoCap.Windows.MoCapWindow();
            moCapWindow.Show();
        }
        /// <summary>
        /// When the first device uses a serial port, it is closed, the ISP tool is given that
        /// port's name and baud rate, and the device is reopened once the modal tool closes. With
        /// no device, or with another connector type, the tool opens with only DTR and RTS set.
        /// </summary>
        public void OpenISPUpgradeWindow()
        {
            DeviceModel deviceModel = DeviceManager.FirstDeviceModel;
            // The null-conditional makes connectConfig null when there is no device, which sends
            // control to the else branch.
            IConnectConfig connectConfig = deviceModel?.Connector.GetConfig();
            if (deviceModel != null && connectConfig is SerialPortConfig)
            {
                deviceModel.CloseDevice();
                // Waits 100 ms after closing before the port settings are read again and passed to
                // the ISP tool.
                Thread.Sleep(100);
                SerialPortConfig serialPortConfig = deviceModel.Connector.GetConfig() as SerialPortConfig;
                Stm32ISPFrmOption stm32ISPFrmOption = new Stm32ISPFrmOption();
                stm32ISPFrmOption.ComBaud = serialPortConfig.BaudRate;
                stm32ISPFrmOption.ComPort = serialPortConfig.PortName;
                stm32ISPFrmOption.DTR = true;
                stm32ISPFrmOption.RTS = true;
                Stm32ISPFrm stm32ISPFrm = new Stm32ISPFrm(stm32ISPFrmOption);
                stm32ISPFrm.ShowDialog();

                deviceModel.OpenDevice();
            }
            else
            {

                Stm32ISPFrmOption stm32ISPFrmOption = new Stm32ISPFrmOption();
                stm32ISPFrmOption.DTR = true;
                stm32ISPFrmOption.RTS = true;
                Stm32ISPFrm stm32ISPFrm = new Stm32ISPFrm(stm32ISPFrmOption);
                stm32ISPFrm.ShowDialog();
            }

        }



        

        /// <summary>
        /// 打开固件升级窗口
        /// </summary>
        public void OpenUpgradeWindow()
        {
            // Firmware upgrade needs a device; without one the user is asked to open one first.
            if (DeviceManager.FirstDeviceModel == null)
            {

                HandyControl.Controls.MessageBox.Show(new MessageBoxInfo()
                {
                    Message = $"{openDeviceTips}",
                    Caption = $"{promptTips}",
                    Button = MessageBoxButton.OK,
                    IconBrushKey = "AccentBrush",
                    IconKey = "AskGeometry",
                });
                return;
            }


            WitProductOption productOption = WitApplication.NowMode;
            // Writes the remembered upgrade file path into NowMode's IapUpgradeOption, so the
            // change stays on that shared option object.
            productOption.IapUpgradeOption.UpgradeFilePath = WitApplication.ApplicationConfig.UpgradeFilePath;
            SensorUpgradeWindow upgradeWindow = new SensorUpgradeWindow(DeviceManager.FirstDeviceModel, productOption.IapUpgradeOption);
            upgradeWindow.Owner = MainWindow;
            upgradeWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // Subscribed only while the modal window is open. A file picked there is saved to
            // ApplicationConfig.UpgradeFilePath and appears again on the next open through the
            // assignment above.
            upgradeWindow.OnChooseFile += UpgradeWindow_OnChooseFile;
            upgradeWindow.ShowDialog();
            upgradeWindow.OnChooseFile -= UpgradeWindow_OnChooseFile;
        }

        private void UpgradeWindow_OnChooseFile(string upgradeFilePath)
        {
            WitApplication.ApplicationConfig.UpgradeFilePath = upgradeFilePath;
        }

        /// <summary>
        /// Debounces render requests: each call moves the deadline 500 timestamp units past now,
        /// and a waiting thread starts only when the stored deadline is not in the future. Example:
        /// a call at 1000 with RenderTime 0 sets 1500 and starts the thread, then a call at 1200
        /// moves it to 1700 without a new thread. The thread polls every 10 ms and renders once
        /// after 1700.
        /// </summary>
        public void RenderView()
        {

            long renderTime = DateTimeUtils.GetTimeStamp();
            if (RenderTime > renderTime)
            {
                RenderTime = renderTime + 500;
            }
            else
            {
                RenderTime = renderTime + 500;
                // A background thread, so a pending render does not keep the process alive at
                // exit.
                new Thread(() =>
                {
                    while (true)
                    {
                        long time = DateTimeUtils.GetTimeStamp();
                        if (time > RenderTime)
                        {
                            break;
                        }
                        Thread.Sleep(10);
                    }

                    ToRenderView();

                })
                { IsBackground = true }.Start();
            }

        }


        /// <summary>
        /// Runs on RenderView's thread and does the view work through the dispatcher. An existing
        /// container keeps its selected tab across the reload, while a new one is created, added to
        /// ViewRoot and starts at tab 0. Both paths then build controls for the current
        /// DeviceModels.
        /// </summary>
        private void ToRenderView()
        {

            if (MainWindow != null && MainWindow.Dispatcher != null)
            {
                MainWindow.Dispatcher.Invoke(new Action(() =>
                {
                    WitProductOption nowOption = WitApplication.NowMode;
                    int index = 0;
                    if (ViewContainer != null)
                    {
                        index = ViewContainer.GetTabIndex();
                        ViewContainer.LoadData(nowOption.ViewContainerConfig, BolDeveloper);
                        ViewContainer.OnDispose();
                    }
                    else
                    {
                        ViewContainer = new ViewContainer();
                        ViewContainer.LoadData(nowOption.ViewContainerConfig, BolDeveloper);
                        MainWindow.ViewRoot.Children.Add(ViewContainer);
                    }
                    ViewContainer.BuildControl(DeviceManager.DeviceModels);
                    ViewContainer.SetTabIndex(index);
                }));
            }
            // Runs after the dispatcher block so the configuration menu also lists the devices
            // open at this render; it does its own dispatching.
            RenderConfigMenu();
        }

        public void UpdateCurrentControl(DeviceModel deviceModel)
        {
            if (ViewContainer != null)
            {
                ViewContainer.UpdateCurrentControl(deviceModel);
            }
        }

        /// <summary>
        /// The playback windows are injected instances owned by the main window and shown without
        /// blocking, so repeated calls reuse the same window object.
        /// </summary>
        internal void OpenPlaybackWindow()
        {
            PlaybackWindow playbackWindow = PlaybackWindow;
            playbackWindow.Owner = MainWindow;
            playbackWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            playbackWindow.Show();
        }
        internal void WITHexOpenPlaybackWindow()
        {
            WITHexPlaybackWindow playbackWindow = WITHexPlaybackWindow;
            playbackWindow.Owner = MainWindow;
            playbackWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            playbackWindow.Show();
        }

        internal void WITRawOpenPlaybackWindow()
        {
            WitRawPlaybackWindow playbackWindow = WitRawPlaybackWindow;
            playbackWindow.Owner = MainWindow;
            playbackWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            playbackWindow.Show();
        }
        #region IDisposable Support
        /// <summary>
        /// Makes Dispose run its cleanup once; later calls do nothing.
        /// </summary>
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                DeviceVM.Dispose();
                // Unregisters the same receiver instances the constructor registered under
                // "OpenConfigurator" and "OpenIspUpgrade".
                AppBroadcastContext.UnregisterReceiver(OpenConfiguratorReceiver);
                AppBroadcastContext.UnregisterReceiver(OpenIspUpgradeReceiver);
                // Releases the static instances of the three Unity-based views.
                Unity3DScatterView.DisposeInstance();
                Wit.Controls.Modular.DataView.Modular.Unity3DModelView.Controls.Unity3DModelView.DisposeInstance();
                UnityJointModelView.DisposeInstance();

                disposedValue = true;
            }
        }

        public void OnDispose()
        {
            // 请勿更改此代码。将清理代码放入以上 Dispose(bool disposing) 中。
            Dispose(true);
            // Tells the runtime not to run a finalizer for this object once cleanup is done.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
