using System;
using Wit.SDK.Modular.Broadcast.Entity;
using Wit.SDK.Modular.Broadcast.Interface;
using Wit.IxtaNex.Core.Windows;

namespace Wit.IxtaNex.Modular.Receiver
{
    /// <summary>
    /// The "OpenIspUpgrade" broadcast opens the ISP upgrade window, on the main window's thread.
    /// </summary>
    public class OpenIspUpgradeReceiver : IReceiver
    {
        private MainWindowViewModel mainWindowViewModel;

        public OpenIspUpgradeReceiver(MainWindowViewModel mainWindowViewModel)
        {
            this.mainWindowViewModel = mainWindowViewModel;
        }

        public void onReceive(string action, BroadcastParameter broadcastParameter)
        {
            mainWindowViewModel.MainWindow.Dispatcher.Invoke(new Action(() => mainWindowViewModel.OpenISPUpgradeWindow()));
        }
    }
}
