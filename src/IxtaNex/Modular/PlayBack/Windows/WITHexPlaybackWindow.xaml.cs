/*
 * Window for replaying .bin recordings. It differs from the plain playback window only in its
 * labels and in wiring the view model's ExportFile to the export button.
 */
using Wit.GenSoftware.Modular.Playback.Windows;
using Wit.SDK.Modular.Aop.Attribute;
using Wit.SDK.Modular.Language.Entity;

namespace Wit.IxtaNex.Modular.PlayBack
{
    /// <summary>
    /// Hex数据回放
    /// Replays a .bin recording one group of frames at a time, and exports it as a table.
    /// </summary>
    [Compoment]
    public partial class WITHexPlaybackWindow : PlaybackWindowBase
    {
        private Lang TitleTips = new Lang() { ZHCN = "Hex数据回放", EN = "Hex Playback" };
        private Lang SpeedTips = new Lang() { ZHCN = "速度(行/秒)", EN = "Speed (rows/s)" };
        private Lang ExportTips = new Lang() { ZHCN = "导出", EN = "Export" };

        [Resource]
        public WITHexPlaybackWindowViewModel ViewModel { get; set; }

        public WITHexPlaybackWindow()
        {
            InitializeComponent();
            SpeedText.Text = SpeedTips.ToString();
            // The export button comes from the shared window layout; only its label is set here,
            // from the current language.
            ExportButton.Content = ExportTips.ToString();
        }

        [PostConstruct]
        public void Init()
        {
            // Binding runs here rather than in the constructor, because ViewModel is filled only
            // after every bean has been created.
            Bind(ViewModel, TitleTips, ViewModel.LoadPlayFile, ViewModel.ChooseFile, ViewModel.ControlBtnClick, ViewModel.ExportFile);
        }
    }
}
