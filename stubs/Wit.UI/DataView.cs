// Stand-in for the maker's data-view library (Wit.Controls.Modular.DataView, Wit.Framework.DataView): a tab per device listing its data; the 3D views are not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Wit.SDK.Modular.Sensor.Device;

namespace Wit.Controls.Modular.DataView.Controls
{
    /// <summary>
    /// The views a product mode shows.
    /// </summary>
    public class ViewContainerConfig
    {
    }

    /// <summary>
    /// One tab per device with a list of its keys and values, refreshed on update.
    /// </summary>
    public class ViewContainer : UserControl
    {
        private readonly TabControl tabControl = new TabControl();
        private readonly Dictionary<DeviceModel, TextBlock> views = new Dictionary<DeviceModel, TextBlock>();
        private readonly Dictionary<DeviceModel, DateTime> lastUpdates = new Dictionary<DeviceModel, DateTime>();

        public ViewContainer()
        {
            Content = tabControl;
        }

        public void LoadData(ViewContainerConfig config, bool bolDeveloper)
        {
        }

        public void OnDispose()
        {
            tabControl.Items.Clear();
            views.Clear();
        }

        public void BuildControl(List<DeviceModel> deviceModels)
        {
            OnDispose();
            foreach (DeviceModel deviceModel in deviceModels)
            {
                TextBlock text = new TextBlock() { Margin = new System.Windows.Thickness(8) };
                views[deviceModel] = text;
                tabControl.Items.Add(new TabItem() { Header = deviceModel.DeviceName, Content = new ScrollViewer() { Content = text } });
                Show(deviceModel);
            }
        }

        public int GetTabIndex() => tabControl.SelectedIndex < 0 ? 0 : tabControl.SelectedIndex;

        public void SetTabIndex(int index)
        {
            if (index < tabControl.Items.Count) tabControl.SelectedIndex = index;
        }

        /// <summary>
        /// May come from any thread; at most one refresh of each device every 100 ms.
        /// </summary>
        public void UpdateCurrentControl(DeviceModel deviceModel)
        {
            lock (lastUpdates)
            {
                if (lastUpdates.TryGetValue(deviceModel, out DateTime last) && (DateTime.Now - last).TotalMilliseconds < 100) return;
                lastUpdates[deviceModel] = DateTime.Now;
            }
            Dispatcher.BeginInvoke(new Action(() => Show(deviceModel)));
        }

        private void Show(DeviceModel deviceModel)
        {
            if (views.TryGetValue(deviceModel, out TextBlock text))
                text.Text = string.Join(Environment.NewLine, deviceModel.GetDeviceDataList().Select(p => p.Key + " = " + p.Value));
        }
    }
}

namespace Wit.Controls.Modular.DataView.Modular.Unity3DModelView.Controls
{
    /// <summary>The 3D model view is not rebuilt; there is no instance to dispose.</summary>
    public static class Unity3DModelView
    {
        public static void DisposeInstance() { }
    }
}

namespace Wit.Controls.Modular.DataView.Modular.UnityJointModelView.Controls
{
    /// <summary>The joint model view is not rebuilt; there is no instance to dispose.</summary>
    public static class UnityJointModelView
    {
        public static void DisposeInstance() { }
    }
}

namespace Wit.Framework.DataView.Modular.ControlViews.FOGView.Controls
{
    /// <summary>The 3D scatter view is not rebuilt; there is no instance to dispose.</summary>
    public static class Unity3DScatterView
    {
        public static void DisposeInstance() { }
    }
}
