/*
 * Drives the device-connection panel of the main window. Init runs after construction and
 * subscribes to the device manager's open, append and close events. The open and append handlers
 * attach the device's key-update event to UpdateCurrentControl, the close handler detaches it, and
 * all three re-render the main view. ChangeModel switches the active product option, clears
 * devices, reloads the read command list, and swaps in either a finder or a searcher control,
 * depending on whether the option has a finder context. ToggleDevice and AppendDevice, called from
 * those controls, register devices with the device manager and open or close them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Device.Entity;
using Wit.SDK.Modular.Sensor.DeviceManager;
using Wit.SDK.Modular.WPF;
using Wit.SDK.Modular.Aop.Attribute;
using Wit.SDK.Utils;
using Wit.IxtaNex.Core.Context;
using Wit.IxtaNex.Core.Modular.WitSensor.Entity;
using Wit.IxtaNex.Core.Modular.WitSensor.Context;
using Wit.GenSoftware.Windows;
using HandyControl.Data;
using SYSMessageBox = HandyControl.Controls.MessageBox;
using Wit.SDK.Modular.Language.Entity;
using Wit.Searcher.Wpf.Manager;
using Wit.Searcher.Wpf.Manager.Entity;
using Wit.Searcher.Wpf.Searcher.Search.Entity;
using Wit.IxtaNex.Modular.Device;
using Wit.SDK.Modular.Sensor.Modular.DataProcessor.Context;
using Wit.SDK.Modular.Aop.Context;

namespace Wit.IxtaNex.Core.Services
{
    /// <summary>
    /// 设备ViewModel类(连接按钮用)
    /// </summary>
    [Compoment]
    public class DeviceViewModel : BaseViewModel
    {
        /// <summary>
        /// The shared singleton. All event subscriptions and the device list in this class go
        /// through it.
        /// </summary>
        private DeviceManager DeviceManager = DeviceManager.GetInstance();
        [Resource]
        public MainWindow MainWindow { get; set; }
        /// <summary>
        /// Shown with the exception text appended when ToggleDevice fails.
        /// </summary>
        private static Lang OpenErrorTips = new Lang() { ZHCN = "打开设备发生错误,请重新连接设备再试：", EN = "Open the device error, please try again reconnect the device:" };
        private static Lang promptTips = new Lang() { ZHCN = "提示", EN = "prompt" };

        public SearcherControl searcherControl { get; private set; }
        public FinderControl finderControl { get; private set; }

        /// <summary>
        /// 初始化
        /// </summary>
        [PostConstruct]
        public void Init()
        {
            // Delegates built from the same instance method compare equal, so removing before
            // adding keeps a repeated Init call from attaching the open and close handlers twice.
            DeviceManager.OnOpenDevice -= new DeviceManagerEvents.OpenDeviceEvent(OnOpenDevice);
            DeviceManager.OnOpenDevice += new DeviceManagerEvents.OpenDeviceEvent(OnOpenDevice);
            DeviceManager.OnAppendDevice += new DeviceManagerEvents.AppendDeviceEvent(DeviceManager_OnAppendDevice);
            DeviceManager.OnCloseDevice -= new DeviceManagerEvents.CloseDeviceEvent(OnCloseDevice);
            DeviceManager.OnCloseDevice += new DeviceManagerEvents.CloseDeviceEvent(OnCloseDevice);
        }

        private void LoadControl()
        {
            // The old control is disposed before a new one replaces it in DeviceMngGrid, so a
            // stale panel is not left holding resources, and it is no longer the loaded one.
            if (searcherControl != null) searcherControl.Dispose();
            if (finderControl != null) finderControl.Dispose();
            searcherControl = null;
            finderControl = null;

            // A non-null FinderContextOption selects the finder panel. Otherwise the searcher
            // panel is loaded.
            WitProductOption sensorOption = WitApplication.NowMode;
            if (sensorOption.FinderContextOption != null)
                LoadFinderControl();
            else
                LoadSearcherControl();
        }

        public void NoDeviceFinderStart()
        {
            // Waits 5 s on a background thread, which does not keep the process alive, then runs
            // on the UI thread through Dispatcher.Invoke. finderControl is read only at that
            // point, so if a searcher has replaced it by then, nothing happens.
            new Thread(new ThreadStart(() =>
            {
                Thread.Sleep(5000);
                if (MainWindow != null && MainWindow.Dispatcher != null)
                {
                    MainWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        if (finderControl != null) finderControl.NoDeviceFinderStart();
                    }));
                }
            })) { IsBackground = true }.Start();
        }

        private void OnCloseDevice(DeviceModel deviceModel)
        {
            // Detaches the key-update handler so a closed device no longer updates the current
            // control.
            deviceModel.OnListenKeyUpdate -= new DeviceEvents.OnListenKeyUpdateHandler(ListenKeyUpdate);

            MainWindow.ViewModel.RenderView();
        }


        private void OnOpenDevice(DeviceModel deviceModel)
        {
            // Removing before adding leaves exactly one handler, even if a device is appended and
            // then opened, or opened again.
            deviceModel.OnListenKeyUpdate -= new DeviceEvents.OnListenKeyUpdateHandler(ListenKeyUpdate);
            deviceModel.OnListenKeyUpdate += new DeviceEvents.OnListenKeyUpdateHandler(ListenKeyUpdate);

            MainWindow.ViewModel.RenderView();
        }

        private void DeviceManager_OnAppendDevice(DeviceModel deviceModel)
        {
            deviceModel.OnListenKeyUpdate -= new DeviceEvents.OnListenKeyUpdateHandler(ListenKeyUpdate);
            deviceModel.OnListenKeyUpdate += new DeviceEvents.OnListenKeyUpdateHandler(ListenKeyUpdate);

            MainWindow.ViewModel.RenderView();
        }

        private void LoadFinderControl()
        {
            WitProductOption sensorOption = WitApplication.NowMode;
            finderControl = new FinderControl();
            finderControl.LoadData(new FinderControlOption()
            {
                SelectedProduct = sensorOption.Model,
                ProductList = GetProductList(),
                FinderContextOption= sensorOption.FinderContextOption
            });
            finderControl.OnChangeProduct -= new FinderControl.ChangeProductEvent(ChangeModel);
            finderControl.OnChangeProduct += new FinderControl.ChangeProductEvent(ChangeModel);
            // No removal is needed here, because finderControl is a fresh instance each time this
            // method runs.
            finderControl.OnToggleDevice += new FinderControl.ToggleDeviceEvent(ToggleDevice);
            MainWindow.DeviceMngGrid.Children.Clear();
            MainWindow.DeviceMngGrid.Children.Add(finderControl);
            // Starts the delayed no-device start that NoDeviceFinderStart schedules for the new
            // finder.
            NoDeviceFinderStart();
        }
        private void LoadSearcherControl()
        {
            WitProductOption sensorOption = WitApplication.NowMode;
            searcherControl = new SearcherControl();
            searcherControl.LoadData(new SearcherControlOption()
            {
                SelectedProduct = sensorOption.Model,
                ProductList = GetProductList(),
                SearcherOption = sensorOption.SearcherOption,
                ConnectionOption = sensorOption.ConnectionOption,
                DeviceOption= sensorOption.DeviceOption
            });
            searcherControl.OnChangeProduct -= new SearcherControl.ChangeProductEvent(ChangeModel);
            searcherControl.OnChangeProduct += new SearcherControl.ChangeProductEvent(ChangeModel);
            // The panel's add and open buttons connect devices through OpenDeviceUtils and the
            // device manager, with their input checks and error messages.
            searcherControl.OnAppendDevice += new SearcherControl.AppendDeviceEvent(AppendDevice);
            searcherControl.OnToggleDevice += new SearcherControl.ToggleDeviceEvent(ToggleDevice);
            MainWindow.DeviceMngGrid.Children.Clear();
            MainWindow.DeviceMngGrid.Children.Add(searcherControl);
        }

        private List<string> GetProductList()
        {
            // Builds a new list, so the control gets its own list rather than
            // WitApplication.SPModeList itself.
            List<string> productList = new List<string>();
            for (int i = 0; i < WitApplication.SPModeList.Count; i++)
            {
                string modeName = WitApplication.SPModeList[i];
                productList.Add(modeName);
            }
            return productList;
        }
        public void ChangeModel()
        {
            // Re-applies the current model's option through the full switch below, which reloads
            // the panel and clears devices.
            ChangeModel(WitApplication.NowMode.Model);
        }
        private void ChangeModel(string newModeName)
        {
            WitProductOption sensorOption = WitSensorUtils.GetSensorOption(newModeName);
            // An unknown model name leaves the mode, the devices and the panel unchanged.
            if (sensorOption == null) return;

            WitApplication.NowMode = sensorOption;
            WitApplication.ApplicationConfig.LastModel = sensorOption.Model;
            // Without a view model, only the mode and the saved LastModel change. The devices and
            // the panel stay as they are.
            if (MainWindow.ViewModel != null)
            {
                // Clears the old product's devices before the new panel and view are loaded.
                DeviceManager.ClearDevice();
                DataProcessorContext.ReadCmdList = CopyObjectUtils.CopyOjbect<List<CmdBean>>(sensorOption.ReadCmdList);
                LoadControl();
                MainWindow.ViewModel.RenderView();
                MainWindow.ViewModel.RecorderVM.LoadData();
            }
        }

        private void ListenKeyUpdate(DeviceModel deviceModel)
        {
            MainWindow.ViewModel.UpdateCurrentControl(deviceModel);
        }

        /// <summary>
        /// 设备连接状态切换
        /// @param deviceModel 设备Model
        /// </summary>
        public void ToggleDevice(DeviceModel deviceModel)
        {
            // An unknown device is registered before it is opened or closed. This call is outside
            // the try, so its exceptions are not caught here.
            if (!DeviceManager.ContainsDevice(deviceModel))
                DeviceManager.AppendDevice(deviceModel);
            try
            {
                // Only open or close failures reach the message box, which shows OpenErrorTips
                // followed by the exception text.
                if (!deviceModel.IsOpen) DeviceManager.OpenDevice(deviceModel);
                else DeviceManager.CloseDevice(deviceModel);
            }
            catch (Exception ex)
            {
                SYSMessageBox.Show(new MessageBoxInfo
                {
                    Message = OpenErrorTips.ToString() + ex.Message,
                    Caption = promptTips.ToString(),
                    Button = MessageBoxButton.OK,
                    IconBrushKey = "AccentBrush",
                    IconKey = "AskGeometry"
                });
            }
        }

        public void AppendDevice(string inPortName, int inBaud, string inModbusid)
        {
            // Passes 0 as the CAN baud when the caller has none.
            AppendDevice(inPortName, inBaud, inModbusid,0);
        }

        public void AppendDevice(string inPortName, int inBaud, string inModbusid,int inCanBaud)
        {
            WitProductOption sensorOption = WitApplication.NowMode;
            DeviceModel deviceModel = OpenDeviceUtils.OpenDevice(sensorOption.ConnectionOption, sensorOption.DeviceOption, inPortName, inBaud, inModbusid,inCanBaud);
            // If OpenDeviceUtils returns null, nothing is added to the device manager.
            if (deviceModel != null) DeviceManager.AppendDevice(deviceModel);
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
        }
    }

}
