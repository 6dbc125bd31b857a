/*
 * Relays a broadcast to the main window's view model. On any received action, it reads the
 * "DeviceId" parameter and, unless that is null or empty, asks the view model to open the
 * configurator for that device.
 */
using System.Text;
using Wit.SDK.Modular.Broadcast.Entity;
using Wit.SDK.Modular.Broadcast.Interface;
using Wit.SDK.Utils;
using Wit.IxtaNex.Core.Windows;

namespace Wit.IxtaNex.Core.Receiver
{
    public class OpenConfiguratorReceiver : IReceiver
    {
        private MainWindowViewModel mainWindowViewModel;

        public OpenConfiguratorReceiver(MainWindowViewModel mainWindowViewModel)
        {
            this.mainWindowViewModel = mainWindowViewModel;
        }

        public void onReceive(string action, BroadcastParameter broadcastParameter)
        {
            string deviceId = broadcastParameter.GetString("DeviceId");
            if (string.IsNullOrEmpty(deviceId)) return;

            mainWindowViewModel.OpenConfigurator(deviceId);
        }
    }
}
