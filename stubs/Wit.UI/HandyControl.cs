// Stand-in for HandyControl (not served by the registry): the message box and the data types the program uses.
using System.Windows;

namespace HandyControl.Data
{
    public enum SkinType
    {
        Default,
        Dark,
    }

    public class MessageBoxInfo
    {
        public string Message { get; set; }
        public string Caption { get; set; }
        public MessageBoxButton Button { get; set; } = MessageBoxButton.OK;
        public string IconBrushKey { get; set; }
        public string IconKey { get; set; }
    }
}

namespace HandyControl.Controls
{
    using HandyControl.Data;

    public static class MessageBox
    {
        /// <summary>
        /// Shows the standard message box with the info's text, caption and buttons.
        /// </summary>
        public static MessageBoxResult Show(MessageBoxInfo info)
        {
            if (Application.Current == null) return System.Windows.MessageBox.Show(info.Message ?? "", info.Caption ?? "", info.Button);
            return Application.Current.Dispatcher.Invoke(() => System.Windows.MessageBox.Show(info.Message ?? "", info.Caption ?? "", info.Button));
        }
    }
}
