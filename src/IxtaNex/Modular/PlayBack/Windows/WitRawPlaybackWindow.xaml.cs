/*
 * Window for raw byte playback. It binds its view model's actions like the other playback windows,
 * but its speed label counts bytes per 100 ms instead of rows per second.
 */
using Wit.GenSoftware.Modular.Playback.Windows;
using Wit.SDK.Modular.Aop.Attribute;
using Wit.SDK.Modular.Language.Entity;

namespace Wit.IxtaNex.Modular.PlayBack
{
    /// <summary>
    /// 原始数据回放
    /// Feeds any capture to a playback device in chunks, and transfers it into a new recording.
    /// </summary>
    [Compoment]
    public partial class WitRawPlaybackWindow : PlaybackWindowBase
    {
        private Lang TitleTips = new Lang() { ZHCN = "原始数据回放", EN = "Raw Playback" };
        private Lang SpeedTips = new Lang() { ZHCN = "速度(字节/100ms)", EN = "Speed (bytes/100 ms)" };
        private Lang ExportTips = new Lang() { ZHCN = "转存", EN = "Transfer" };

        [Resource]
        public WitRawPlaybackWindowViewModel ViewModel { get; set; }

        public WitRawPlaybackWindow()
        {
            InitializeComponent();
            SpeedText.Text = SpeedTips.ToString();
            // The shared export button is relabelled as a transfer, yet still calls the view
            // model's ExportFile through the base.
            ExportButton.Content = ExportTips.ToString();
        }

        [PostConstruct]
        public void Init()
        {
            // Runs after injection, when ViewModel is set. Binding earlier would capture actions
            // from a null view model.
            Bind(ViewModel, TitleTips, ViewModel.LoadPlayFile, ViewModel.ChooseFile, ViewModel.ControlBtnClick, ViewModel.ExportFile);
        }
    }
}
