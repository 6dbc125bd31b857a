using Wit.SDK.Modular.Broadcast.Entity;
using Wit.SDK.Modular.Broadcast.Interface;
using Wit.IxtaNex.Modular.MainWindow.Controls;

namespace Wit.IxtaNex.Modular.Receiver
{
    /// <summary>
    /// The "RecordConfigurator" broadcast starts or stops recording through the main menu.
    /// </summary>
    public class RecordConfiguratorReceiver : IReceiver
    {
        private MainMenu mainMenu;

        public RecordConfiguratorReceiver(MainMenu mainMenu)
        {
            this.mainMenu = mainMenu;
        }

        public void onReceive(string action, BroadcastParameter broadcastParameter)
        {
            mainMenu.RecordData();
        }
    }
}
