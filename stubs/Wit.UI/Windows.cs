// Stand-ins for the maker's tool windows (upgrade, ISP, configurator, motion capture, data source, input dialog, register editor, network setup): plain windows that open, not the tools themselves.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Device.Entity;
using Wit.SDK.Modular.Sensor.Modular.Configurator.Interface;

namespace Wit.Controls.Modular.IapUpdate
{
    public class IapUpgradeOption
    {
        public string UpgradeFilePath { get; set; }
    }

    /// <summary>
    /// Shows the device and the firmware file; choosing a file raises OnChooseFile.
    /// </summary>
    public class SensorUpgradeWindow : Window
    {
        public delegate void ChooseFileHandler(string upgradeFilePath);
        public event ChooseFileHandler OnChooseFile;

        public SensorUpgradeWindow(DeviceModel deviceModel, IapUpgradeOption option)
        {
            Title = "Upgrade " + deviceModel.DeviceName;
            Width = 480;
            Height = 160;
            TextBox fileBox = new TextBox() { Text = option.UpgradeFilePath ?? "", IsReadOnly = true, Margin = new Thickness(8) };
            Button chooseButton = new Button() { Content = "...", Margin = new Thickness(8) };
            chooseButton.Click += (s, e) =>
            {
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                if (dialog.ShowDialog() == true)
                {
                    option.UpgradeFilePath = dialog.FileName;
                    fileBox.Text = dialog.FileName;
                    OnChooseFile?.Invoke(dialog.FileName);
                }
            };
            StackPanel panel = new StackPanel();
            panel.Children.Add(fileBox);
            panel.Children.Add(chooseButton);
            Content = panel;
        }
    }
}

namespace Wit.Controls.Modular.Stm32ISP.Entity
{
    public class Stm32ISPFrmOption
    {
        public int ComBaud { get; set; }
        public string ComPort { get; set; }
        public bool DTR { get; set; }
        public bool RTS { get; set; }
    }
}

namespace Wit.Controls.Modular.Stm32ISP.Froms
{
    using Wit.Controls.Modular.Stm32ISP.Entity;

    /// <summary>Shows the port and rate the flashing would use.</summary>
    public class Stm32ISPFrm : System.Windows.Forms.Form
    {
        public Stm32ISPFrm(Stm32ISPFrmOption option)
        {
            Text = "ISP";
            Controls.Add(new System.Windows.Forms.Label() { Dock = System.Windows.Forms.DockStyle.Fill, Text = (option.ComPort ?? "") + " " + option.ComBaud });
        }
    }
}

namespace Wit.Controls.Modular.Configurator.Windows
{
    /// <summary>Shows the device the configurator is for.</summary>
    public class SensorConfigWindow : Window
    {
        public void Init(IConfigurator configurator, DeviceModel deviceModel, bool bolDeveloper)
        {
            Title = deviceModel.DeviceName;
            Width = 400;
            Height = 200;
            Content = new TextBlock() { Text = configurator.GetType().Name, Margin = new Thickness(8) };
            Show();
        }
    }
}

namespace Wit.Controls.Modular.Configurator
{
    /// <summary>The configurator the product modes name.</summary>
    public class SensorConfigurator : IConfigurator
    {
    }
}

namespace Wit.Controls.Modular.MoCap.Windows
{
    public class MoCapWindow : Window
    {
        public MoCapWindow()
        {
            Title = "MoCap";
            Width = 400;
            Height = 300;
        }
    }
}

namespace Wit.Controls.Modular.DeviceModelDataSource
{
    /// <summary>Lists the devices and their data.</summary>
    public class DataSourceWindow : Window
    {
        private List<DeviceModel> deviceModels = new List<DeviceModel>();
        private readonly TextBlock text = new TextBlock() { Margin = new Thickness(8) };

        public DataSourceWindow()
        {
            Title = "Data Source";
            Width = 400;
            Height = 300;
            Content = new ScrollViewer() { Content = text };
        }

        public void SetDeviceModelList(List<DeviceModel> deviceModels)
        {
            this.deviceModels = deviceModels;
        }

        public void Refersh()
        {
            List<string> lines = new List<string>();
            foreach (DeviceModel deviceModel in deviceModels)
            {
                lines.Add(deviceModel.DeviceName);
                foreach (var pair in deviceModel.GetDeviceDataList()) lines.Add("  " + pair.Key + " = " + pair.Value);
            }
            text.Text = string.Join(Environment.NewLine, lines);
        }
    }
}

namespace Wit.Controls.Modular.Dialog
{
    public class InputDialogViewModel
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Value { get; set; } = "";
    }

    /// <summary>A prompt with one text box; OK keeps the entered value.</summary>
    public class InputDialog : Window
    {
        public InputDialog(InputDialogViewModel viewModel)
        {
            Title = viewModel.Title;
            Width = 360;
            SizeToContent = SizeToContent.Height;
            PasswordBox box = new PasswordBox() { Margin = new Thickness(8) };
            Button ok = new Button() { Content = "OK", IsDefault = true, Margin = new Thickness(8) };
            ok.Click += (s, e) => { viewModel.Value = box.Password; Close(); };
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock() { Text = viewModel.Text, Margin = new Thickness(8) });
            panel.Children.Add(box);
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}

namespace Wit.RegEditor.Forms
{
    /// <summary>Lists the devices the register editor would work on.</summary>
    public class FrmRegEditor : System.Windows.Forms.Form
    {
        public FrmRegEditor(List<DeviceModel> deviceModels, ProtocolType protocolType)
        {
            Text = "Registration Editor " + protocolType;
            System.Windows.Forms.ListBox list = new System.Windows.Forms.ListBox() { Dock = System.Windows.Forms.DockStyle.Fill };
            foreach (DeviceModel deviceModel in deviceModels) list.Items.Add(deviceModel.DeviceName);
            Controls.Add(list);
        }
    }
}

namespace Wit.Sensor.Modular.Standard.WT901WIFI.Windows
{
    public class FrmWiredDistributionNetwork : System.Windows.Forms.Form
    {
        public FrmWiredDistributionNetwork()
        {
            Text = "Configure Network";
        }
    }
}
