using System.Linq;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Modular.Searcher.Entity;

namespace Wit.GenSoftware.Modular.SearchDevice.Windows
{
    /// <summary>
    /// The device search window for BLE 5.0 devices; the chosen device is the first one the
    /// search found.
    /// </summary>
    public class Ble5SearchDeviceWindow : SearchDeviceWindow
    {
        /// <summary>
        /// The search runs with the current mode's searcher option, which is the one given.
        /// </summary>
        public Ble5SearchDeviceWindow(SearcherOption searcherOption, bool bolDeveloper) : base(bolDeveloper)
        {
        }

        /// <summary>
        /// 选中的设备
        /// Null when nothing was found.
        /// </summary>
        public DeviceModel ChooseDevice => ViewModel.SearchResult.FirstOrDefault();
    }
}
