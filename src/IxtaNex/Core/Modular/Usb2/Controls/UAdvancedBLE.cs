/*
 * Configures a Bluetooth serial module with AT commands from a WinForms user control. InitModels
 * fills the port list, either from existing serial connections or from every system COM port, and
 * selects the first entry. Selecting a port closes the matching connection and opens the port. It
 * then rejects the port if data is already streaming in, finds the rate by sending AT at candidate
 * rates, detects which of two command syntaxes the module uses, and reads its settings into the
 * controls. Buttons and lists send set commands through writeData, IsReading stops writeData while
 * the code itself fills controls, and ClosePort hands ports back to the connections.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Modular.Connector.Interface;
using Wit.SDK.Modular.Sensor.Modular.Connector.Role;
using Wit.SDK.Modular.Sensor.Utils;

namespace Wit.IxtaNex.Core.Modular.Usb2.Controls
{
    public partial class UAdvancedBLE : UserControl
    {
        /// <summary>
        /// One entry per item in cmbSerialPort. Index i here, combo index i and, when connections
        /// exist, DeviceModels[i] all refer to the same port.
        /// </summary>
        List<TempSerialPort> serialPorts = new List<TempSerialPort>();
        List<DeviceModel> DeviceModels = new List<DeviceModel>();
        /// <summary>
        /// Index of the port currently open for configuration, or -1 when none is. Every handler
        /// that touches a port returns early on -1.
        /// </summary>
        int curIndex = -1;

        /// <summary>
        /// Sink that collects received bytes. It starts as null.
        /// </summary>
        RXD TempAccept = null;

        /// <summary>
        /// Candidate rates in probing order. 115200 and 9600 come first, followed by every other
        /// cmbBaud entry that is not already in the list.
        /// </summary>
        List<int> baudrateList = new List<int>();

        /// <summary>
        /// While true, writeData returns an empty string without sending. This lets the code change
        /// controls without their change handlers sending set commands.
        /// </summary>
        bool IsReading = false;

        /// <summary>
        /// Subscribe to AcceptMessage before calling InitModels. Selecting the first port raises
        /// that event directly, with no null check.
        /// </summary>
        public UAdvancedBLE()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Status texts raised through AcceptMessage with code "00" during port selection.
        /// </summary>
        SDK.Modular.Language.Entity.Lang SearchDeviceTips = new SDK.Modular.Language.Entity.Lang() { ZHCN = "正在搜索设备，请稍后...", EN = "Searching for devices, please wait..." };
        SDK.Modular.Language.Entity.Lang NoSettingTips = new SDK.Modular.Language.Entity.Lang() { ZHCN = "已经连接到传感器设备，不能进行设置，请断开连接设备的电源!", EN = "The sensor device has been connected and cannot be set, disconnect power from connected devices!" };
        SDK.Modular.Language.Entity.Lang SearchFailedTips = new SDK.Modular.Language.Entity.Lang() { ZHCN = "未能搜索到设备!", EN = "Failed to search for device!" };
        SDK.Modular.Language.Entity.Lang SearchSuccessTips = new SDK.Modular.Language.Entity.Lang() { ZHCN = "搜索到蓝牙设备", EN = "Bluetooth device searched" };

        /// <summary>
        /// 向主窗口提示信息事件
        /// </summary>
        public event AcceptMessageHandler AcceptMessage;

        /// <summary>
        /// 向主窗口提示信息事件委托
        /// </summary>
        /// <param name="strMsg">提示信息</param>
        public delegate void AcceptMessageHandler(string code, string strMsg);

        /// <summary>
        /// 已扫描到的串口和已经建立的IxtaNex连接对象
        /// </summary>
        /// <param name="DeviceModels"></param>
        public void InitModels(List<DeviceModel> DeviceModels)
        {
            // When connections exist, only their serial ports are listed, with their known rates,
            // so no probing is needed, and only their devices are kept, in the same order.
            // Otherwise every system COM port is listed with rate 0.
            this.DeviceModels = DeviceModels.Where(item => item.Connector is SPConnector).ToList();
            // Port entries are appended after this, so their positions match the combo items added
            // alongside them.
            cmbSerialPort.Items.Clear();
            if (DeviceModels.Count > 0)//如果存在已经连接上的设备
            {
                foreach (var item in DeviceModels)
                {
                    if (item.Connector is SPConnector)
                    {
                        SPConnector spConnector = item.Connector as SPConnector;
                        // The entry gets its own SerialPort copying the connector's port name and
                        // rate. Because BaudRate is nonzero, selecting it skips rate probing.
                        TempSerialPort serialPort = new TempSerialPort();
                        serialPort.serialPort.PortName = spConnector.SerialPort.PortName;
                        serialPort.serialPort.BaudRate = spConnector.SerialPort.BaudRate;
                        serialPort.BaudRate = serialPort.serialPort.BaudRate;
                        serialPort.IsCoreConnect = true;
                        serialPorts.Add(serialPort);
                        cmbSerialPort.Items.Add(serialPort.serialPort.PortName);
                    }
                }
            }
            else
            {//使用串口则扫描所有可能用于扫描
                // Rate stays 0, so selecting one of these ports triggers probing over
                // baudrateList.
                foreach (var item in SerialPort.GetPortNames())
                {
                    TempSerialPort serialPort = new TempSerialPort();
                    serialPort.serialPort.PortName = item;
                    serialPorts.Add(serialPort);
                    cmbSerialPort.Items.Add(item);
                }
            }
            //Bluetooth 5.0常见波特率
            baudrateList.AddRange(new int[] { 115200, 9600 });
            //加入蓝牙模块可能出现的波特率
            for (int i = 0; i < cmbBaud.Items.Count; i++)
            {
                // Every cmbBaud item must parse as an integer, or int.Parse throws here. Values
                // already present are skipped, so each rate is probed once.
                if (!baudrateList.Contains(int.Parse(cmbBaud.Items[i].ToString())))
                {
                    baudrateList.Add(int.Parse(cmbBaud.Items[i].ToString()));
                }
            }
            //蓝牙模块配置加入
            if(cmbSerialPort.Items.Count>0)
                cmbSerialPort.SelectedIndex = 0;
        }

        /// <summary>
        /// 显示文本信息
        /// </summary>
        /// <param name="msg">文本信息</param>
        /// <param name="color">颜色</param>
        private void ShowMsg(string msg, Color color)
        {
            // Null or empty text is ignored.
            if (string.IsNullOrEmpty(msg))
                return;

            // Before the text box has a window handle, messages are dropped instead of queued.
            if (richTextBox1.IsHandleCreated)
            {
                //控件属性更改封送到有更改权限的线程上执行
                richTextBox1.BeginInvoke(new Action(() =>
                {
                    richTextBox1.SelectionColor = color;
                    richTextBox1.AppendText(msg);
                    richTextBox1.Focus();
                    richTextBox1.Select(richTextBox1.TextLength, 0);  // 光标定位到文本最后 
                    richTextBox1.ScrollToCaret();//滚动到光标处
                }));
            }
        }
        SDK.Modular.Language.Entity.Lang ResultTips = new SDK.Modular.Language.Entity.Lang() { ZHCN = "结果", EN = "result" };

        /// <summary>
        /// 向蓝牙写数据
        /// </summary>
        /// <param name="sData">写的数据</param>
        /// <param name="iDelayTime">写之后的延迟时间</param>
        string writeData(string sName, string sData, bool waitReturn = true, int iDelayTime = 1500)
        {
            // Nothing is sent when no port is open or while the control is filling its own fields.
            // Callers then see an empty reply.
            if (curIndex == -1)
                return "";
            if (IsReading)
                return "";
            // An empty sData gives the bare "AT"; "VERSION" gives "AT+VERSION". No CR/LF is
            // appended.
            string msg = "AT" + (sData == string.Empty ? "" : ("+" + sData));

            //标准型的指令
            byte[] data = System.Text.Encoding.Default.GetBytes(msg);//"AT"
            //发送
            serialPorts[curIndex].serialPort.Write(data, 0, data.Length);
            ShowMsg(DateTime.Now.ToString("HH:mm:ss") + " " + sName + ":" + msg + "\r\n", Color.Blue);
            // Blocks the calling thread for the whole delay: 1500 ms by default, 500 ms from
            // readConfig. Whatever arrives later stays buffered until the next read.
            Thread.Sleep(iDelayTime);
            //接收
            int iDataCount = serialPorts[curIndex].serialPort.BytesToRead;
            string strData = "";
            // The reply line is labelled with the result text instead of the command name.
            sName = ResultTips.ToString();
            if (iDataCount > 0)
            {
                byte[] buffer = new byte[iDataCount];
                serialPorts[curIndex].serialPort.Read(buffer, 0, iDataCount);
                strData = System.Text.Encoding.Default.GetString(buffer);
                ShowMsg(DateTime.Now.ToString("HH:mm:ss") + " " + sName + ":" + strData + "\r\n", Color.Green);
            }
            else
            {
                // No reply is logged in red with an empty text. The empty string returned lets
                // callers treat it as failure.
                ShowMsg(DateTime.Now.ToString("HH:mm:ss") + " " + sName + ":" + strData + "\r\n", Color.Red);
            }
            return strData;
        }

        private void btnTestCommunication_Click(object sender, EventArgs e)
        {
            // Sends the bare "AT" as a link check.
            writeData(btnTestCommunication.Text + ":", "");
        }

        private void btnViewVersion_Click(object sender, EventArgs e)
        {
            if (curIndex == -1)
                return;
            // iType 0 sends "AT+VERSION"; any other type sends the query form "AT+VERSION=?".
            if (serialPorts[curIndex].iType == 0)
                writeData(btnViewVersion.Text + ":", "VERSION");
            else
                writeData(btnViewVersion.Text + ":", "VERSION=?");
        }

        private void cmbBaud_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (curIndex == -1)
                return;
            string name = "";
            if (serialPorts[curIndex].iType == 0)
            {
                // Type 0 encodes the rate by list position as the last hex digit of index+1. Index
                // 0 gives "BAUD1", index 9 gives 10 = "0A" and so "BAUDA", and index 11 gives
                // "BAUDC".
                name = "BAUD" + (cmbBaud.SelectedIndex + 1).ToString("X2").Substring(1);
            }
            else
            {
                // Other types send rate and parity together. For example, 9600 with the second
                // parity entry sends "AT+BAUD=9600,E".
                if (cmbCheck.SelectedIndex == 0)
                    name = "BAUD=" + cmbBaud.Text + ",N";
                else if (cmbCheck.SelectedIndex == 1)
                    name = "BAUD=" + cmbBaud.Text + ",E";
                else
                    name = "BAUD=" + cmbBaud.Text + ",O";
            }
            if (writeData(lblCommunication_rate.Text, name).StartsWith("OK"))
            {
            } 
            // The local port switches to the chosen rate whatever the reply was, so the next
            // command goes out at the new rate. When writeData was blocked, this just reapplies
            // the same rate.
            serialPorts[curIndex].BaudRate = Int32.Parse(cmbBaud.Text);
            serialPorts[curIndex].serialPort.BaudRate = Int32.Parse(cmbBaud.Text);
            // Only type 1 carries parity in the rate command, so only then does the local port
            // take the parity from cmbCheck.
            if (serialPorts[curIndex].iType == 1)
            {
                switch (cmbCheck.SelectedIndex)
                {
                    case 0:
                        serialPorts[curIndex].serialPort.Parity = Parity.None;
                        break;
                    case 1:
                        serialPorts[curIndex].serialPort.Parity = Parity.Even;
                        break;
                    case 2:
                        serialPorts[curIndex].serialPort.Parity = Parity.Odd;
                        break;
                }
            }
        }

        private void btnSetUpBleName_Click(object sender, EventArgs e)
        {
            if (curIndex == -1)
                return;
            // Type 0 appends the name directly ("AT+NAMEabc"); other types use "AT+NAME=abc".
            if (serialPorts[curIndex].iType == 0)
                writeData(label1.Text, "NAME" + txtBleName.Text);
            else
                writeData(label1.Text, "NAME=" + txtBleName.Text);
        }

        private void btnSetUpPwd_Click(object sender, EventArgs e)
        {
            if (curIndex == -1)
                return;
            // Same split as the name: "AT+PIN1234" versus "AT+PIN=1234".
            if (serialPorts[curIndex].iType == 0)
                writeData(label2.Text, "PIN" + txtPwd.Text);
            else
                writeData(label2.Text, "PIN=" + txtPwd.Text);
        }

        private void cmbCheck_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (curIndex == -1)
                return;
            // Only type 0 has separate parity commands. Other types send parity with the rate from
            // cmbBaud.
            if (serialPorts[curIndex].iType != 0)
                return;
            string strCheck = "";
            switch (cmbCheck.SelectedIndex)
            {
                case 0:
                    strCheck = "PN";
                    break;
                case 1:
                    strCheck = "PE";
                    break;
                case 2:
                    strCheck = "PO";
                    break;
            }
            // The local parity changes only on a reply starting with "OK". An empty reply,
            // including one blocked by IsReading, leaves it as it was.
            if (writeData(label3.Text, strCheck).StartsWith("OK"))
            {
                switch (cmbCheck.SelectedIndex)
                {
                    case 0:
                        serialPorts[curIndex].serialPort.Parity = Parity.None;
                        break;
                    case 1:
                        serialPorts[curIndex].serialPort.Parity = Parity.Even;
                        break;
                    case 2:
                        serialPorts[curIndex].serialPort.Parity = Parity.Odd;
                        break;
                }
            } 
        }

        private void cmbWorkMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (curIndex == -1)
                return;
            // Sent in the "=" form for both types: index 0 sends "ROLE=M", any other index sends
            // "ROLE=S".
            writeData(label4.Text, "ROLE=" + (cmbWorkMode.SelectedIndex == 0 ? "M" : "S"));
        }

        private void txtPwd_KeyPress(object sender, KeyPressEventArgs e)
        {
            //退格键不用限制
            if (e.KeyChar == 8)
                return;
            // Only digits and backspace are accepted; other typed characters are swallowed.
            if (!"0123456789".Contains(e.KeyChar.ToString()))
                e.Handled = true;
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            if (curIndex == -1)
                return;
            // The whole text is upper-cased and every "AT+" is removed, because writeData adds the
            // prefix again. "at+name=x" becomes "NAME=X" and is sent as "AT+NAME=X".
            writeData(groupBox2.Text, txtSend.Text.ToUpper().Replace("AT+", ""));
        }

        private void richTextBox1_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the log clears it.
            richTextBox1.Clear();
        }

        private void cmbSerialPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            AcceptMessage("00", SearchDeviceTips.ToString());
            if (curIndex != -1)
            {
                // Releases the previous port. When connections exist, the connection at the same
                // index is closed as well.
                if (DeviceModels.Count > 0)//如果存在已经连接上的设备
                {
                    DeviceModels[curIndex].Connector.Close();
                }
                serialPorts[curIndex].serialPort.Close();
            }
            curIndex = cmbSerialPort.SelectedIndex;
            if (DeviceModels.Count > 0)//如果存在已经连接上的设备
            {
                // The new port's connection is closed first so the port can be opened here.
                DeviceModels[curIndex].Connector.Close();
            }
            // Unknown rates start probing at the first candidate, 115200.
            if (serialPorts[curIndex].BaudRate == 0)
                serialPorts[curIndex].serialPort.BaudRate = baudrateList[0];
            try
            {
                serialPorts[curIndex].serialPort.Open();
                // Any data arriving within 300 ms, before anything is sent, is taken to mean a
                // sensor is streaming. The port is then refused and deselected.
                Thread.Sleep(300);
                if (serialPorts[curIndex].serialPort.BytesToRead > 0)
                {
                    AcceptMessage("00", NoSettingTips.ToString());
                    MessageBox.Show(NoSettingTips.ToString());
                    serialPorts[curIndex].serialPort.Close();
                    curIndex = -1;
                    return;
                }
            }
            catch (Exception ex)
            {
                AcceptMessage("00", ex.Message);
                MessageBox.Show(ex.Message);
                curIndex = -1;
                return;
            }
            // The control stays disabled while probing and reading, and IsReading blocks
            // writeData.
            this.Enabled = false;
            IsReading = true;
            if (serialPorts[curIndex].BaudRate == 0)
            {
                //标准型的指令
                string msg = "AT";
                byte[] data = System.Text.Encoding.Default.GetBytes(msg);
                // The first candidate is already set on the open port, so only later candidates
                // switch the rate. Each try waits 30 ms after switching and 100 ms after the
                // write. Only a reply starting with "OK" fixes the rate.
                for (int i = 0; i < baudrateList.Count; i++)
                {
                    try
                    {
                        if (i > 0)
                        {
                            serialPorts[curIndex].serialPort.BaudRate = baudrateList[i];
                            Thread.Sleep(30);
                        }
                        //发送
                        serialPorts[curIndex].serialPort.Write(data, 0, data.Length);
                        Thread.Sleep(100);
                        //接收
                        int iDataCount = serialPorts[curIndex].serialPort.BytesToRead;
                        if (iDataCount > 0)
                        {
                            byte[] buffer = new byte[iDataCount];
                            serialPorts[curIndex].serialPort.Read(buffer, 0, iDataCount);
                            string strData = System.Text.Encoding.Default.GetString(buffer);
                            if (strData.StartsWith("OK"))
                            {
                                serialPorts[curIndex].BaudRate = serialPorts[curIndex].serialPort.BaudRate;
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any port error during probing abandons the port: it is closed,
                        // deselected and the control is re-enabled.
                        serialPorts[curIndex].serialPort.Close();
                        curIndex = -1;
                        AcceptMessage("00", SearchFailedTips.ToString());
                        this.Enabled = true;
                        return;
                    }
                }
            }
            // When no candidate answered, BaudRate stays 0. No success message is raised,
            // readConfig returns at once, and the port stays open and selected.
            if (serialPorts[curIndex].BaudRate > 0)//搜索到设备
            {
                // IsReading is still true here, so the baud handler raised by this change sends
                // nothing and only reapplies the same rate.
                cmbBaud.Text = serialPorts[curIndex].BaudRate.ToString();
                // Type detection sends "AT+BAUD" without "=?". Any reply within 100 ms marks type
                // 0; silence marks type 1, which uses the "=" and "=?" forms.
                if (serialPorts[curIndex].iType == -1)
                {
                    //标准型的指令
                    byte[] data = System.Text.Encoding.Default.GetBytes("AT+BAUD");
                    //发送
                    serialPorts[curIndex].serialPort.Write(data, 0, data.Length);
                    Thread.Sleep(100);
                    if (serialPorts[curIndex].serialPort.BytesToRead == 0)
                        serialPorts[curIndex].iType = 1;
                    else
                        serialPorts[curIndex].iType = 0;
                    // The answer to this probe is dropped, so that it does not run into the
                    // answer of the first read below.
                    serialPorts[curIndex].serialPort.DiscardInBuffer();
                }
                AcceptMessage("00", SearchSuccessTips.ToString());
            }
            // Cleared so readConfig's queries can go through writeData.
            IsReading = false;
            readConfig();
            this.Enabled = true;
        }

        void readConfig()
        {
            // Nothing is read when no rate was found.
            if (serialPorts[curIndex].BaudRate==0)
                return;
            int pos = 0;
            string[] tempStr = new string[] { "", "", "", "" };
            string strMsg = "";
            string param = "";
            // Type 1 queries with "=?", for example "AT+BAUD=?"; other types send the bare name,
            // for example "AT+BAUD".
            if (serialPorts[curIndex].iType == 1)
                param = "=?";
            //=================================================================
            //读取通讯速率
            strMsg = writeData("读取通讯速率", "BAUD" + param, true, 500);
            // An empty reply to any of the first three queries stops reading and leaves every
            // control unchanged.
            if (strMsg != string.Empty)
            {
                // The text after "=" is split on commas and the second field is the parity. A
                // reply of "BAUD=9600,EVEN" yields "EVEN"; a reply without it yields no parity.
                pos = strMsg.IndexOf("=");
                if (pos > 0)
                {
                    strMsg = strMsg.Substring(pos + 1).Replace("\r\n", "");
                    tempStr[0] = strMsg.Split(',').ElementAtOrDefault(1);
                    if (serialPorts[curIndex].iType == -1)
                        serialPorts[curIndex].iType = 0;
                }
            }
            else
            {
                return;
            }

            //读取工作模式
            strMsg = writeData("读取工作模式", "ROLE" + param, true, 500);
            if (strMsg != string.Empty)
            {
                pos = strMsg.IndexOf("=");
                if (pos > 0)
                {
                    // Keeps the text after the first "=" with CRLF removed. A reply with no "="
                    // after its first character leaves the field empty.
                    strMsg = strMsg.Substring(pos + 1).Replace("\r\n", "");
                    tempStr[1] = strMsg;
                }
            }
            else
            {
                return;
            }
            //读取蓝牙名称
            strMsg = writeData("读取蓝牙名称", "NAME" + param, true, 500);
            if (strMsg != string.Empty)
            {
                pos = strMsg.IndexOf("=");
                if (pos > 0)
                {
                    strMsg = strMsg.Substring(pos + 1).Replace("\r\n", "");
                    tempStr[2] = strMsg;
                }
            }
            else
            {
                return;
            }

            //读取配对密码
            strMsg = writeData("读取配对密码", "PIN" + param, true, 500);
            // The PIN query is last, so an empty reply here still lets the earlier fields be
            // applied.
            if (strMsg != string.Empty)
            {
                pos = strMsg.IndexOf("=");
                if (pos > 0)
                {
                    strMsg = strMsg.Substring(pos + 1).Replace("\r\n", "");
                    tempStr[3] = strMsg;
                }
            }
            // Set again so the SelectedIndexChanged handlers fired by the assignments below send
            // no set commands back to the module.
            IsReading = true;
            //设置控件值
            if (tempStr[0] == "NONE")
                cmbCheck.SelectedIndex = 0;
            else if (tempStr[0] == "EVEN")
                cmbCheck.SelectedIndex = 1;
            else
                cmbCheck.SelectedIndex = 2;
            // Only "SppMaster" selects the first work mode; any other reply, including an empty
            // one, selects the second.
            cmbWorkMode.SelectedIndex = (tempStr[1] == "SppMaster" ? 0 : 1);
            txtBleName.Text = tempStr[2];
            txtPwd.Text = tempStr[3];
            // The pause runs before IsReading is cleared, on the UI thread.
            Thread.Sleep(300);
            IsReading = false;
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        public void ClosePort()
        {
            // Reapplies the rate and parity found here to each serial connection and reopens it.
            // Entries whose command type was never detected keep their rate and parity and are
            // only reopened.
            if (curIndex != -1)
                serialPorts[curIndex].serialPort.Close();
            // Relies on serialPorts[i] matching DeviceModels[i], which InitModels sets up. The
            // rate and parity are applied to the connection before it is reopened.
            if (DeviceModels.Count > 0)//如果存在已经连接上的设备
            {
                for (int i = 0; i < DeviceModels.Count; i++)
                {
                    if (serialPorts[i].iType != -1)
                    {
                        if (DeviceModels[i].Connector is SPConnector)
                        {
                            SPConnector spConnector = DeviceModels[i].Connector as SPConnector;
                            DeviceModels[i].SetSerialPortBaud(serialPorts[i].BaudRate);
                            spConnector.SerialPort.Parity = serialPorts[i].serialPort.Parity;
                            DeviceModels[i].OpenDevice();
                        }
                    }
                    else
                    {
                        DeviceModels[i].OpenDevice();
                    }
                }
            }
        }

        /// <summary>
        /// BaudRate 0 means not yet found. iType is -1 when unknown, 0 for commands without "=",
        /// and 1 for "=" and "=?" forms. IsCoreConnect marks a port taken from an existing
        /// connection.
        /// </summary>
        private class TempSerialPort
        {
            /// <summary>
            /// Each entry owns its own port object, separate from any connector's port. Only the
            /// name and rate are copied from the connector.
            /// </summary>
            public SerialPort serialPort { get; set; } = new SerialPort();
            public int BaudRate { get; set; } = 0;
            public bool IsCoreConnect { get; set; } = false;
            public int iType { get; set; } = -1;
        }

        //接收数据事件实现
        private class RXD : DataReceivedInterface
        {
            /// <summary>
            /// Every received chunk is appended in arrival order; nothing here clears the list.
            /// </summary>
            public List<byte> TempDataPacks = new List<byte>();
            void DataReceivedInterface.OnDataReceived(byte[] data)
            {
                TempDataPacks.AddRange(data);
            }
        }
    }
}
