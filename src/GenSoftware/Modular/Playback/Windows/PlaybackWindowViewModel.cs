/*
 * Loads a recorded playback file and replays its rows into device models on a background thread,
 * at PlaySpeed rows per second, while bound properties report button text, progress and messages.
 * ChooseFile stores the selected path and calls LoadPlayFile, which replaces playbackInfo.
 * ControlBtnClick refuses to play until that load is Completed, then flips IsPlaying and calls
 * StartPlay. StartPlay hands devices that DeviceManager does not yet contain to the main window's
 * device view model and starts PlayThread, which parses each row into key=value pairs for the
 * matching device. The UI thread and the worker share IsPlaying, PlayDataIndex and playThread:
 * clearing IsPlaying ends the loop, and PlayDataIndex keeps the position for the next play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using HandyControl.Data;
using Wit.SDK.Modular.Aop.Attribute;
using Wit.SDK.Modular.Language.Entity;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.WPF;
using Microsoft.Win32;
using Wit.SDK.Utils;
using System.Threading;
using HandyControl.Controls;
using Wit.SDK.Modular.Sensor.DeviceManager;
using Wit.IxtaNex.Core.Modular.Playback.Entity;
using Wit.IxtaNex.Core.Context;
using System.Windows.Threading;

namespace Wit.GenSoftware.Modular.Playback.Windows
{
    [Compoment]
    public class PlaybackWindowViewModel : BaseViewModel
    {
        /// <summary>
        /// The backing fields are public, and the constructor writes them directly, so no change
        /// notification is raised at start; each property below notifies only when its value
        /// actually changes.
        /// </summary>
        public string _ControlBtn;
        /// <summary>
        /// PlayThread tests this before every tick; it is cleared by a pause click or when the last
        /// row has been replayed.
        /// </summary>
        public bool IsPlaying;
        /// <summary>
        /// Index of the next row to replay; a pause keeps it, so the next play resumes at the same
        /// row.
        /// </summary>
        public int PlayDataIndex;
        public string _PlayFilePath;
        public string _Msg;
        public double _ProgressBarValue;
        /// <summary>
        /// Rows per second: each tick sleeps 1000 / PlaySpeed ms, so the default 10 gives 100 ms
        /// per row, and 3 gives 333 ms because integer division truncates.
        /// </summary>
        public int _PlaySpeed;
        /// <summary>  开始播放  </summary>
        public static Lang StartBroadcast = new Lang { ZHCN = "开始播放", EN = "start broadcast" };
        /// <summary>  结束播放提示  </summary>
        public static Lang EndBroadcast = new Lang { ZHCN = "暂停播放", EN = "end broadcast" };
        /// <summary>  请选择播放文件  </summary>
        public static Lang SelectionError = new Lang { ZHCN = "请选择正确的播放文件", EN = "Please select the correct playing file" };
        /// <summary>  播放结束消息  </summary>
        public static Lang PlayEnd = new Lang { ZHCN = "播放结束", EN = "Play End" };
        /// <summary>  回放文件加载成功 消息  </summary>
        public static Lang LoadSuccess = new Lang { ZHCN = "加载回放文件完成，准备回放", EN = "The playback file is loaded and ready for playback" };
        /// <summary>  回放文件加载失败  </summary>
        public static Lang LoadFailed = new Lang { ZHCN = "加载回放文件失败，该文件不正确", EN = "Failed to load the playback file. The file is incorrect" };

        private Lang promptTips = new Lang { ZHCN = "提示", EN = "prompt" };
        /// <summary>  主界面  </summary>
        [Resource]
        public Wit.GenSoftware.Windows.MainWindow MainWindow
        {
            get; set;
        }
        private Lang ReadyTips = new Lang { ZHCN = "就绪...", EN = "Ready..." };
        /// <summary>  回放任务数据  </summary>
        private PlaybackInfo playbackInfo = null;
        private Lang InPlayTips = new Lang { ZHCN = "播放中..", EN = "In the play.." };

        /// <summary>  开始播放  </summary>
        public static string playText = StartBroadcast.ToString();
        /// <summary>  暂停播放  </summary>
        public static string pauseText = EndBroadcast.ToString();

        /// <summary>
        /// Starts idle with the play caption, 10 rows per second and the ready text; the saved path
        /// is only displayed, and playbackInfo stays null until LoadPlayFile runs.
        /// </summary>
        public PlaybackWindowViewModel()
        {
            _PlayFilePath = WitApplication.ApplicationConfig.PlayFilePath;
            _ControlBtn = playText;
            IsPlaying = false;
            _PlaySpeed = 10;
            _Msg = ReadyTips.ToString();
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
        /// <summary>
        /// 控制播放按钮点击执行方法
        /// </summary>
        internal void ControlBtnClick()
        {
            // Play is refused while no file is loaded or the last load was not Completed; the box
            // is shown and IsPlaying, the button and the index stay as they were.
            if (playbackInfo == null || !playbackInfo.Completed)
            {
                HandyControl.Controls.MessageBox.Show(new MessageBoxInfo
                {
                    Message = SelectionError.ToString(),
                    Caption = promptTips.ToString(),
                    Button = MessageBoxButton.OK,
                    IconBrushKey = "AccentBrush",
                    IconKey = "AskGeometry"
                });
                return;
            }
            // IsPlaying is set before StartPlay because the new thread's loop tests it on entry; a
            // pause only clears the flag, so a worker already sleeping still replays one more row
            // before its loop test ends it.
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
            Dictionary<string, DeviceModel> PlaybackDeviceModels = playbackInfo.PlaybackDeviceModels;

            for (int i = 0; PlaybackDeviceModels != null && i < PlaybackDeviceModels.Count; i++)
            {
                KeyValuePair<string, DeviceModel> PlaybackDeviceModel = PlaybackDeviceModels.ElementAt(i);
                DeviceModel DeviceModel = PlaybackDeviceModel.Value;

                // Only devices that DeviceManager does not already contain are passed to
                // ToggleDevice; those already present are left as they are.
                if (DeviceManager.GetInstance().ContainsDevice(DeviceModel) == false)
                {
                    MainWindow.ViewModel.DeviceVM.ToggleDevice(DeviceModel);
                }
            }
            // The background thread does not block process exit. A thread that a later play has
            // replaced stops at its next tick.
            Thread thread = new Thread(PlayThread);
            thread.IsBackground = true;
            // playThread is assigned before Start so the new thread already counts as the latest
            // when it first compares itself.
            playThread = thread;
            thread.Start();
        }
        /// <summary>  The thread of the latest play  </summary>
        private Thread playThread;
        private void PlayThread()
        {
            while (IsPlaying == true)
            {
                Thread.Sleep(1000 / PlaySpeed);
                // This covers a pause followed by a new play within one interval: the old thread
                // wakes with IsPlaying true again, finds it is no longer playThread and leaves, so
                // only one thread advances PlayDataIndex.
                if (playThread != Thread.CurrentThread)
                {
                    break;
                }

                // At the end the index resets to 0, IsPlaying is cleared and the pass ends, so the
                // end message stays and the next play starts at row 0.
                if (PlayDataIndex >= playbackInfo.DataCount)
                {
                    Msg = PlayEnd.ToString();
                    ControlBtn = playText;
                    PlayDataIndex = 0;
                    IsPlaying = false;
                    break;
                }
                Dictionary<string, DeviceModel> PlaybackDeviceModels = playbackInfo.PlaybackDeviceModels;

                string dataRow = playbackInfo.GetDataRowText(PlayDataIndex);
                // A row is the device name, '>>>' and its pairs; a row without exactly one
                // separator does not split into 2 parts and is skipped, yet still counts toward
                // progress. For 'A>>>x=1,y=2' the key is 'A.Play' and the pairs are 'x=1' and
                // 'y=2'.
                string[] dataArray = dataRow.Split(new string[] { ">>>" }, StringSplitOptions.None);
                if (dataArray != null && dataArray.Length == 2)
                {
                    string key = string.Format("{0}.Play", dataArray[0]);
                    string value = dataArray[1];
                    if (PlaybackDeviceModels.ContainsKey(key))
                    {
                        DeviceModel DeviceModel = PlaybackDeviceModels[key];
                        string[] dataKeyValueStr = value.Split(new char[] { ',' });
                        for (int dataKeyValueIndex = 0; dataKeyValueStr != null && dataKeyValueIndex < dataKeyValueStr.Length; dataKeyValueIndex++)
                        {
                            string[] keyValueStr = dataKeyValueStr[dataKeyValueIndex].Split(new char[] { '=' });
                            // A pair with no '=' or with more than one, such as 'x' or 'x=1=2', is
                            // ignored, while the other pairs of the row still apply.
                            if (keyValueStr != null && keyValueStr.Length == 2)
                            {
                                DeviceModel.SetDeviceData(keyValueStr[0], keyValueStr[1]);
                            }
                        }
                    }
                }

                // Progress uses the index before the increment, so the row just replayed counts as
                // done.
                SetProgressBarValue(PlayDataIndex);
                PlayDataIndex++;
            }
        }
        private void SetProgressBarValue(int Index)
        {
            // Percent of rows done, rounded to two decimals: with DataCount 200, index 0 gives 0.5
            // and index 199 gives 100.
            ProgressBarValue = Math.Round((1.0 * (Index + 1) / playbackInfo.DataCount) * 100, 2);
            Msg = InPlayTips.ToString() + ProgressBarValue.ToString() + " % ";
        }
        /// <summary>
        /// 选择文件
        /// </summary>
        internal void ChooseFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.RestoreDirectory = true;
            // Only .play files are offered. A cancelled dialog keeps the loaded file; a selection
            // is persisted before loading, even if the load fails.
            openFileDialog.Filter = "play文件|*.play";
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
            playbackInfo = Modular.Playback.Utils.PlaybackUtils.LoadFile(PlayFilePath);

            // ControlBtnClick checks Completed, so a failed load blocks play until another file
            // loads.
            if (playbackInfo.Completed == true)
            {
                Msg = LoadSuccess.ToString();
            }
            else
            {
                Msg = LoadFailed.ToString();
            }
        }
    }
}
