/*
 * Window for replaying .play recordings. The container creates it once. After ViewModel is filled,
 * Init hands the view model's load, choose and play actions to the shared base, with no export
 * action.
 */
using Wit.GenSoftware.Modular.Playback.Windows;
using Wit.SDK.Modular.Aop.Attribute;
using Wit.SDK.Modular.Language.Entity;

namespace Wit.IxtaNex.Modular.PlayBack
{
    /// <summary>
    /// 数据回放
    /// Replays a .play recording row by row into playback devices.
    /// </summary>
    [Compoment]
    public partial class PlaybackWindow : PlaybackWindowBase
    {
        private Lang TitleTips = new Lang() { ZHCN = "数据回放", EN = "Playback" };
        private Lang SpeedTips = new Lang() { ZHCN = "速度(行/秒)", EN = "Speed (rows/s)" };

        [Resource]
        public PlaybackWindowViewModel ViewModel { get; set; }

        public PlaybackWindow()
        {
            InitializeComponent();
            SpeedText.Text = SpeedTips.ToString();
        }

        [PostConstruct]
        public void Init()
        {
            // ViewModel is null in the constructor and is set only by injection, so binding has to
            // wait until PostConstruct.
            Bind(ViewModel, TitleTips, ViewModel.LoadPlayFile, ViewModel.ChooseFile, ViewModel.ControlBtnClick, null);
        }
    }
}
