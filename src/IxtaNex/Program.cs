using System;
using Wit.GenSoftware.Windows;
using Wit.IxtaNex.Core.Context;
using Wit.SDK.Modular.Aop.Context;

namespace Wit.IxtaNex
{
    /// <summary>
    /// 程序入口
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// 软件版本
        /// </summary>
        public static string Version { get; } = typeof(Program).Assembly.GetName().Version.ToString(3);

        /// <summary>
        /// Order matters: the first touch of WitApplication loads config, language and mode
        /// before any bean is made, and the application exists before the windows so that they
        /// find its resources. The playback window beans are made first, so the main window is
        /// named the application's main window before it runs.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            HandyControl.Data.SkinType skinType = WitApplication.ApplicationConfig.SkinType;
            App app = new App();
            app.ApplySkin(skinType);
            WitApplication.ApplicationContext = new ApplicationContext(typeof(Program).Assembly);
            MainWindow mainWindow = WitApplication.ApplicationContext.GetBean<MainWindow>();
            app.MainWindow = mainWindow;
            app.Run(mainWindow);
        }
    }
}
