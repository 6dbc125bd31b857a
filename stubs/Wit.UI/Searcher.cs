// Stand-in for the maker's device-panel library (Wit.Searcher.Wpf): choose the product, list the devices and open or close them.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Device.Entity;
using Wit.SDK.Modular.Sensor.Modular.Connector.Entity;
using Wit.SDK.Modular.Sensor.Modular.Searcher.Entity;
using Wit.SDK.Modular.Sensor.Modular.Searcher.Interface;
using Wit.Searcher.Wpf.Manager.Entity;
using Wit.Searcher.Wpf.Searcher.Search.Entity;
using SdkDeviceManager = Wit.SDK.Modular.Sensor.DeviceManager.DeviceManager;

namespace Wit.Searcher.Wpf.Searcher.Search.Entity
{
    /// <summary>A product mode that finds its devices itself: the mode's searcher and rates.</summary>
    public class FinderContextOption
    {
        public AbsSearcher Searcher { get; set; }
        public SearcherOption SearcherOption { get; set; }
    }
}

namespace Wit.Searcher.Wpf.Manager.Entity
{
    public class SearcherControlOption
    {
        public string SelectedProduct { get; set; }
        public List<string> ProductList { get; set; }
        public SearcherOption SearcherOption { get; set; }
        public ConnectionOption ConnectionOption { get; set; }
        public DeviceOption DeviceOption { get; set; }
    }

    public class FinderControlOption
    {
        public string SelectedProduct { get; set; }
        public List<string> ProductList { get; set; }
        public FinderContextOption FinderContextOption { get; set; }
    }
}

namespace Wit.Searcher.Wpf.Manager
{
    /// <summary>
    /// Product choice on top, then port, baud, address and CAN baud of a device to add, then the
    /// devices of the device manager, each with an open or close button. Adding and opening are
    /// handed to the program through OnAppendDevice and OnToggleDevice.
    /// </summary>
    public class SearcherControl : UserControl, IDisposable
    {
        public delegate void ChangeProductEvent(string productName);
        public event ChangeProductEvent OnChangeProduct;

        public delegate void AppendDeviceEvent(string portName, int baud, string modbusId, int canBaud);
        public event AppendDeviceEvent OnAppendDevice;

        public delegate void ToggleDeviceEvent(DeviceModel deviceModel);
        public event ToggleDeviceEvent OnToggleDevice;

        private readonly ComboBox productBox = new ComboBox() { Margin = new Thickness(4) };
        private readonly WrapPanel connectPanel = new WrapPanel();
        private readonly StackPanel devicePanel = new StackPanel();
        private readonly SdkDeviceManager deviceManager = SdkDeviceManager.GetInstance();

        public SearcherControl()
        {
            StackPanel root = new StackPanel();
            root.Children.Add(productBox);
            root.Children.Add(connectPanel);
            root.Children.Add(devicePanel);
            Content = root;
            productBox.SelectionChanged += (s, e) =>
            {
                if (IsLoaded && productBox.SelectedItem is string name) OnChangeProduct?.Invoke(name);
            };
            deviceManager.OnAppendDevice += Refresh;
            deviceManager.OnOpenDevice += Refresh;
            deviceManager.OnCloseDevice += Refresh;
        }

        protected void LoadProducts(string selectedProduct, List<string> productList)
        {
            productBox.ItemsSource = productList;
            productBox.SelectedItem = selectedProduct;
            Refresh(null);
        }

        public void LoadData(SearcherControlOption option)
        {
            LoadProducts(option.SelectedProduct, option.ProductList);
            ConnectionOption connection = option.ConnectionOption;
            ComboBox portBox = new ComboBox() { ItemsSource = System.IO.Ports.SerialPort.GetPortNames(), Width = 110, Margin = new Thickness(4), ToolTip = "Port" };
            ComboBox baudBox = new ComboBox() { ItemsSource = option.SearcherOption.Bauds, IsEditable = true, Text = connection.SerialPortOption.DefaultBaud.ToString(), Width = 90, Margin = new Thickness(4), ToolTip = "Baud" };
            TextBox addrBox = new TextBox() { Text = "0x" + connection.DefaultId.ToString("X2"), Width = 50, Margin = new Thickness(4), ToolTip = "Address", Visibility = connection.IsMulti ? Visibility.Visible : Visibility.Collapsed };
            ComboBox canBaudBox = new ComboBox() { ItemsSource = new[] { 125000, 250000, 500000, 1000000 }, IsEditable = true, Width = 90, Margin = new Thickness(4), ToolTip = "CAN baud", Visibility = connection.canOption.IsCan ? Visibility.Visible : Visibility.Collapsed };
            Button addButton = new Button() { Content = "+", Width = 30, Margin = new Thickness(4) };
            addButton.Click += (s, e) => OnAppendDevice?.Invoke(portBox.Text, int.TryParse(baudBox.Text, out int baud) ? baud : 0, addrBox.Text, int.TryParse(canBaudBox.Text, out int canBaud) ? canBaud : 0);
            connectPanel.Children.Clear();
            foreach (UIElement element in new UIElement[] { portBox, baudBox, addrBox, canBaudBox, addButton }) connectPanel.Children.Add(element);
        }

        private void Refresh(DeviceModel changed)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                devicePanel.Children.Clear();
                foreach (DeviceModel deviceModel in deviceManager.DeviceModels.ToArray())
                {
                    Button button = new Button() { Content = (deviceModel.IsOpen ? "■ " : "▶ ") + deviceModel.DeviceName, Margin = new Thickness(4) };
                    button.Click += (s, e) => ToggleDevice(deviceModel);
                    devicePanel.Children.Add(button);
                }
            }));
        }

        protected void ToggleDevice(DeviceModel deviceModel)
        {
            OnToggleDevice?.Invoke(deviceModel);
        }

        public void Dispose()
        {
            deviceManager.OnAppendDevice -= Refresh;
            deviceManager.OnOpenDevice -= Refresh;
            deviceManager.OnCloseDevice -= Refresh;
        }
    }

    /// <summary>
    /// The panel of a product mode that finds its devices itself.
    /// </summary>
    public class FinderControl : SearcherControl
    {
        private FinderContextOption finderContextOption;

        public void LoadData(FinderControlOption option)
        {
            LoadProducts(option.SelectedProduct, option.ProductList);
            finderContextOption = option.FinderContextOption;
        }

        /// <summary>
        /// Searches the serial ports with the mode's searcher at its rates, off the UI thread, and
        /// hands each device found to OnToggleDevice on the UI thread.
        /// </summary>
        public void NoDeviceFinderStart()
        {
            FinderContextOption context = finderContextOption;
            if (context == null || context.Searcher.IsSearching()) return;
            context.SearcherOption.PortNames = System.IO.Ports.SerialPort.GetPortNames();
            new Thread(() =>
            {
                context.Searcher.BeginStart(context.SearcherOption);
                foreach (DeviceModel deviceModel in context.Searcher.GetResult())
                {
                    Dispatcher.BeginInvoke(new Action(() => ToggleDevice(deviceModel)));
                }
            }) { IsBackground = true }.Start();
        }
    }
}
