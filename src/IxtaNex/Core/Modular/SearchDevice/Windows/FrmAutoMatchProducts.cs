/*
 * Probes every serial port on its own background thread to find an attached device, its protocol,
 * baud rate and model, and reports a success in the label and through IsMatchSuccess and
 * ResultInfo. Load first merges the model list from the match file with the application's known
 * modes and writes it back, then starts one StartMatch thread per port, each given its index into
 * comKeyArr. A thread either reads data the device sends by itself, or sends Modbus read requests
 * across the baud rates and addresses, then asks the matching protocol for the model. The thread
 * that sees every port finished closes the remaining ports and closes the form after 3 s.
 */
using Wit.IxtaNex.Core.Context;
using Wit.IxtaNex.Modular.SearchDevice.DeviceModes;
using Wit.IxtaNex.Modular.SearchDevice.Protocol;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Wit.SDK.Modular.Sensor.Utils;
using Wit.SDK.Modular.Language.Entity;

namespace Wit.IxtaNex.Core.Modular.SearchDevice.Windows
{
    public partial class FrmAutoMatchProducts : Form
    {
        /// <summary>
        /// One entry per port, in start order. Each StartMatch thread works on its own entry
        /// through the index it was started with, except that a matching thread marks the other
        /// entries finished and the final check reads all of them.
        /// </summary>
        List<TempSerialPort> comKeyArr;
        /// <summary>
        /// Baud rates in probe order, filled only when the mode list is not empty. Entry 0 (9600)
        /// is also the rate every port is opened at, and the rate at which data is first read after
        /// the 1.5 s wait.
        /// </summary>
        List<int> DeviceRateArr = new List<int>();
        /// <summary>
        /// Model list from the match file merged with WitApplication.SPModeList; it is passed to
        /// GetDeviceMode to recognise the model.
        /// </summary>
        SearchDeviceModeList searchDeviceModeList = new SearchDeviceModeList();
        /// <summary>
        /// 判断是否自动匹配成功
        /// </summary>
        public bool IsMatchSuccess = false;
        /// <summary>
        /// 自动匹配到设备的对应的结果
        /// </summary>
        public SearchResultInfo ResultInfo = null;
        Lang FailedMatchTips = new Lang() { ZHCN = "未能匹配设备型号！", EN = "Failed to match equipment model!" };
        /// <summary>
        /// Prefix for the label text once a model is found; the model string is appended to it.
        /// </summary>
        Lang currentTips = new Lang() { ZHCN = "当前设备型号:", EN = "The current equipment models:" };
        public FrmAutoMatchProducts()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A search starts only when the match file lists at least one device mode. With no serial
        /// ports no thread starts, so the form shows the no-match text and closes after 3 s.
        /// </summary>
        private void FrmAutoMatchProducts_Load(object sender, EventArgs e)
        {
            // Must run first, because it fills searchDeviceModeList, and that list decides whether
            // any search starts.
            LoadMatchFile();
            if (searchDeviceModeList.searchDeviceInfos == null || searchDeviceModeList.searchDeviceInfos.Count == 0)
            {
                lblTip.Text = FailedMatchTips.ToString();
            }
            else
            {
                // Added in probe order rather than sorted; every thread tries these rates front to
                // back, so devices at earlier rates are found sooner.
                DeviceRateArr.Add(9600);
                DeviceRateArr.Add(115200);
                DeviceRateArr.Add(230400);
                DeviceRateArr.Add(921600);
                DeviceRateArr.Add(460800);
                DeviceRateArr.Add(57600);
                DeviceRateArr.Add(38400);
                DeviceRateArr.Add(19200);
                DeviceRateArr.Add(4800);
                DeviceRateArr.Add(2400);
                DeviceRateArr.Add(1200);
                DeviceRateArr.Add(1382400);
                //开始搜索
                comKeyArr = new List<TempSerialPort>();
                foreach (string sPortName in SerialPort.GetPortNames())
                {
                    // Ports later in the list are not started once an already running thread has
                    // reported a match.
                    if (IsMatchSuccess) {
                        break;
                    }
                    TempSerialPort searchSerialPort = new TempSerialPort(sPortName);
                    searchSerialPort.serialPort.PortName = sPortName;

                    searchSerialPort.searchThread = new Thread(StartMatch);
                    // The entry is added before its thread starts, so the index passed to Start
                    // below (Count - 1, e.g. 0 for the first port) already points at this entry
                    // when StartMatch reads it.
                    comKeyArr.Add(searchSerialPort);
                    // Background threads do not keep the process alive if the application exits
                    // during the search.
                    searchSerialPort.searchThread.IsBackground = true;
                    searchSerialPort.searchThread.Start(comKeyArr.Count - 1);
                }
                // Count is zero only when no serial port exists, since every port found before a
                // match is added, whether or not its thread succeeds.
                if (comKeyArr.Count == 0)
                {
                    lblTip.Text = FailedMatchTips.ToString();
                    // Waits on its own thread, so the UI thread stays free to paint the message
                    // during the 3 s.
                    Thread closeThread = new Thread(() =>
                    {
                        System.Threading.Thread.Sleep(3000);
                        try
                        {
                            this.BeginInvoke(new MethodInvoker(() => { Close(); }));
                        }
                        catch (Exception ex)
                        {
                            // The user has already closed the form.
                        }
                    });
                    closeThread.IsBackground = true;
                    closeThread.Start();
                }
            }
        }
        /// <summary>
        /// 加载匹配器的配置文件
        /// </summary>
        private void LoadMatchFile()
        {
            // Path of the XML match file; it is read if present and always rewritten at the end of
            // this method.
            string fileName = WitApplication.ConfigMatchProductModel;

            //如果存在，先反序列化
            if (System.IO.File.Exists(fileName))
            {
                try
                {
                    XmlSerializer xmlSer = new XmlSerializer(typeof(SearchDeviceModeList));
                    // The file is closed even when it cannot be read, so it can be rewritten below.
                    using (FileStream fs = new FileStream(fileName, FileMode.Open))
                    {
                        // If the file cannot be opened or parsed, the catch keeps the default
                        // empty list, and the merge below rebuilds entries from the known modes.
                        searchDeviceModeList = (SearchDeviceModeList)xmlSer.Deserialize(fs);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            //从全局配置项中判断是否有未匹配的系列
            for (int i = 0; i < WitApplication.SPModeList.Count; i++)
            {
                string SearchMode = WitApplication.SPModeList[i];
                if (searchDeviceModeList == null)
                {
                    searchDeviceModeList = new SearchDeviceModeList();
                }
                // A mode counts as present only when its string equals an entry's sDeviceMode
                // exactly, case included.
                bool isNewMode = true;
                if (searchDeviceModeList.searchDeviceInfos != null)
                {
                    for (int j = 0; j < searchDeviceModeList.searchDeviceInfos.Count; j++)
                    {
                        if (searchDeviceModeList.searchDeviceInfos[j].sDeviceMode == SearchMode)
                        {

                            isNewMode = false;
                            break;
                        }
                    }
                }
                if (searchDeviceModeList.searchDeviceInfos == null)
                {
                    searchDeviceModeList.searchDeviceInfos = new List<SearchDeviceInfo>();
                }
                if (isNewMode)
                {
                    SearchDeviceInfo searchDeviceInfo = new SearchDeviceInfo();
                    searchDeviceInfo.sDeviceMode = SearchMode;
                    searchDeviceInfo.searchDevModeWheres = new List<SearchDevModeWhere>();
                    // A new mode gets one default condition: regAddr 46 (0x2e, the register the
                    // Modbus probes read), iValueSize 2, and an empty sValue.
                    searchDeviceInfo.searchDevModeWheres.Add(new SearchDevModeWhere() { regAddr = 46, iValueSize = 2, sValue = "" });
                    searchDeviceModeList.searchDeviceInfos.Add(searchDeviceInfo);
                }
            }
            //执行写入
            FileStream fss = new FileStream(fileName, FileMode.Create);
            // The file was just opened with FileMode.Create, which truncates it, so it ends up
            // holding exactly the merged list, including the entries added for new modes.
            XmlSerializer serializer = new XmlSerializer(searchDeviceModeList.GetType());
            serializer.Serialize(fss, searchDeviceModeList);
            fss.Close();
            fss.Dispose();
        }

        /// <summary>
        /// 临时串口类
        /// </summary>
        class TempSerialPort
        {
            /// <summary>
            /// The port stays closed until StartMatch opens it; Load sets the same PortName again.
            /// </summary>
            public TempSerialPort(string portName) {
                this.portName = portName;
                this.serialPort = new SerialPort();
                this.serialPort.PortName = portName;
            }
            /// <summary>
            /// 串口
            /// </summary>
            public SerialPort serialPort { set; get; }
            /// <summary>
            /// 端口
            /// </summary>
            public string portName { set; get; }
            /// <summary>
            /// 波特率
            /// </summary>
            public int BaudRate { get; set; } = 0;
            /// <summary>
            /// 属性信息
            /// </summary>
            public SearchResultInfo searchResultInfo { set; get; }
            /// <summary>
            /// 判断是否搜索结束
            /// </summary>
            public bool IsSearchFinish { get; set; } = false;
            /// <summary>
            /// 是否完成搜索
            /// </summary>
            public bool IsSearchOK { get; set; } = false;
            /// <summary>
            /// 搜索线程
            /// </summary>
            public Thread searchThread { get; set; }
        }

        private void StartMatch(object oIndex)
        {
            // Index into comKeyArr given by Load; it selects this thread's port and its record.
            int i = (int)oIndex;
            // Opens at the first listed rate (9600), so a device sending at that rate is
            // recognised without any scanning.
            comKeyArr[i].serialPort.BaudRate = DeviceRateArr[0];
            try
            {
                // A port that cannot be opened ends its search at the all-finished check below.
                comKeyArr[i].serialPort.Open();
                //首先清除缓存
                //清除输入缓存区的数据
                SearchResultInfo searchResultInfo = new SearchResultInfo(comKeyArr[i].portName);
                // Order matters: index 0 is Wit and index 1 is Modbus. ListIndex later picks the
                // protocol that also reads the model, and the silent-device path sets it to 1 for
                // Modbus.
                List<InterfacePro> list = new List<InterfacePro>();
                list.Add(new WitProtocol());
                list.Add(new ModbusProtocol());

                
                // Discards anything already buffered, so the 1.5 s window below counts only data
                // that arrives from now on.
                comKeyArr[i].serialPort.DiscardInBuffer();
                comKeyArr[i].serialPort.DiscardOutBuffer();
                //判断是否有自动发送的数据
                System.Threading.Thread.Sleep(1500);

                // Pending bytes after the wait choose the path: any bytes mean the device sends by
                // itself, and none means it must be polled.
                int buffNum = comKeyArr[i].serialPort.BytesToRead;
                byte[] buff;
                int ListIndex = -1;
                
                if (buffNum > 0)
                {

                    //如果有接收到的数据，先根据Wit协议去尝试解析，如果失败，再使用Modbus去匹配
                    buff = new byte[buffNum];
                    comKeyArr[i].serialPort.Read(buff, 0, buffNum);
                    // Each protocol parses the same buffer in turn and may fill searchResultInfo
                    // through the ref argument; the first one that returns a type other than None
                    // wins.
                    for (int j = 0; j < list.Count; j++)
                    {
                        searchResultInfo.protocolType = list[j].GetProtocolType(buff, ref searchResultInfo);
                        if (searchResultInfo.protocolType != SearchProtocolType.None)
                        {
                            ListIndex = j;
                            searchResultInfo.iRate = comKeyArr[i].serialPort.BaudRate;
                            break;
                        }
                    }
                    // Bytes arrived but did not parse at the opening rate, so each rate is tried
                    // in turn, waiting 100 ms for new data; the whole loop takes at most 12 × 100
                    // ms = 1.2 s.
                    if (searchResultInfo.protocolType == SearchProtocolType.None)
                    {
                        //未能正确解析到数据，则遍历所有的波特率去获取
                        for (int index = 0; index < DeviceRateArr.Count; index++)
                        {
                            comKeyArr[i].serialPort.BaudRate = DeviceRateArr[index];
                            Thread.Sleep(100);
                            buffNum = comKeyArr[i].serialPort.BytesToRead;
                            if (buffNum > 0)
                            {

                                //如果有接收到的数据，先根据Wit协议去尝试解析，如果失败，再使用Modbus去匹配
                                buff = new byte[buffNum];
                                comKeyArr[i].serialPort.Read(buff, 0, buffNum);
                                for (int j = 0; j < list.Count; j++)
                                {
                                    searchResultInfo.protocolType = list[j].GetProtocolType(buff, ref searchResultInfo);
                                    if (searchResultInfo.protocolType != SearchProtocolType.None)
                                    {
                                        //解析成功，则停止
                                        ListIndex = j;
                                        searchResultInfo.iRate = comKeyArr[i].serialPort.BaudRate;
                                        break;
                                    }
                                }
                                // Leaves the rate loop as soon as a protocol has matched, so the
                                // port stays at that rate for GetDeviceMode.
                                if (searchResultInfo.protocolType != SearchProtocolType.None)
                                {
                                    //解析成功，则停止
                                    break;
                                }
                            }
                        }
                    }

                }
                else
                {
                    // With no data sent by the device only Modbus is tried, so ListIndex points at
                    // ModbusProtocol for both the probes and the model read.
                    ListIndex = 1;//首先设置为Modbus


                    //需要依次遍历每个波特率，通过Modbus去尝试解析
                    foreach (int br in DeviceRateArr)
                    {
                        comKeyArr[i].serialPort.BaudRate = br;
                        Thread.Sleep(30);
                        buff = Modbus16Utils.GetRead(0xff, 0x2e, 1);
                        comKeyArr[i].serialPort.Write(buff, 0, buff.Length);
                        Thread.Sleep(80);
                        buffNum = comKeyArr[i].serialPort.BytesToRead;
                        if (buffNum > 0)
                        {
                            // Any reply fixes the rate and stops the loop, even when it does not
                            // parse; the address scan below then runs at this rate.
                            searchResultInfo.iRate = comKeyArr[i].serialPort.BaudRate;
                            //读到数据后，开始判断这个数据是否能正确转为标准的进制
                            buff = new byte[buffNum];
                            comKeyArr[i].serialPort.Read(buff, 0, buffNum);
                            searchResultInfo.protocolType = list[ListIndex].GetProtocolType(buff, ref searchResultInfo);

                            break;
                        }
                    }

                    // Scans device addresses at the rate that replied, for the case where a reply
                    // came but Modbus could not parse it.
                    if (searchResultInfo.iRate > 0 && searchResultInfo.protocolType == SearchProtocolType.None)
                    {
                        //遍历设备地址0x50~0x7f
                        for (int devAddr = 0x50; devAddr <= 0x7f; devAddr++)
                        {
                            buff = Modbus16Utils.GetRead((byte)devAddr, 0x2e, 1);
                            comKeyArr[i].serialPort.Write(buff, 0, buff.Length);
                            Thread.Sleep(80);
                            buffNum = comKeyArr[i].serialPort.BytesToRead;
                            if (buffNum > 0)
                            {
                                //读到数据后，开始判断这个数据是否能正确转为标准的进制
                                buff = new byte[buffNum];
                                comKeyArr[i].serialPort.Read(buff, 0, buffNum);
                                searchResultInfo.protocolType = list[ListIndex].GetProtocolType(buff, ref searchResultInfo);
                                if (searchResultInfo.protocolType != SearchProtocolType.None)
                                {
                                    break;
                                }
                            }
                        }
                        if (searchResultInfo.protocolType == SearchProtocolType.None)
                        {
                            //遍历设备地址0x00~0x50
                            for (int devAddr = 0x00; devAddr < 0x50; devAddr++)
                            {
                                buff = Modbus16Utils.GetRead((byte)devAddr, 0x2e, 1);
                                comKeyArr[i].serialPort.Write(buff, 0, buff.Length);
                                Thread.Sleep(80);
                                buffNum = comKeyArr[i].serialPort.BytesToRead;
                                if (buffNum > 0)
                                {
                                    //读到数据后，开始判断这个数据是否能正确转为标准的进制
                                    buff = new byte[buffNum];
                                    comKeyArr[i].serialPort.Read(buff, 0, buffNum);
                                    searchResultInfo.protocolType = list[ListIndex].GetProtocolType(buff, ref searchResultInfo);
                                    if (searchResultInfo.protocolType != SearchProtocolType.None)
                                    {
                                        break;
                                    }
                                }
                            }
                        }


                    }
                }


                // searchResultInfo.DevAddr, cast to a byte, is the address of the model read,
                // which is sent on the still-open port at the matched rate.
                if (searchResultInfo.protocolType != SearchProtocolType.None)
                {
                    //到这里，就是匹配到数据后的操作了
                    //1、读取四个字节的波特率，并转为当前的波特率
                    //2、再去读取芯片的系列型号
                    searchResultInfo.sDeviceMode = list[ListIndex].GetDeviceMode(comKeyArr[i].serialPort, searchDeviceModeList, (byte)searchResultInfo.DevAddr);
                    // An empty model string means the protocol matched but no model was
                    // recognised, so the port does not count as matched.
                    if (searchResultInfo.sDeviceMode != string.Empty)
                    {
                        //能获取到系列号，说明就是正确的数据了

                        //记录这个数据
                        ResultInfo = searchResultInfo;
                        IsMatchSuccess = true;
                        comKeyArr[i].searchResultInfo = searchResultInfo;
                        comKeyArr[i].IsSearchOK = true;
                        this.Invoke(new MethodInvoker(() =>
                        {
                            lblTip.Text = currentTips.ToString() + searchResultInfo.sDeviceMode;
                            lblTip.ForeColor = Color.Blue;
                        }));
                        // Marks every other unfinished port as finished before stopping its
                        // thread, so this thread's own all-finished check below succeeds and it
                        // runs the shutdown. Errors from stopping are ignored.
                        for (int j = 0; j < comKeyArr.Count; j++)
                        {
                            if (j != i && !comKeyArr[j].IsSearchFinish)
                            {
                                try
                                {
                                    comKeyArr[j].IsSearchFinish = true;
                                    comKeyArr[j].searchThread.Abort();
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                    }
                }
                // Reached on both match and no match; the shutdown below skips this thread's own
                // port.
                comKeyArr[i].serialPort.Close();
            }
            catch (Exception ex)
            {
                // A port that fails during the search is closed as well.
                try
                {
                    comKeyArr[i].serialPort.Close();
                }
                catch (Exception)
                {
                }
            }
            // Set for every outcome, including exceptions, so the all-finished check counts this
            // port as done.
            comKeyArr[i].IsSearchFinish = true;
            // Only a thread that sees every entry finished runs the shutdown. With three ports,
            // the first two to end still see an unfinished entry and simply return.
            bool isAllOver = true;
            for (int j = 0; j < comKeyArr.Count; j++)
            {
                if (!comKeyArr[j].IsSearchFinish)
                {
                    isAllOver = false;
                }
            }
            if (isAllOver)
            {
                for (int j = 0; j < comKeyArr.Count; j++)
                {
                    if (j != i)
                    {
                        try
                        {
                            comKeyArr[j].serialPort.Close();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                // A form that the user has already closed takes no more updates.
                try
                {
                    // The failure text is shown only if no thread matched; after a match the blue
                    // model text stays.
                    if (!IsMatchSuccess)
                    {
                        this.Invoke(new MethodInvoker(() =>
                        {
                            lblTip.Text = FailedMatchTips.ToString();
                        }));
                    }
                    // Keeps the result on screen for 3 s, then passes Close to the UI thread with
                    // BeginInvoke, so this worker does not wait for it.
                    System.Threading.Thread.Sleep(3000);
                    this.BeginInvoke(new MethodInvoker(() =>
                    {
                        Close();
                    }));
                }
                catch (Exception ex)
                {
                }
            }
        }



    }
}
