/*
 * Loads a binary record file into WITHexPlaybackInfo and replays its rows of raw bytes into one
 * device model on a background thread, at PlaySpeed rows per second; it can also export the loaded
 * data to a text file. ChooseFile saves the path and calls LoadPlayFile, and ControlBtnClick and
 * ExportFile both refuse to act until that load is Completed. StartPlay marks the file's device
 * model as a playback device, passes it to the main window's device view model if DeviceManager
 * lacks it, and starts PlayThread, which feeds each row to OnDataReceived. IsPlaying,
 * PlayDataIndex and playThread are shared between the UI thread and that worker.
 */
using System;
using System.Windows;
using HandyControl.Data;
using Wit.SDK.Modular.Aop.Attribute;
using Wit.SDK.Modular.Language.Entity;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.WPF;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using HandyControl.Controls;
using Wit.SDK.Modular.Sensor.DeviceManager;
using Wit.IxtaNex.Core.Modular.Playback.Entity;
using Wit.IxtaNex.Core.Context;
using System.Windows.Threading;

namespace Wit.GenSoftware.Modular.Playback.Windows
{
    [Compoment]
    public class WITHexPlaybackWindowViewModel : BaseViewModel
    {
        /// <summary>
        /// The backing fields are public, and the constructor writes them directly, so no
        /// notification is raised at start; each property below notifies only on a real change.
        /// </summary>
        public string _ControlBtn;
        /// <summary>
        /// PlayThread tests this before every tick; a pause click or the end of the data clears it.
        /// </summary>
        public bool IsPlaying;
        /// <summary>
        /// Index of the next row; a pause keeps it, and only reaching the last row resets it to 0.
        /// </summary>
        public int PlayDataIndex;
        public string _PlayFilePath;
        public string _Msg;
        public double _ProgressBarValue;
        /// <summary>
        /// Rows per second: each tick sleeps 1000 / PlaySpeed ms, so the default 10 gives 100 ms
        /// per row and 4 gives 250 ms.
        /// </summary>
        public int _PlaySpeed;

        /// <summary>  回放任务数据  </summary>
        private WITHexPlaybackInfo playbackInfo = null;
        private Lang InPlayTips = new Lang { ZHCN = "播放中..", EN = "In the play.." };

        /// <summary>
        /// Starts idle with speed 10 and the ready text; the restored path is not loaded, so
        /// playbackInfo stays null until LoadPlayFile runs.
        /// </summary>
        public WITHexPlaybackWindowViewModel()
        {
            _PlayFilePath = WitApplication.ApplicationConfig.PlayFilePath;
            _ControlBtn = playText;
            IsPlaying = false;
            _PlaySpeed = 10;
            _Msg = BeReadyTips.ToString();
        }
        /// <summary>  操作按钮文本  </summary>
        public string ControlBtn
        {
            get => _ControlBtn;
            set
            {
                if (_ControlBtn != value)
                {
                    _ControlBtn = value;
                    NotifyPropertyChange("ControlBtn");
                }
            }
        }
        /// <summary>  播放文件路径  </summary>
        public string PlayFilePath
        {
            get => _PlayFilePath;
            set
            {
                if (_PlayFilePath != value)
                {
                    _PlayFilePath = value;
                    NotifyPropertyChange("PlayFilePath");
                }
            }
        }
        /// <summary>  消息  </summary>
        public string Msg
        {
            get => _Msg;
            set
            {
                if (_Msg != value)
                {
                    _Msg = value;
                    NotifyPropertyChange("Msg");
                }
            }
        }
        /// <summary>  进度条值  </summary>
        public double ProgressBarValue
        {
            get => _ProgressBarValue;
            set
            {
                if (_ProgressBarValue != value)
                {
                    _ProgressBarValue = value;
                    NotifyPropertyChange("ProgressBarValue");
                }
            }
        }
        /// <summary>  播放速度 hz  </summary>
        public int PlaySpeed
        {
            get => _PlaySpeed;
            set
            {
                if (_PlaySpeed != value)
                {
                    _PlaySpeed = value;
                    NotifyPropertyChange("PlaySpeed");
                }
            }
        }

        /// <summary>  开始播放提示  </summary>
        private static Lang StartPlayTips = new Lang { ZHCN = "开始播放", EN = "Start playing" };
        /// <summary>  暂停播放提示  </summary>
        private static Lang StopPlayTips = new Lang { ZHCN = "暂停播放", EN = "Stop playing" };
        /// <summary>  就绪播放提示  </summary>
        private static Lang BeReadyTips = new Lang { ZHCN = "就绪...", EN = "Be ready..." };
        
        /// <summary>  请选择HEX文件  </summary>
        private static Lang SelectFileTips = new Lang { ZHCN = "请选择正确的Hex记录文件", EN = "Please select the correct Hex record file" };
        /// <summary>  播放结束消息  </summary>
        private static Lang PlayEndTips = new Lang { ZHCN = "播放结束", EN = "Play End" };

        /// <summary>  正在加载Hex文件  </summary>
        private static Lang LoadFileTips = new Lang { ZHCN = "正在加载HEX文件......", EN = "Loading HEX file" };
        /// <summary>  加载Hex文件完成  </summary>
        private static Lang LoadReadyTips = new Lang { ZHCN = "加载HEX文件完成，准备回放", EN = "The HEX file is loaded and ready for playback" };
        /// <summary>  加载Hex文件失败  </summary>
        private static Lang LoadFailedTips = new Lang { ZHCN = "加载HEX文件失败，改文件不正确", EN = "Failed to load HEX file, incorrect file change" };

        /// <summary>  请选择正确的Hex记录文件 提示  </summary>
        private static Lang SelectCorrectFileTips = new Lang { ZHCN = "请选择正确的Hex记录文件", EN = "Please select the correct Hex record file" };
        /// <summary>  数据记录在上位机Record文件夹下  </summary>
        private static Lang WhetherOpenFileTips = new Lang { ZHCN = "数据记录完成,数据记录在上位机Record文件夹下,请问是否打开此记录文件",
            EN = "After the data recording is completed, the data will be recorded in the Record folder of the PC software. whether to open this record file" };
        /// <summary>  记录完成提示  </summary>
        private static Lang RecordCompletionFileTips = new Lang { ZHCN = "记录完成提示", EN = "Record completion prompt" };
        /// <summary>  导出Hex文件失败  </summary>
        private static Lang FileErrorTips = new Lang { ZHCN = "文件出错导出失败", EN = "File error Export failed" };

        /// <summary>  开始播放  </summary>
        public static string playText = StartPlayTips.ToString();
        /// <summary>  暂停播放  </summary>
        public static string pauseText = StopPlayTips.ToString();

        /// <summary>
        /// 控制播放按钮点击执行方法
        /// </summary>
        internal void ControlBtnClick()
        {
            // Without a Completed load the click only shows a message box, which has no caption
            // here, and the play state stays unchanged.
            if (playbackInfo == null || !playbackInfo.Completed)
            {
                HandyControl.Controls.MessageBox.Show(new MessageBoxInfo
                {
                    Message = SelectFileTips.ToString(),
                    Button = MessageBoxButton.OK,
                    IconBrushKey = "AccentBrush",
                    IconKey = "AskGeometry"
                });
                return;
            }
            // IsPlaying is set before StartPlay because the worker's loop tests it on entry; a
            // pause only clears it, so a worker already sleeping still feeds one more row before
            // leaving.
            if (IsPlaying == false)
            {
                IsPlaying = true;
                ControlBtn = pauseText;
                StartPlay();
            }
            else
            {
                IsPlaying = false;
                ControlBtn = playText;
            }
        }
        /// <summary>
        /// 开始播放
        /// </summary>
        internal void StartPlay()
        {
            DeviceModel DeviceModel = playbackInfo.deviceModel;
            // The flag is set on the file's device model on every play, before DeviceManager is
            // asked about it.
            DeviceModel.IsPlaybackDevice = true;

            if (DeviceManager.GetInstance().ContainsDevice(DeviceModel) == false)
            {
                // The main window is fetched from the application context on each play, and
                // ToggleDevice is called only when DeviceManager does not yet contain the model.
                WitApplication.ApplicationContext.GetBean<Wit.GenSoftware.Windows.MainWindow>().ViewModel.DeviceVM.ToggleDevice(DeviceModel);
            }

            // A background thread does not keep the process alive if the window closes during
            // playback. A thread that a later play has replaced stops at its next tick.
            Thread thread = new Thread(PlayThread);
            thread.IsBackground = true;
            // playThread is assigned before Start so the new thread counts as the latest from its
            // first check.
            playThread = thread;
            thread.Start();
        }
        /// <summary>  The thread of the latest play  </summary>
        private Thread playThread;
        private void PlayThread()
        {
            // The device model is read once per pass, and every row of this pass goes to that
            // model.
            DeviceModel DeviceModel = playbackInfo.deviceModel;

            while (IsPlaying == true)
            {
                // The sleep comes before each row, so the first row arrives one interval after the
                // click.
                Thread.Sleep(1000 / PlaySpeed);
                // A pause and a new play inside one sleep leave the old thread seeing IsPlaying
                // true again; this check makes it leave, so only one thread advances
                // PlayDataIndex.
                if (playThread != Thread.CurrentThread)
                {
                    break;
                }

                // At the end the index goes back to 0, IsPlaying is cleared and the pass ends, so
                // the end message stays and the next play starts at row 0.
                if (PlayDataIndex >= playbackInfo.DataCount)
                {
                    Msg = PlayEndTips.ToString();
                    ControlBtn = playText;
                    PlayDataIndex = 0;
                    IsPlaying = false;
                    break;
                }

                // Each stored row is passed on as raw bytes, as if the device had just received
                // them.
                byte[] data = playbackInfo.GetRowData(PlayDataIndex);
                DeviceModel.OnDataReceived(data);
                // Progress uses the index before the increment, so the row just fed counts as
                // done.
                SetProgressBarValue(PlayDataIndex);
                PlayDataIndex++;
            }
        }
        private void SetProgressBarValue(int Index)
        {
            // Percent of rows done, rounded to two decimals: with DataCount 400, index 0 gives
            // 0.25 and index 399 gives 100.
            ProgressBarValue = Math.Round((1.0 * (Index + 1) / playbackInfo.DataCount) * 100, 2);
            Msg = InPlayTips.ToString() + ProgressBarValue.ToString() + "%";
        }
        /// <summary>
        /// 选择文件
        /// </summary>
        internal void ChooseFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Filter = "BIN文件|*.bin|所有文件|*.*";
            // A cancelled dialog keeps the loaded file. A chosen path is saved to the config
            // before loading, so it is restored next time even when loading fails.
            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }
            PlayFilePath = openFileDialog.FileName;
            WitApplication.ApplicationConfig.PlayFilePath = openFileDialog.FileName;

            LoadPlayFile();
        }
        /// <summary>
        /// 加载回放文件
        /// </summary>
        public void LoadPlayFile()
        {
            if (playbackInfo != null)
            {
                playbackInfo.Close();
            }
            
            // The loading text is set before Load runs and is replaced by the ready or failed text
            // once Load returns.
            Msg = LoadFileTips.ToString();

            // Each load builds a new info object; the previous one was closed just above.
            playbackInfo = new WITHexPlaybackInfo();
            playbackInfo.Load(PlayFilePath);

            // Completed gates both play and export.
            if (playbackInfo.Completed == true)
            {
                Msg = LoadReadyTips.ToString();
            }
            else
            {
                Msg = LoadFailedTips.ToString();
            }
        }
        /// <summary>
        /// 导出文件
        /// </summary>
        internal void ExportFile()
        {
            // Export needs a Completed load, just as play does; otherwise only the message box is
            // shown.
            if (playbackInfo == null || !playbackInfo.Completed)
            {
                HandyControl.Controls.MessageBox.Show(new MessageBoxInfo
                {
                    Message = SelectCorrectFileTips.ToString(),
                    Button = MessageBoxButton.OK,
                    IconBrushKey = "AccentBrush",
                    IconKey = "AskGeometry"
                });
                return;
            }
            // Exports go to the record folder under a fixed prefix and a timestamp down to
            // ten-thousandths of a second, so successive exports get distinct names.
            string filename = WitApplication.RecordDir + "\\Contoso协议HEX文件转文本" + DateTime.Now.ToString("_yyyy-MM-dd-HH-mm-ss-ffff") + ".txt";
            bool isSuccess = playbackInfo.ExportFile(filename);
            if (isSuccess)
            {
                // Only a Yes answer opens the exported file; No and Cancel both just close the
                // dialog.
                MessageBoxResult result = System.Windows.MessageBox.Show(WhetherOpenFileTips.ToString(), RecordCompletionFileTips.ToString(), MessageBoxButton.YesNoCancel);
                if (result == MessageBoxResult.Yes)
                {
                    Process.Start(filename);
                }
            }
            else
            {
                // A false result from ExportFile shows the error box, and nothing is opened.
                HandyControl.Controls.MessageBox.Show(new MessageBoxInfo
                {
                    Message = FileErrorTips.ToString(),
                    Button = MessageBoxButton.OK,
                    IconBrushKey = "AccentBrush",
                    IconKey = "AskGeometry"
                });
            }
        }
    }
}
