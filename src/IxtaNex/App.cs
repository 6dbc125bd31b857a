using System.Windows;
using System.Windows.Media;
using HandyControl.Data;

namespace Wit.IxtaNex
{
    /// <summary>
    /// The WPF application. The skin is chosen once at start from the saved config.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// The playback windows are hidden, not closed, so the program ends with the main window.
        /// </summary>
        public App()
        {
            ShutdownMode = ShutdownMode.OnMainWindowClose;
        }

        /// <summary>
        /// Dark for SkinType.Dark, the default light look for any other value.
        /// </summary>
        public void ApplySkin(SkinType skinType)
        {
            bool dark = skinType == SkinType.Dark;
            Resources["RegionBrush"] = new SolidColorBrush(dark ? Color.FromRgb(0x1C, 0x1C, 0x1C) : Colors.White);
            Resources["PrimaryTextBrush"] = new SolidColorBrush(dark ? Color.FromRgb(0xE0, 0xE0, 0xE0) : Color.FromRgb(0x21, 0x21, 0x21));
        }
    }
}
