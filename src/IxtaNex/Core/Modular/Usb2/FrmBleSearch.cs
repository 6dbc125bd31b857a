/*
 * Looks for a Bluetooth serial module that answers AT commands, switches it to 115200 baud and
 * sets its role, then gives the serial ports back to the sensor devices. btnSearch_Click calls
 * startComThread, which closes each target port's device and starts one background CheckThread per
 * port. Each CheckThread tries every baud rate and parity until "AT" gets an "OK", and records the
 * outcome in a shared TempSerialPort entry of comKeyArr. timer1_Tick polls those entries on the UI
 * thread and steps through iCheckStatus, which leads to btnOneSet_Click or to closing the form.
 * btnOneSet_Click then sends the configuration commands over the ports the threads left open, and
 * reopens the devices.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Wit.SDK.Modular.Language.Entity;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Modular.Connector.Role;
using Wit.IxtaNex.Core.Modular.Usb2.Controls;

namespace Wit.IxtaNex.Core.Modular.Usb2
{
    public partial class FrmBleSearch : Form
    {
        /// <summary>
        /// Set on exit and on close. Probe threads check it once per baud rate, and the timer then
        /// only waits out closeDelayTime before closing the form.
        /// </summary>
        private bool bolExit = false;
        /// <summary>
        /// Localized texts, turned into strings by concatenating with ""; these two become the
        /// window title for cType 1 and cType 2.
        /// </summary>
        private Lang BluetoothOneTips = new Lang { ZHCN = "蓝牙2.0 一键配置", EN = "Bluetooth 2.0 one button configuration" };
        private Lang BluetoothAdvancedTips = new Lang { ZHCN = "蓝牙2.0 高级配置", EN = "Bluetooth 2.0 Advanced Configuration" };

        /// <summary>
        /// Parity names shown in the success message, chosen from the Parity the module answered
        /// on.
        /// </summary>
        private Lang NoCheckTips = new Lang { ZHCN = "无校验", EN = "No check" };
        private Lang EvenCheckTips = new Lang { ZHCN = "偶校验", EN = "Even check" };
        private Lang OddCheckTips = new Lang { ZHCN = "奇校验", EN = "Odd check" };


        private Lang SearchSuccessTips = new Lang { ZHCN = "成功搜索到设备", EN = "Device successfully searched" };
        private Lang SearchFailedTips = new Lang { ZHCN = "未能搜索到设备", EN = "Failed to search for device" };
        /// <summary>
        /// Shown when a port sent data before anything was written to it, so the search treats it
        /// as a connected sensor and does not configure it.
        /// </summary>
        private Lang DisconnectPowerTips = new Lang { ZHCN = "已经连接到传感器设备，不能进行设置，请断开连接设备的电源!", EN = "The sensor device has been connected and cannot be set, disconnect power from connected devices!" };
        private Lang SettingUnbindTips = new Lang { ZHCN = "正在设置解绑", EN = "Setting Unbinding" };
        private Lang PleaseWaitTips = new Lang { ZHCN = "正在搜索设备，请稍后", EN = "Searching for devices, please wait" };
        private Lang ModifyingTips = new Lang { ZHCN = "正在修改蓝牙串口通讯波特率", EN = "Modifying Bluetooth serial port communication baud rate" };
        private Lang ModifyingSuccessTips = new Lang { ZHCN = "蓝牙串口通讯波特率修改成功", EN = "Successfully modified the baud rate of Bluetooth serial port communication" };
        private Lang ModifyingFailedTips = new Lang { ZHCN = "蓝牙串口通讯波特率修改失败", EN = "Failed to modify the baud rate of Bluetooth serial port communication" };
        private Lang ModifyingNoReturnTips = new Lang { ZHCN = "蓝牙串口通讯波特率修改失败 (无返回)！", EN = "Failed to modify the baud rate of Bluetooth serial port communication(no return)!" };


        private Lang SetUnbindSuccessTips = new Lang { ZHCN = "设为解绑成功!", EN = "Set to unbind successfully!" };
        private Lang SetUnbindFailedTips = new Lang { ZHCN = "设为解绑失败!", EN = "Set to unbind Failed!" };
        private Lang SetUnbindFailedNoReturnTips = new Lang { ZHCN = "设为解绑失败 (无返回)!", EN = "Set to unbind Failed(no return)!" };
        private Lang SettingHostTips = new Lang { ZHCN = "正在设置主机", EN = "Setting host" };
        private Lang SettingHostSuccessTips = new Lang { ZHCN = "设置主机成功", EN = "Setting host succeeded" };
        private Lang SettingHostFailedTips = new Lang { ZHCN = "设置主机失败", EN = "Setting host Failed" };
        private Lang SettingHostFailedNoReturnTips = new Lang { ZHCN = "设置主机失败 (无返回)!", EN = "Setting host Failed (no return)!" };
        private Lang SetSuccessTips = new Lang { ZHCN = "设置成功!", EN = "Setting succeeded!" };
        private Lang SetFailedTips = new Lang { ZHCN = "设置失败!", EN = "Setting Failed!" };



        /// <summary>
        /// One entry per port name, rebuilt by each search. Probe threads write their entry while
        /// the UI thread reads a ToArray snapshot.
        /// </summary>
        private ConcurrentDictionary<string, TempSerialPort> comKeyArr = null;
        /// <summary>
        /// Baud rates in the order they are tried. Index 0 (115200) is also the rate
        /// btnOneSet_Click sets, so a module already at that rate is found on the first pass.
        /// </summary>
        private List<int> DeviceRateArr = new List<int>();
        /// <summary>
        /// When non-empty, only the serial ports of these devices are probed and later reopened.
        /// When empty, every port the system reports is probed.
        /// </summary>
        private List<DeviceModel> DeviceModels = null;
        /// <summary>
        /// Start time for the delays the timer waits out. It is reset each time a new delay begins.
        /// </summary>
        private DateTime tempTimeStart = DateTime.Now;
        /// <summary>
        /// 1 = search running, 2 = search done and setup due, 3 = a sensor is connected and the
        /// form stays open, 4 = close after the delay. 0 until a search starts.
        /// </summary>
        private byte iCheckStatus = 0;
        /// <summary>
        /// Milliseconds the timer waits after tempTimeStart before acting in the exit path or in
        /// states 3 and 4.
        /// </summary>
        private int closeDelayTime = 1200;
        /// <summary>
        /// 1 runs the automatic search and setup. 2 shows only the advanced control, and the search
        /// button then starts nothing.
        /// </summary>
        private byte cType = 0;

        /// <summary>
        /// Only stores the arguments; probing starts when the form is shown.
        /// </summary>
        public FrmBleSearch(byte cType, List<DeviceModel> DeviceModels)
        {
            InitializeComponent();
            this.cType = cType;
            this.DeviceModels = DeviceModels;
        }

        private void pictureBox2_Click(object sender, EventArgs e)
        {
            // The disabled form takes no more clicks during the short wait before the timer closes
            // it.
            this.Enabled = false;
            bolExit = true;
            // The timer closes the form once this shorter delay has passed. Probe threads see
            // bolExit and stop at the next baud step.
            closeDelayTime = 100;
            tempTimeStart = DateTime.Now;
            timer1.Start();
        }

        private void FrmBleSearch_Load(object sender, EventArgs e)
        {
            // Created here because startComThread, the timer and FormClosed all use it without
            // null checks.
            comKeyArr = new ConcurrentDictionary<string, TempSerialPort>();
            DeviceRateArr.Add(115200);
            DeviceRateArr.Add(9600);
            DeviceRateArr.Add(921600);
            DeviceRateArr.Add(460800);
            DeviceRateArr.Add(230400);
            DeviceRateArr.Add(57600);
            DeviceRateArr.Add(38400);
            DeviceRateArr.Add(19200);
            DeviceRateArr.Add(4800);
            DeviceRateArr.Add(2400);
            DeviceRateArr.Add(1200);
            DeviceRateArr.Add(1382400);

            // Stays disabled until a search finds a module that answers "OK".
            btnOneSet.Enabled = false;
            switch (cType)
            {
                case 1:
                    {
                        // In one-button mode the label fills the form and carries all progress
                        // text.
                        lblStatu.Dock = DockStyle.Fill;
                        this.Text = BluetoothOneTips + "";
                        break;
                    }
                case 2:
                    {
                        this.Text = BluetoothAdvancedTips + "";
                        // Fits the form to the advanced control. For a 400x300 control and a 23 px
                        // label the size is 430 by 373.
                        uAdvancedBLE1.Location = new System.Drawing.Point(0, 0);
                        // Messages from the advanced control appear in the status label.
                        uAdvancedBLE1.AcceptMessage += UAdvancedBLE1_AcceptMessage;
                        this.Size = new System.Drawing.Size(uAdvancedBLE1.Width + 30, uAdvancedBLE1.Height + 30 + lblStatu.Height + 20);
                        uAdvancedBLE1.InitModels(DeviceModels);
                        uAdvancedBLE1.Enabled = true;

                        break;
                    }
            }
            // Centers the form on the primary screen. On a 1920 px wide screen a 430 px form goes
            // to x = 745.
            this.Location = new System.Drawing.Point((Screen.PrimaryScreen.Bounds.Width - this.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - this.Height) / 2);
        }

        private void UAdvancedBLE1_AcceptMessage(string code, string strMsg)
        {
            // Invoke runs the update on the UI thread and blocks the caller until the label is
            // set, so the event may come from any thread.
            this.Invoke(new MethodInvoker(() =>
            {
                lblStatu.Text = strMsg;
            }));
        }

        /// <summary>
        /// Search record for one port, written by its CheckThread and read by the timer and
        /// btnOneSet_Click. BaudRate 0 means no known rate, and iType stays -1 until a module
        /// answers.
        /// </summary>
        private class TempSerialPort
        {
            public Thread searchThread { get; set; }
            public SerialPort serialPort { get; set; } = new SerialPort();
            public int BaudRate { get; set; } = 0;
            public bool IsCoreConnect { get; set; } = false;
            public int iType { get; set; } = -1;
            public bool IsSearchFinish { get; set; } = false;
            public bool IsSearchOK { get; set; } = false;
        }

        /// <summary>
        /// Sends one AT command with no line terminator, waits iDelayTime ms and returns whatever
        /// bytes have arrived by then as text, or "" if none. Bytes that arrive later stay in the
        /// buffer for the next call. With sName "ROLE" and sValue "M" it sends "AT+ROLEM", or
        /// "AT+ROLE=M" when iType is 1.
        /// </summary>
        private string get_WriteData_Result(string sPortName, string sName, string sValue, bool IsRead, int iDelayTime = 500)
        {
            string sData = "AT";

            if (sName != string.Empty)
            {
                // iType 1 sends "AT+NAME=VALUE", or "AT+NAME=?" for a read; any other value sends
                // "AT+NAMEVALUE", and a read is just "AT+NAME". iType stays -1 until the probe
                // finishes, so before that the second form is used.
                if (comKeyArr[sPortName].iType == 1)
                    sData = sData + "+" + sName + "=" + (IsRead ? "?" : sValue);
                else
                    sData = sData + "+" + sName + (IsRead ? "" : sValue);
            }

            // Encoding.Default is the system code page, used both for the command and for decoding
            // the reply.
            byte[] b = System.Text.Encoding.Default.GetBytes(sData);
            comKeyArr[sPortName].serialPort.Write(b, 0, b.Length);
            Console.WriteLine(sData);
            // A fixed wait takes the place of reading up to a terminator, so a slow reply can be
            // returned as "".
            Thread.Sleep(iDelayTime);
            int iReadCount = comKeyArr[sPortName].serialPort.BytesToRead;
            string sR = "";
            if (iReadCount > 0)
            {
                byte[] bR = new byte[iReadCount];
                comKeyArr[sPortName].serialPort.Read(bR, 0, iReadCount);
                sR = System.Text.Encoding.Default.GetString(bR);
            }
            return sR;
        }

        /// <summary>
        /// Runs on a background thread for one port and always ends by setting IsSearchFinish. It
        /// opens the port and listens 300 ms for data arriving unprompted. If none comes, it tries
        /// the 12 rates with parities None, Odd and Even. Each rate costs 30 + 3 × (30 + 500) =
        /// 1620 ms, so a full miss takes about 19.4 s.
        /// </summary>
        private void CheckThread(object oPortName)
        {
            string portName = oPortName.ToString();
            try
            {
                // Devices from DeviceModels already carry their connector's rate, so that rate is
                // tried first; system ports start at DeviceRateArr[0].
                if (comKeyArr[portName].BaudRate == 0)
                    comKeyArr[portName].serialPort.BaudRate = DeviceRateArr[0];
                comKeyArr[portName].serialPort.Open();
                Thread.Sleep(10);
                // Clearing the buffers means the following check sees only bytes that arrive after
                // the port was opened.
                comKeyArr[portName].serialPort.DiscardInBuffer();
                comKeyArr[portName].serialPort.DiscardOutBuffer();
            }
            catch (Exception ex)
            {
                // If the port cannot be opened, for example because another program holds it, the
                // entry is marked finished without success so the timer does not wait for it.
                comKeyArr[portName].IsSearchFinish = true;
                return;
            }
            Thread.Sleep(300);
            // Data arriving with nothing sent means a device is streaming, so the port is closed
            // and reported through IsCoreConnect.
            if (comKeyArr[portName].serialPort.BytesToRead > 0)
            {
                comKeyArr[portName].IsCoreConnect = true;
                comKeyArr[portName].IsSearchFinish = true;
                comKeyArr[portName].serialPort.Close();
            }
            else
            {
                for (int i = 0; i < DeviceRateArr.Count; i++)
                {
                    // Checked once per rate, so an exit can take up to one rate's three attempts,
                    // about 1.6 s.
                    if (bolExit)
                    {
                        comKeyArr[portName].IsSearchFinish = true;
                        comKeyArr[portName].serialPort.Close();
                        return;
                    }
                    try
                    {
                        // The first pass keeps the rate the port was opened with.
                        if (i > 0)
                        {
                            comKeyArr[portName].serialPort.BaudRate = DeviceRateArr[i];
                            Thread.Sleep(30);
                        }
                        for (int y = 0; y < 3; y++)
                        {
                            // Casts 0, 1 and 2 give Parity.None, Parity.Odd and Parity.Even.
                            comKeyArr[portName].serialPort.Parity = (Parity)y;
                            Thread.Sleep(30);
                            // An empty name sends just "AT".
                            string sR = get_WriteData_Result(portName, "", "", true, 500);
                            Console.WriteLine(comKeyArr[portName].serialPort.BaudRate.ToString() + "," + comKeyArr[portName].serialPort.Parity.ToString() + "=" + sR);
                            // StartsWith accepts "OK" followed by any further text.
                            if (sR.StartsWith("OK"))
                            {
                                // The port stays open at this rate and parity, so btnOneSet_Click
                                // can talk to the module without searching again.
                                comKeyArr[portName].BaudRate = comKeyArr[portName].serialPort.BaudRate;
                                sR = get_WriteData_Result(portName, "BAUD", "", true, 500);
                                // The read is always sent as "AT+BAUD", because iType is still -1
                                // here. An empty reply marks the module as type 1 (answers only
                                // the "=?" form), any reply as type 0.
                                if (sR == string.Empty)
                                    comKeyArr[portName].iType = 1;
                                else
                                    comKeyArr[portName].iType = 0;
                                // IsSearchOK is set before IsSearchFinish, so the timer does not
                                // see this entry as finished without success.
                                comKeyArr[portName].IsSearchOK = true;
                                comKeyArr[portName].IsSearchFinish = true;
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any error while switching rates or writing ends this port's search as
                        // unsuccessful.
                        comKeyArr[portName].IsSearchFinish = true;
                        comKeyArr[portName].serialPort.Close();
                        return;
                    }
                }
                // No rate and parity got "OK".
                comKeyArr[portName].IsSearchFinish = true;
                comKeyArr[portName].serialPort.Close();
            }
        }

        private void startComThread()
        {
            // Closes and clears the previous search's ports so repeated searches start fresh.
            foreach (var comKey in comKeyArr.Values.ToArray())
            {
                comKey.serialPort.Close();
            }
            comKeyArr.Clear();
            if (DeviceModels.Count > 0)
            {
                foreach (DeviceModel dev in DeviceModels)//关闭所有串口
                {
                    if (dev.Connector is SPConnector)
                    {
                        SPConnector sPConnector = dev.Connector as SPConnector;
                        TempSerialPort tempSerialPort = new TempSerialPort();
                        tempSerialPort.serialPort.PortName = sPConnector.SerialPort.PortName;
                        tempSerialPort.serialPort.BaudRate = sPConnector.SerialPort.BaudRate;
                        tempSerialPort.BaudRate = tempSerialPort.serialPort.BaudRate;
                        // The probe thread opens the same port name, which cannot succeed while
                        // the device still holds it.
                        dev.CloseDevice();
                        tempSerialPort.searchThread = new Thread(new ParameterizedThreadStart(CheckThread));
                        // The entry is added before the thread starts, because CheckThread looks
                        // up comKeyArr[portName] right away.
                        comKeyArr.TryAdd(tempSerialPort.serialPort.PortName, tempSerialPort);
                        tempSerialPort.searchThread.IsBackground = true;
                        tempSerialPort.searchThread.Start(tempSerialPort.serialPort.PortName);
                    }
                }
            }
            else
            {
                string[] strArr = SerialPort.GetPortNames();
                foreach (string portName in strArr)
                {
                    // Skips duplicate port names returned by GetPortNames.
                    if (!comKeyArr.ContainsKey(portName))
                    {
                        TempSerialPort tempSerialPort = new TempSerialPort();
                        tempSerialPort.serialPort.PortName = portName;
                        tempSerialPort.searchThread = new Thread(new ParameterizedThreadStart(CheckThread));
                        comKeyArr.TryAdd(portName, tempSerialPort);
                        tempSerialPort.searchThread.IsBackground = true;
                        tempSerialPort.searchThread.Start(portName);
                    }
                }
            }

            // The timer, every 300 ms, now waits for all probe threads.
            iCheckStatus = 1;
            timer1.Start();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // After an exit request, every tick only waits for the delay and closes the form.
            if (bolExit)
            {
                if (tempTimeStart.AddMilliseconds(closeDelayTime) < DateTime.Now)
                {
                    timer1.Stop();
                    this.Close();
                }
                return;
            }
            if (iCheckStatus == 1)//搜索串口
            {
                // An empty comKeyArr counts as ended at once, and the search then reports failure.
                bool IsEnd = true;
                bool IsSearchOK = false;
                bool IsCoreConnect = false;
                // Stops at the first unfinished entry; flags are gathered only once every entry is
                // finished.
                foreach (var comKey in comKeyArr.Values.ToArray())
                {
                    if (comKey.IsSearchFinish)
                    {
                        if (comKey.IsSearchOK)
                            IsSearchOK = true;
                        if (comKey.IsCoreConnect)
                            IsCoreConnect = true;
                    }
                    else
                    {
                        IsEnd = false;
                        break;
                    }
                }
                if (IsEnd)
                {
                    // Starts the 1000 ms delay used by states 3 and 4.
                    closeDelayTime = 1000;
                    tempTimeStart = DateTime.Now;
                    if (IsSearchOK)
                    {
                        btnSearch.Enabled = true;
                        // With several successful ports, the label ends up showing the last one.
                        foreach (TempSerialPort cm in comKeyArr.Values.ToArray())
                        {
                            if (cm.IsSearchOK)
                            {
                                string tmpStr = NoCheckTips + "";
                                if (cm.serialPort.Parity == Parity.Even)
                                    tmpStr = EvenCheckTips + "";
                                if (cm.serialPort.Parity == Parity.Odd)
                                    tmpStr = OddCheckTips + "";
                                lblStatu.Text = SearchSuccessTips + "" + " SerialPort:" + cm.serialPort.PortName + ",Baud:" + cm.BaudRate + ",Parity:" + tmpStr;
                            }
                        }
                        btnOneSet.Enabled = true;
                    }
                    else
                    {
                        lblStatu.Text = SearchFailedTips + "";
                        // No module answered, but a port was streaming data, so the user is asked
                        // to remove that device's power instead of closing the form.
                        if (IsCoreConnect)
                        {
                            iCheckStatus = 3;
                            lblStatu.Text = DisconnectPowerTips + "";
                        }
                        else
                            iCheckStatus = 4;
                        return;
                    }
                    // The next tick, about 300 ms later, starts the setup automatically.
                    iCheckStatus = 2;
                    lblStatu.Text = SettingUnbindTips + "";//开始设置解绑
                }
            }
            else if (iCheckStatus == 2)
            {
                // The timer stops first, because btnOneSet_Click blocks the UI thread and restarts
                // the timer itself at the end.
                timer1.Stop();
                btnOneSet_Click(null, null);
            }
            else if (iCheckStatus == 3)
            {
                // The form stays open; after 1 s the timer stops and the warning stays in the
                // label.
                if (tempTimeStart.AddMilliseconds(closeDelayTime) < DateTime.Now)
                {
                    timer1.Stop();
                    lblStatu.Text = DisconnectPowerTips + "";
                }
            }
            else if (iCheckStatus == 4)
            {
                if (tempTimeStart.AddMilliseconds(closeDelayTime) < DateTime.Now)
                {
                    timer1.Stop();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Aborts unfinished probe threads and closes all ports, including the advanced control's
        /// port. Then it reopens the devices whose ports were probed, and ignores any error along
        /// the way.
        /// </summary>
        private void FrmBleSearch_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                foreach (var comKey in comKeyArr.Values.ToArray())//关闭所有串口
                {
                    if (!comKey.IsSearchFinish)//判断是否结束线程
                    {
                        try
                        {
                            // Any exception from Abort is swallowed, and the port is closed either
                            // way.
                            comKey.searchThread.Abort();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    comKey.serialPort.Close();
                }
                uAdvancedBLE1.ClosePort();
                bolExit = true;
                // Sensor devices closed for the search get their connection back.
                foreach (DeviceModel dev in DeviceModels)
                {
                    // Only devices whose port name is in the last search are reopened.
                    if (dev.Connector is SPConnector sPConnector && comKeyArr.ContainsKey(sPConnector.SerialPort.PortName))
                        dev.OpenDevice();
                }
            }
            catch (Exception)
            {
            }

        }

        private void FrmBleSearch_Shown(object sender, EventArgs e)
        {
            // Starting the search when the form is shown means one-button mode needs no click.
            btnSearch_Click(null, null);
        }

        /// <summary>
        /// Both buttons are disabled in every mode. Only cType 1 starts a search, which enables
        /// them again when it finds a module.
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            btnSearch.Enabled = false;
            btnOneSet.Enabled = false;
            if (cType == 1)
            {
                lblStatu.Text = PleaseWaitTips + "...";
                startComThread();
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread, and each command blocks for 500 to 1000 ms;
        /// DoEvents repaints the label between steps. For each found port it sets 115200 baud if
        /// needed, then ROLE S, then ROLE M and CLEAR. It then reopens the devices and lets the
        /// timer close the form.
        /// </summary>
        private void btnOneSet_Click(object sender, EventArgs e)
        {
            this.Enabled = false;
            bool isSetOK = true;
            foreach (var comKey in comKeyArr.Values.ToArray())
            {
                if (comKey.IsSearchOK)
                {
                    isSetOK = true;
                    int valBaud = 115200;
                    if (comKey.BaudRate != valBaud)
                    {
                        isSetOK = false;
                        lblStatu.Text = ModifyingTips + "...";//开始修改
                        System.Windows.Forms.Application.DoEvents();
                        string sResult = "";
                        // For iType 1 the value is the rate and the first letter of the parity
                        // name. A module found at 9600 with Even parity gets "AT+BAUD=115200,E".
                        // Other types get "AT+BAUD8".
                        if (comKeyArr[comKey.serialPort.PortName].iType == 1)
                            sResult = get_WriteData_Result(comKey.serialPort.PortName, "BAUD", valBaud.ToString() + "," + comKey.serialPort.Parity.ToString().Substring(0, 1), false, 1000);
                        else
                            sResult = get_WriteData_Result(comKey.serialPort.PortName, "BAUD", "8", false, 1000);
                        if (sResult != string.Empty)
                        {
                            isSetOK = sResult.StartsWith("OK");
                            if (isSetOK)
                            {
                                lblStatu.Text = ModifyingSuccessTips + "";
                                // The local port follows the module to 115200 only after it
                                // confirms, so later commands use the module's new rate.
                                comKey.serialPort.BaudRate = valBaud;
                                comKey.BaudRate = valBaud;
                            }
                            else
                            {
                                lblStatu.Text = ModifyingFailedTips + "";
                            }
                        }
                        else
                        {
                            lblStatu.Text = ModifyingNoReturnTips + "";
                        }
                        System.Windows.Forms.Application.DoEvents();
                    }
                    // If the baud change fails, the role commands are skipped for this port.
                    if (isSetOK)
                    {
                        isSetOK = false;
                        lblStatu.Text = SettingUnbindTips + "...";//开始设置解绑
                        System.Windows.Forms.Application.DoEvents();
                        string sResult = get_WriteData_Result(comKey.serialPort.PortName, "ROLE", "S", false, 1000);
                        if (sResult != string.Empty)
                        {
                            if (sResult.StartsWith("OK"))
                            {
                                lblStatu.Text = SetUnbindSuccessTips + "";
                                isSetOK = true;
                            }
                            else
                            {
                                lblStatu.Text = SetUnbindFailedTips + "";
                            }
                        }
                        else
                        {
                            lblStatu.Text = SetUnbindFailedNoReturnTips + "";
                        }
                        System.Windows.Forms.Application.DoEvents();
                        //设置主机
                        lblStatu.Text = SettingHostTips + "...";
                        System.Windows.Forms.Application.DoEvents();
                        // The host step runs whatever the unbind step returned, and only its
                        // result counts for this port.
                        isSetOK = false;
                        sResult = get_WriteData_Result(comKey.serialPort.PortName, "ROLE", "M", false, 1000);
                        if (sResult != string.Empty)
                        {
                            if (sResult.StartsWith("OK"))
                            {
                                lblStatu.Text = SettingHostSuccessTips + "";
                                // The reply to CLEAR is not checked.
                                get_WriteData_Result(comKey.serialPort.PortName, "CLEAR", "", false, 500);
                                isSetOK = true;
                            }
                            else
                            {
                                lblStatu.Text = SettingHostFailedTips + "";
                            }
                        }
                        else
                        {
                            lblStatu.Text = SettingHostFailedNoReturnTips + "";
                        }
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
            }
            this.Enabled = true;
            // isSetOK holds the outcome of the last port that was configured.
            if (isSetOK)
            {
                lblStatu.Text = SetSuccessTips + "";
            }
            else
            {
                lblStatu.Text = SetFailedTips + "";
            }
            //恢复模块，重新连接
            foreach (var comKey in comKeyArr.Values.ToArray())
            {
                // The probe ports are closed first so the devices can open the same port names.
                comKey.serialPort.Close();
            }
            if (DeviceModels.Count > 0)
            {
                for (int i = 0; i < DeviceModels.Count; i++)
                {
                    if (DeviceModels[i].Connector is SPConnector)
                    {
                        SPConnector sPConnector = DeviceModels[i].Connector as SPConnector;
                        // Probed devices reconnect with the rate and parity the module now uses:
                        // 115200 after a confirmed change, otherwise the rate found by the search.
                        if (comKeyArr[sPConnector.SerialPort.PortName].IsSearchOK)
                        {
                            DeviceModels[i].SetSerialPortBaud(comKeyArr[sPConnector.SerialPort.PortName].BaudRate);
                            sPConnector.SerialPort.Parity = comKeyArr[sPConnector.SerialPort.PortName].serialPort.Parity;
                        }
                        // Every serial device in DeviceModels is reopened, whether or not a module
                        // was found on its port.
                        DeviceModels[i].OpenDevice();
                    }
                }
            }
            // State 4 makes the timer close the form about 1 s later.
            iCheckStatus = 4;
            closeDelayTime = 1000;
            tempTimeStart = DateTime.Now;
            timer1.Start();
        }

    }
}
