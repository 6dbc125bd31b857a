/*
 * Builds the quick-start window in code, with no XAML: a single wrapping text block holding the
 * numbered steps in the current language.
 */
using System.Windows;
using System.Windows.Controls;
using Wit.SDK.Modular.Language.Entity;

namespace Wit.IxtaNex.UseWizard.Windows
{
    /// <summary>
    /// 快捷使用
    /// The quick-start steps.
    /// </summary>
    public class UseWizardWindow : Window
    {
        private Lang TitleTips = new Lang() { ZHCN = "快捷使用", EN = "Quick Start" };
        private Lang StepsTips = new Lang()
        {
            ZHCN = "1. 在左侧设备面板选择产品型号。\n2. 连接设备：工具 > 智能匹配产品，或在设备面板打开设备。\n3. 在数据视图查看数据。\n4. 文件 > 开始记录，记录数据；文件 > 回放，回放记录。\n5. 帮助 > 设置，修改读取间隔和读取指令。",
            EN = "1. Choose the product model in the device panel on the left.\n2. Connect a device: Tools > Match Products, or open it in the device panel.\n3. Watch its data in the data view.\n4. File > Start Record records the data; File > Playback replays a recording.\n5. Help > Settings changes the read interval and the read commands.",
        };

        public UseWizardWindow()
        {
            Title = TitleTips.ToString();
            Width = 520;
            // The width is fixed at 520 while the height follows the text, so longer step text
            // makes the window taller instead of wider.
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The steps are one string split by line breaks, so each step starts on its own line
            // and long ones wrap inside the margin.
            Content = new TextBlock() { Text = StepsTips.ToString(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(16) };
        }
    }
}
