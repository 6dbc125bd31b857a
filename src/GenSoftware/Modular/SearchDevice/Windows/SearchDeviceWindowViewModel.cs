/*
 * Drives the device search dialog. StartSearch takes the searcher and options from
 * WitApplication.NowMode, reorders the baud list and starts the searcher on the free serial ports.
 * It then stops the searcher and waits until it reports idle. Searcher log lines arrive through
 * SearchLog, which buffers them and flushes to Msg, DevMsg and ToolbarLog at most once per 200 ms.
 * RunSearching is the shared switch: once it is false, the Msg and DevMsg setters turn every write
 * into the end summary with the current result count. When devices were found, the dialog is
 * closed on its dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Wit.SDK.Modular.Language.Entity;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Modular.Searcher.Interface;
using Wit.SDK.Modular.Sensor.Utils;
using Wit.SDK.Modular.WitConfig;
using Wit.SDK.Modular.IxtaNex.Config.constant;
using Wit.SDK.Modular.WPF;
using Wit.IxtaNex.Core.Context;
using Wit.IxtaNex.Core.Modular.WitSensor.Entity;

namespace Wit.GenSoftware.Modular.SearchDevice.Windows
{
    public class SearchDeviceWindowViewModel : BaseViewModel
    {
        /// <summary>
        /// 当前页面对象
        /// </summary>
        private SearchDeviceWindow SearchDeviceWindow { get; set; }

        /// <summary>
        /// 搜索结果
        /// </summary>
        public List<DeviceModel> SearchResult
        {
            get
            {
                // Read from the searcher on every access; before StartSearch assigns one, a new
                // empty list is returned, so summaries then report 0 devices.
                if (Searcher != null)
                {
                    return Searcher.GetResult();
                }

                return new List<DeviceModel>();
            }
        }

        /// <summary>
        /// 搜索器
        /// </summary>
        public AbsSearcher Searcher { get; set; }

        /// <summary>
        /// 最后输出日志的时间截
        /// </summary>
        private double OutlogTimestamp { get; set; }

        /// <summary>
        /// 日志缓冲区
        /// </summary>
        private System.Text.StringBuilder LogBuffer { get; set; } = new System.Text.StringBuilder();

        private Visibility _LogVisibility = Visibility.Collapsed;
        /// <summary>
        /// 是否显示搜索器的日志
        /// </summary>
        public Visibility LogVisibility { get { return _LogVisibility; } set { _LogVisibility = value; NotifyPropertyChange("LogVisibility"); } }

        private Visibility _SearchVisibility = Visibility.Collapsed;
        /// <summary>
        /// 搜索动画的显示操作
        /// </summary>
        public Visibility SearchVisibility { get { return _SearchVisibility; } set { _SearchVisibility = value; NotifyPropertyChange("SearchVisibility"); } }

        private bool _RunSearching = true;
        /// <summary>
        /// 是否正在持续搜索
        /// </summary>
        public bool RunSearching { get { return _RunSearching; } set 
            { 
                _RunSearching = value;
                if (RunSearching)
                {
                    SearchVisibility = Visibility.Visible;
                }
                else
                {
                    // Hidden keeps the animation's layout space, unlike the Collapsed initial
                    // value of the backing field.
                    SearchVisibility = Visibility.Hidden;
                }
                NotifyPropertyChange("RunSearching"); 
            } }

        private string _Msg;
        /// <summary>
        /// 消息区
        /// </summary>
        public string Msg { get { return _Msg; } set               
            {
                // After searching ends, whatever text is assigned is discarded and replaced by
                // SearchEndTips filled with the current count; with 3 results, {0} becomes 3.
                if (!RunSearching)
                {
                    value = string.Format(SearchEndTips.ToString(), SearchResult.Count);
                }

                if (_Msg != value)
                {                    
                    _Msg = value; NotifyPropertyChange("Msg"); 
                }
            } 
        }

        private string _ToolbarLog = BeReadyTips.ToString();
        /// <summary>
        /// 工具栏显示的相关日志消息
        /// </summary>
        public string ToolbarLog
        {
            get { return _ToolbarLog; }
            set
            {
                if (_ToolbarLog != value)
                {
                    _ToolbarLog = value;
                    NotifyPropertyChange("ToolbarLog");
                }
            }
        }

        private string _DevMsg;
        /// <summary>
        /// 发送区
        /// </summary>
        public string DevMsg 
        { 
            get { return _DevMsg; }
            set
            {
                // Unlike Msg, the end summary is appended once to the given text, so the
                // accumulated log is kept and holds the summary.
                string summary = string.Format(SearchEndTips.ToString(), SearchResult.Count);
                // The Contains check keeps the summary from being appended twice when later
                // flushes add to DevMsg after the search has stopped.
                if (!RunSearching && !value.Contains(summary))
                {
                    value += summary;
                }

                if (_DevMsg != value)
                {
                    _DevMsg = value; NotifyPropertyChange("DevMsg");
                }
            }
        }

        public SearchDeviceWindowViewModel(SearchDeviceWindow searchDevice, bool bolDeveloper)
        {
            this.SearchDeviceWindow = searchDevice;

            // Backing fields are set directly, so no change notifications are raised and the Msg
            // setter's summary replacement does not run.
            this._Msg = StartSearchTips.ToString();

            this._LogVisibility = bolDeveloper ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 开始搜索
        /// </summary>
        public void StartSearch()
        {
            string[] portNames = SerialPortUtils.GetUnoccupiedPortNames();
            // With no free port the searcher is never started, and RunSearching keeps its current
            // value.
            if (portNames == null || portNames.Length == 0)
            {
                SearchLog(NoSerialPortTips.ToString(), null);
                return;
            }
            WitProductOption option = WitApplication.NowMode;

            // 初始化搜索器并且订阅和执行相关操作事件
            this.Searcher = option.Searcher;
            // Removing before adding leaves a single subscription of SearchLog even when
            // StartSearch runs again on the same searcher.
            Searcher.SearchLogEvent -= SearchLog;
            Searcher.SearchLogEvent += SearchLog;
            RunSearching = true;

            // SetBaud edits option.SearcherOption.Bauds, so it must run before BeginStart receives
            // that option.
            SetBaud();

            // 初始化搜索协议
            option.SearcherOption.DefaultId = option.ConnectionOption.DefaultId;
            option.SearcherOption.PortNames = portNames;
            // After BeginStart the searcher gets 50 ms, is asked to stop, and the loop below spins
            // until IsSearching returns false.
            this.Searcher.BeginStart(option.SearcherOption);

            // 搜索线程启动缓冲时间
            System.Threading.Thread.Sleep(50);

            // 停止搜索器
            Searcher.Stop();

            // 检测搜索状态
            while (Searcher.IsSearching())
            {
                // 等待搜索器停止搜索工作
            }

            // RunSearching becomes false here, so the end log below reaches Msg and DevMsg as the
            // summary text.
            Stop();
            // Count is passed as the format argument; because RunSearching is now false, the Msg
            // and DevMsg setters render it as the end summary when this line is flushed.
            SearchLog(SearchEndTips.ToString(), SearchResult.Count);

            // The window stays open one second showing the result before a successful search
            // closes it.
            System.Threading.Thread.Sleep(1000);
            // 如果搜索到结果，那么关闭当前对话框
            if (SearchResult != null && SearchResult.Count > 0)
            {
                // StartSearch runs on the window's timer thread, so Close is marshalled to the
                // window's dispatcher with Invoke.
                this.SearchDeviceWindow.Dispatcher.Invoke(new Action(() => 
                {
                    this.SearchDeviceWindow.Close();                    
                }));
            }

            return;
        }

        /// <summary>
        /// 停止搜索
        /// </summary>
        /// <returns></returns>
        internal bool Stop()
        {
            // RunSearching is cleared before waiting so that any log written during the wait
            // already shows the summary.
            this.RunSearching = false;

            if (this.Searcher != null)
            {
                this.Searcher.Stop();

                // Spins without sleeping until the searcher reports it has stopped; Stop does not
                // return before then.
                while (this.Searcher.IsSearching())
                {
                    // 等待搜索器停止搜索工作
                }
            }

            return true;
        }

        /// <summary>
        /// 允许设置波特率
        /// </summary>
        private void SetBaud()
        {
            WitProductOption option = WitApplication.NowMode;

            // 如果项目默认的波特率在搜索队列中，那么把默认波特率放到前面来
            int defaultBaud = option.ConnectionOption.SerialPortOption.DefaultBaud;
            // Example: Bauds [9600, 115200, 230400] with default 115200 becomes [115200, 9600,
            // 230400].
            if (option.SearcherOption.Bauds.Contains(defaultBaud))
            {
                option.SearcherOption.Bauds.Remove(defaultBaud);
                option.SearcherOption.Bauds.Insert(0, defaultBaud);
            }

            // 如果用户指定了波特率，将用户的波特率放在首位
            int userSetBaud = WitConfigHelper.ReadToInt(IxtaNexConfigConstant.SPBaudRate);
            // The configured baud is moved to the front after the default, so it wins: 230400
            // turns the list above into [230400, 115200, 9600]; a value not in the list leaves it
            // unchanged.
            if (option.SearcherOption.Bauds.Contains(userSetBaud))
            {
                option.SearcherOption.Bauds.Remove(userSetBaud);
                option.SearcherOption.Bauds.Insert(0, userSetBaud);
            }
        }

        /// <summary>
        /// 搜索日志
        /// </summary>
        /// <param name="log"></param>
        /// <param name="args"></param>
        private void SearchLog(string log, params object[] args)
        {
            string msg;
            // args is null only when null is passed explicitly, as for the no-port message;
            // otherwise log is a format string filled with args.
            if (args != null)
            {
                msg = string.Format(log, args);
            }
            else
            {
                msg = log;
            }

            LogBuffer.AppendLine(msg);
            TimeSpan ts = DateTime.Now - new DateTime(1970, 01, 01, 0, 0, 0, 0);

            try
            {
                if (ts.TotalMilliseconds - OutlogTimestamp > 200)
                {
                    // 输出最新日志
                    Msg = msg;
                    // 加上之前的日志
                    DevMsg += LogBuffer.ToString();
                    LogBuffer.Clear();
                    OutlogTimestamp = ts.TotalMilliseconds;                    
                    // 输出搜索结果
                    List<DeviceModel> deviceModels = SearchResult;
                    if (deviceModels != null && deviceModels.Count > 0)
                    {
                        // ToolbarLog keeps the ready text until at least one device is in the
                        // result.
                        ToolbarLog = string.Format(DevicesFoundTips.ToString(), deviceModels.Count);
                    }
                }
            }
            catch
            {
                // Any exception from the UI updates ends here with a console line and does not
                // propagate to StartSearch or to the searcher raising the log event.
                Console.WriteLine("数据数据错误");
            }

            return;
        }

        #region --- 消息内容 ---
        /// <summary>
        /// SearchEndTips and DevicesFoundTips hold a {0} placeholder for the device count and must
        /// be formatted before display.
        /// </summary>
        private static Lang SearchEndTips = new Lang() { ZHCN = "搜索结束,共找到{0}个设备", EN = "Search ended. A total of {0} devices were found" };
        private static Lang BeReadyTips = new Lang() { ZHCN = "就绪...", EN = "be ready..." };
        private static Lang StartSearchTips = new Lang() { ZHCN = "开始搜索", EN = "Start Search" };
        private static Lang DevicesFoundTips = new Lang() { ZHCN = "找到{0}个设备", EN = "{0} devices found" };
        private static Lang NoSerialPortTips = new Lang() { ZHCN = "没有检测到串口,请检查是否安装驱动或接线是否正确", EN = "Please check whether the driver is installed or the wiring is correct if the serial port is not detected." };

        #endregion
    }
}
