// Stand-in for the maker's SDK device manager (Wit.SDK.Modular.Sensor.DeviceManager): the one list of devices and its events.
using System.Collections.Generic;
using System.Linq;
using Wit.SDK.Modular.Sensor.Device;

namespace Wit.SDK.Modular.Sensor.DeviceManager
{
    public class DeviceManagerEvents
    {
        public delegate void OpenDeviceEvent(DeviceModel deviceModel);
        public delegate void CloseDeviceEvent(DeviceModel deviceModel);
        public delegate void AppendDeviceEvent(DeviceModel deviceModel);
    }

    public class DeviceManager
    {
        private static readonly DeviceManager instance = new DeviceManager();

        public static DeviceManager GetInstance() => instance;

        public List<DeviceModel> DeviceModels { get; } = new List<DeviceModel>();

        public event DeviceManagerEvents.OpenDeviceEvent OnOpenDevice;
        public event DeviceManagerEvents.CloseDeviceEvent OnCloseDevice;
        public event DeviceManagerEvents.AppendDeviceEvent OnAppendDevice;

        public DeviceModel FirstDeviceModel => DeviceModels.FirstOrDefault();

        public DeviceModel FindDeviceById(string deviceId)
        {
            return DeviceModels.FirstOrDefault(d => d.DeviceId == deviceId);
        }

        public bool ContainsDevice(DeviceModel deviceModel)
        {
            return DeviceModels.Contains(deviceModel);
        }

        public void AppendDevice(DeviceModel deviceModel)
        {
            if (ContainsDevice(deviceModel)) return;
            DeviceModels.Add(deviceModel);
            OnAppendDevice?.Invoke(deviceModel);
        }

        public void OpenDevice(DeviceModel deviceModel)
        {
            deviceModel.OpenDevice();
            OnOpenDevice?.Invoke(deviceModel);
        }

        public void CloseDevice(DeviceModel deviceModel)
        {
            deviceModel.CloseDevice();
            OnCloseDevice?.Invoke(deviceModel);
        }

        /// <summary>
        /// Closes and removes every device.
        /// </summary>
        public void ClearDevice()
        {
            foreach (DeviceModel deviceModel in DeviceModels.ToList())
            {
                if (deviceModel.IsOpen) CloseDevice(deviceModel);
            }
            DeviceModels.Clear();
        }
    }
}
