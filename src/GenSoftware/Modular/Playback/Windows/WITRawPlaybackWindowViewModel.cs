/*
 * Replays a raw byte file into one device model in fixed-size chunks on a background thread. It
 * can instead push the whole file through that model on another background thread, between
 * playbackInfo.StartRecord and StopRecord. LoadPlayFile builds a RawPlaybackInfo with its device
 * model and reads the file size, and ChooseFile later points that same object at a new file. Both
 * set isCheck on success, and CheckFilePath refuses play and transfer without it. PlayThread and
 * Unloading share the byte offset count, while ControlBtnEnabled and ExportBtnEnabled keep the
 * buttons from starting a transfer during play or anything during a transfer.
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
using Wit.SDK.Utils;
using System.Threading;
using HandyControl.Controls;
using Wit.SDK.Modular.Sensor.DeviceManager;
using Wit.IxtaNex.Modular.Playback.Raw;
using Wit.IxtaNex.Core.Context;
using System.Windows.Threading;
using System.Windows.Forms;
using System.IO;

namespace Wit.GenSoftware.Modular.Playback.Windows
{
    [Compoment]
    public class WitRawPlaybackWindowViewModel : BaseViewModel
    {
        /// <summary>
        /// PlayThread tests this before reading each chunk; a pause click or reaching the end
        /// clears it.
        /// </summary>
        public bool IsPlaying;
        public int PlayDataIndex;
        /// <summary>
        /// Holds the file name, its size as DataCount and the device model; only LoadPlayFile
        /// replaces it.
        /// </summary>
        public RawPlaybackInfo playbackInfo;
        /// <summary>
        /// Both button flags start true; a transfer clears both until it finishes or fails, and
        /// play clears only ExportBtnEnabled.
        /// </summary>
        public bool _ControlBtnEnabled;
        public bool _ExportBtnEnabled;
        public string _ControlBtn;
        public string _PlayFilePath;
        public string _Msg;
        public double _ProgressBarValue;
        /// <summary>
        /// Bytes per chunk during play; each chunk waits 100 ms, so the default 100 gives about
        /// 1000 bytes per second and 500 gives about 5000.
        /// </summary>
        public int _PlaySpeed;

        public bool ControlBtnEnabled
        {
            get => _ControlBtnEnabled;
            set
            {
                if (_ControlBtnEnabled != value)
                {
                    _ControlBtnEnabled = value;
                    NotifyPropertyChange("ControlBtnEnabled");
                }
            }
        }

        public bool ExportBtnEnabled
        {
            get => _ExportBtnEnabled;
            set
            {
                if (_ExportBtnEnabled != value)
                {
                    _ExportBtnEnabled = value;
                    NotifyPropertyChange("ExportBtnEnabled");
                }
            }
        }

        private Lang InPlayTips = new Lang { ZHCN = "播放中..", EN = "In the play.." };

        /// <summary>
        /// Starts idle with 100-byte chunks, both buttons enabled and the ready text; playbackInfo
        /// stays null until LoadPlayFile runs.
        /// </summary>
        public WitRawPlaybackWindowViewModel()
        {
            _PlayFilePath = WitApplication.ApplicationConfig.PlayFilePath;
            _ControlBtn = playText;
            IsPlaying = false;
            _PlaySpeed = 100;
            _ControlBtnEnabled = true;
            _ExportBtnEnabled = true;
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
        /// <summary>  回放设备打开失败  </summary>
        private static Lang PlayBackErrorTips = new Lang { ZHCN = "回放设备打开失败！", EN = "Failed to open playback device!" };

        /// <summary>  正在加载Hex文件  </summary>
        private static Lang LoadFileTips = new Lang { ZHCN = "正在加载HEX文件......", EN = "Loading HEX file" };
        /// <summary>  加载Hex文件完成  </summary>
        private static Lang LoadReadyTips = new Lang { ZHCN = "加载HEX文件完成，准备回放", EN = "The HEX file is loaded and ready for playback" };
        /// <summary>  加载Hex文件失败  </summary>
        private static Lang LoadFailedTips = new Lang { ZHCN = "加载HEX文件失败，该文件不正确", EN = "Failed to load HEX file, incorrect file change" };

        /// <summary>  请选择正确的Hex记录文件 提示  </summary>
        private static Lang SelectCorrectFileTips = new Lang { ZHCN = "请选择正确的Hex记录文件", EN = "Please select the correct Hex record file" };
        /// <summary>  数据记录在上位机Record文件夹下  </summary>
        private static Lang WhetherOpenFileTips = new Lang { ZHCN = "数据记录完成,数据记录在上位机Record文件夹下,请问是否打开此记录文件",
            EN = "After the data recording is completed, the data will be recorded in the Record folder of the PC software. whether to open this record file" };
        /// <summary>  记录完成提示  </summary>
        private static Lang RecordCompletionFileTips = new Lang { ZHCN = "记录完成提示", EN = "Record completion prompt" };
        /// <summary>  导出Hex文件失败  </summary>
        private static Lang FileErrorTips = new Lang { ZHCN = "文件出错导出失败", EN = "File error Export failed" };
        /// <summary>  转存中....  </summary>
        private static Lang UnloadingTips = new Lang { ZHCN = "转存中...", EN = "Unloading..." };
        /// <summary>  转存失败  </summary>
        private static Lang UnloadingErrorTips = new Lang { ZHCN = "转存失败！", EN = "Transfer failed!" };
        /// <summary>  转存成功  </summary>
        private static Lang UnloadingSuccessTips = new Lang { ZHCN = "转存完成！", EN = "Successfully transferred！" };
        /// <summary>  转存完成是否有打开文件 </summary>
        private static Lang UnloadingTodoTips = new Lang { ZHCN = "转存完成，是否打开转存文件所在路径：", EN = "Transfer completed, do you want to open the path where the transfer file is located:" };
        /// <summary>  提示框标题  </summary>
        private static Lang Tips = new Lang { ZHCN = "提示窗口", EN = "Tips" };


        /// <summary>  开始播放  </summary>
        public static string playText = StartPlayTips.ToString();
        /// <summary>  暂停播放  </summary>
        public static string pauseText = StopPlayTips.ToString();

        /// <summary>
        /// True only after a size read has succeeded; ChooseFile clears it when its read throws.
        /// </summary>
        public bool isCheck = false;
        /// <summary>
        /// 控制播放按钮点击执行方法
        /// </summary>
        internal void ControlBtnClick()
        {
            if (!CheckFilePath())
            {
                return;
            }
            if (IsPlaying == false)
            {
                IsPlaying = true;
                ControlBtn= pauseText;
                StartPlay();
            }
            else
            {
                // A pause clears the flag and re-enables export; a worker in its sleep still sends
                // the chunk it already read, then its loop test ends it, and count keeps the
                // offset for the next play.
                IsPlaying = false;
                ControlBtn = playText;
                ExportBtnEnabled = true;
            }
        }
        /// <summary>
        /// 检查文件路径
        /// </summary>
        private bool CheckFilePath()
        {
            // An empty path or an unchecked file shows the message box and returns false, which
            // stops both play and transfer.
            if (string.IsNullOrEmpty(PlayFilePath) || !isCheck)
            {
                HandyControl.Controls.MessageBox.Show(new MessageBoxInfo
                {
                    Message = SelectFileTips.ToString(),
                    Button = MessageBoxButton.OK,
                    IconBrushKey = "AccentBrush",
                    IconKey = "AskGeometry"
                });
                return false;
            }
            return true;
        }
        /// <summary>
        /// 开始播放
        /// </summary>
        internal void StartPlay()
        {
            // With no device model, a message is shown, nothing starts and the button plays again.
            DeviceModel DeviceModel = playbackInfo.deviceModel;

            if (DeviceModel == null)
            {
                Msg = PlayBackErrorTips.ToString();
                IsPlaying = false;
                ControlBtn = playText;
                return;
            }
            // ToggleDevice is called only when DeviceManager does not already contain the model.
            if (DeviceManager.GetInstance().ContainsDevice(DeviceModel) == false)
            {
                WitApplication.ApplicationContext.GetBean<Wit.GenSoftware.Windows.MainWindow>().ViewModel.DeviceVM.ToggleDevice(DeviceModel);
            }
            // Export stays disabled while playing because play and transfer share count. A thread
            // that a later play has replaced stops before its next chunk.
            ExportBtnEnabled = false;
            Thread thread = new Thread(PlayThread);
            thread.IsBackground = true;
            // playThread is assigned before Start so the new thread counts as the latest from its
            // first check.
            playThread = thread;
            thread.Start();
        }
        /// <summary>
        /// A byte offset into the file shared by play and transfer, reset to 0 when one of them
        /// reaches the end; a transfer always starts at 0.
        /// </summary>
        public long count = 0;
        /// <summary>  The thread of the latest play  </summary>
        private Thread playThread;
        private void PlayThread()
        {
            DeviceModel DeviceModel = playbackInfo.deviceModel;
            // PlaySpeed is read once per pass, so a change takes effect at the next play;
            // tempSpeed holds the number of bytes actually sent.
            int chunkSize = PlaySpeed;
            long tempSpeed = chunkSize;

            using (FileStream InFileStream = new FileStream(PlayFilePath, FileMode.Open, FileAccess.Read))
            {
                byte[] data = new byte[tempSpeed];
                // Seeking to count makes a paused play resume at the byte after the last chunk
                // sent.
                InFileStream.Seek(count, SeekOrigin.Begin);
                // 读数据
                while (IsPlaying == true && InFileStream.Read(data, 0, chunkSize) > 0)
                {
                    // The last chunk is cut to the bytes left below DataCount: with DataCount 250,
                    // chunk 100 and count 200, a new 50-byte array gets the first 50 bytes.
                    if (count + tempSpeed > playbackInfo.DataCount)
                    {
                        tempSpeed = playbackInfo.DataCount - count;
                        byte[] tempPackage = data;
                        data = new byte[tempSpeed];

                        Array.Copy(tempPackage, data, tempSpeed);
                    }
                    // The wait between chunks is a fixed 100 ms, so the chunk size alone sets the
                    // rate.
                    Thread.Sleep(100);
                    // A replaced thread returns before sending and skips the end handling below.
                    if (playThread != Thread.CurrentThread)
                    {
                        return;
                    }
                    DeviceModel.OnDataReceived(data);
                    count += tempSpeed;
                    SetProgressBarValue(count, 1);
                    // Only a cut final chunk is shorter than chunkSize, so this ends the pass once
                    // DataCount bytes have been sent.
                    if (tempSpeed < chunkSize)
                    {
                        break;
                    }
                }
                // End handling runs only when the offset has reached DataCount; a pause leaves
                // count where it is.
                if (count >= playbackInfo.DataCount)
                {
                    Msg = PlayEndTips.ToString();
                    ControlBtn = playText;
                    count = 0;
                    IsPlaying = false;
                    ExportBtnEnabled = true;
                }
            }
        }
        /// <summary>
        /// 设置进度条值
        /// </summary>
        /// <param name="tag">1： 播放进度 其他 转存进度</param>
        private void SetProgressBarValue(long Index,int tag)
        {
            // Percent of bytes done, rounded to two decimals: 50 of 250 gives 20, and 250 gives
            // 100.
            ProgressBarValue = Math.Round((1.0 * Index / (1.0 * playbackInfo.DataCount)) * 100, 2);
            // Tag 1 shows the playing text; any other tag shows the transfer text.
            if (tag == 1)
            {
                Msg = InPlayTips.ToString() + ProgressBarValue.ToString() + "%";
            }
            else
                Msg = UnloadingTips.ToString() + ProgressBarValue.ToString() + "%";
        }
        /// <summary>
        /// 选择文件
        /// </summary>
        internal void ChooseFile()
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // The dialog opens in the record folder.
            openFileDialog.InitialDirectory = Wit.SDK.Utils.AppDirectoryUtils.GetRecordDir();
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Filter = "所有文件|*.*";
            // A cancelled dialog keeps the loaded file.
            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }
            PlayFilePath = openFileDialog.FileName;

            // This reuses the existing playbackInfo and the device model that LoadPlayFile built.
            playbackInfo.filename = PlayFilePath;
            try
            {
                // If the size read throws, isCheck becomes false and the saved config path stays
                // unchanged, so only a successful read records the path.
                playbackInfo.GetFileCount();
                WitApplication.ApplicationConfig.PlayFilePath = openFileDialog.FileName;
                Msg = LoadReadyTips.ToString();
                isCheck = true;
            }
            catch (Exception e)
            {
                isCheck = false;
                Debug.WriteLine(e.Message);
                Msg = LoadFailedTips.ToString();
            }
        }
        /// <summary>
        /// 加载回放文件
        /// </summary>
        public void LoadPlayFile()
        {
            // A new info object is made for the path and its device model is built before the size
            // read, so a file chosen later has a device even when no saved file loads. On failure
            // isCheck keeps its previous value.
            playbackInfo = new RawPlaybackInfo(PlayFilePath);
            try
            {
                playbackInfo.GetDeviceModel();
                playbackInfo.GetFileCount();
                Msg = LoadReadyTips.ToString();
                isCheck = true;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                Msg = LoadFailedTips.ToString();
            }
        }
        /// <summary>
        /// 导出bin文件
        /// </summary>
        internal void ExportFile()
        {
            if (!CheckFilePath())
            {
                return;
            }
            // Both buttons are disabled here and are enabled again only by UnloadingEnd or by the
            // catch in Unloading.
            ExportBtnEnabled = false;
            ControlBtnEnabled = false;
            Thread thread = new Thread(Unloading);
            thread.IsBackground = true;
            thread.Start();
        }
        private void Unloading()
        {
            DeviceModel DeviceModel = playbackInfo.deviceModel;
            // The transfer uses fixed 102400-byte chunks with no sleep, so it runs as fast as the
            // file can be read.
            long tempSpeed = 102400;
            // A failed transfer ends the recording it started and gives the buttons back.
            try
            {
                // StartRecord is called before the first chunk reaches the device model.
                playbackInfo.StartRecord();
                count = 0;
                // FileShare.ReadWrite lets other handles keep the file open for reading or writing
                // during the transfer.
                using (FileStream InFileStream = File.Open(PlayFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    byte[] data = new byte[tempSpeed];
                    while (InFileStream.Read(data, 0, (int)tempSpeed) > 0)
                    {
                        // The final chunk is cut as in play: with DataCount 250000 the chunks are
                        // 102400, 102400 and then 45200 bytes.
                        if (count + tempSpeed > playbackInfo.DataCount)
                        {
                            tempSpeed = playbackInfo.DataCount - count;
                            byte[] tempPackage = data;
                            data = new byte[tempSpeed];

                            Array.Copy(tempPackage, data, tempSpeed);
                        }
                        DeviceModel.OnDataReceived(data);
                        count += tempSpeed;
                        SetProgressBarValue(count, 0);
                        // This compares with PlaySpeed, not with the 102400-byte chunk: with speed
                        // 100, a final 45200-byte chunk does not break, and the loop ends when
                        // Read returns 0 at the end of the file.
                        if (tempSpeed < PlaySpeed)
                        {
                            break;
                        }
                    }
                    // Completion needs count to reach DataCount; it stops the recording, resets
                    // count so the next play starts at byte 0, and offers to open the folder.
                    if (count >= playbackInfo.DataCount)
                    {
                        playbackInfo.StopRecord();
                        Msg = UnloadingSuccessTips.ToString();
                        count = 0;
                        UnloadingEnd();
                    }
                }
            }
            catch (Exception e)
            {
                // The catch also covers exceptions from StartRecord and from opening the file; it
                // stops the recording and enables both buttons again.
                Debug.WriteLine(e.Message);
                playbackInfo.StopRecord();
                Msg = UnloadingErrorTips.ToString();
                ExportBtnEnabled = true;
                ControlBtnEnabled = true;
            }
        }
        /// <summary>
        /// Runs on the transfer thread: it enables both buttons again, then shows a Windows Forms
        /// Yes/No box that names the record folder.
        /// </summary>
        private void UnloadingEnd()
        {
            ExportBtnEnabled = true;
            ControlBtnEnabled = true;
            string RecordDir = Wit.SDK.Utils.AppDirectoryUtils.GetRecordDir();
            string Todo = UnloadingTodoTips.ToString() + "\r\n" + RecordDir;
            DialogResult dr = System.Windows.Forms.MessageBox.Show(Todo, Tips.ToString(),
                      MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dr == DialogResult.Yes)
            {
                // A Yes answer opens Explorer at the record folder.
                System.Diagnostics.Process.Start("explorer.exe", RecordDir);
            }
        }
    }
}
