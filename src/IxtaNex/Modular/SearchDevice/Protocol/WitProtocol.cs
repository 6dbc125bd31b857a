/*
 * Recognizes devices that send 11-byte packets checked by WitProtocolUtils.CheckSUM and matches
 * them against configured models. GetProtocolType reports this protocol when any 11-byte window
 * starting with 0x55 passes the checksum, and it leaves deviceInfo unchanged. GetDeviceMode uses
 * the same per-model loop as the Modbus search, where every condition must pass. It sends
 * WitProtocolUtils.GetRead requests built from the register alone and decodes replies from offset
 * 2.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Wit.IxtaNex.Modular.SearchDevice.DeviceModes;
using Wit.IxtaNex.Modular.SearchDevice.Protocol;
using Wit.SDK.Modular.Sensor.Modular.Connector.Role;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Device.Entity;
using Wit.SDK.Modular.Sensor.Utils;

namespace Wit.IxtaNex.Modular.SearchDevice.Protocol
{
#pragma warning disable IDE1006 // 命名样式
    class WitProtocol : InterfacePro
    {
        /// <summary>
        /// 获取设备型号
        /// </summary>
        /// <param name="sPort">串口</param>
        /// <param name="searchDeviceModeList">配置文件中的查询列表</param>
        /// <param name="DevAddr"></param>
        /// <returns></returns>
        public string GetDeviceMode(SerialPort sPort, SearchDeviceModeList searchDeviceModeList, byte DevAddr)
        {
            // This stays empty when no model matches, and also when searchDeviceInfos is null.
            string deviceMode = "";
            if (searchDeviceModeList.searchDeviceInfos != null)
            {
                //依次匹配每个设备型号
                foreach (SearchDeviceInfo searchDeviceInfo in searchDeviceModeList.searchDeviceInfos)
                {
                    //该型号所有条件都通过，才匹配成功
                    if (searchDeviceInfo.searchDevModeWheres != null)
                    {
                        //定义一个结果变量；
                        bool match = false;


                        foreach (SearchDevModeWhere searchDevModeWhere in searchDeviceInfo.searchDevModeWheres)
                        {
                            // match is reset for each condition, and the loop breaks on the first
                            // empty or failing condition. So match is true after the loop only
                            // when all conditions passed.
                            match = false;

                            //没有条件不匹配
                            if (searchDevModeWhere.sValue == null || searchDevModeWhere.sValue == string.Empty)
                            {
                                break;
                            }

                            //根据当前条件发送读取数据
                            byte[] writeBytes = WitProtocolUtils.GetRead(searchDevModeWhere.regAddr);

                            // Each condition is one request and one read after a fixed 200 ms
                            // wait, and only bytes already received by then are considered.
                            sPort.Write(writeBytes, 0, writeBytes.Length);
                            System.Threading.Thread.Sleep(200);

                            int bytesToRead = sPort.BytesToRead;
                            if (bytesToRead > 0)
                            {
                                writeBytes = new byte[bytesToRead];
                                sPort.Read(writeBytes, 0, bytesToRead);

                                //判断返回的数据是否正确
                                byte[] resultBytes;
                                if (IsSearchReturnData(writeBytes, out resultBytes))
                                {
                                    string sValue = "";
                                    //根据返回数据字节数，决定处理的方式

                                    if (searchDevModeWhere.iValueSize == 4)
                                    {
                                        // Data starts after the two header bytes. BitConverter
                                        // reads in machine byte order, so on a little-endian
                                        // machine the bytes 01 00 00 00 at offset 2 give 1.
                                        sValue = BitConverter.ToInt32(resultBytes, 2).ToString();
                                    }
                                    else
                                    {
                                        // Any other size reads a signed 16-bit value from bytes 2
                                        // and 3, so FF FF gives -1.
                                        sValue = BitConverter.ToInt16(resultBytes, 2).ToString();
                                    }

                                    //分割判断条件
                                    string[] valueSplits = searchDevModeWhere.sValue.Split('~');
                                    // Same rule as the Modbus search: "a~b" is an inclusive
                                    // decimal range, and otherwise the value's decimal text must
                                    // begin with the expected text.
                                    if (valueSplits.Length > 1)
                                    {
                                        //如果有2个分割的数，表示值在这两个值的范围内也匹配成功
                                        match = int.Parse(sValue) >= int.Parse(valueSplits[0]) && int.Parse(sValue) <= int.Parse(valueSplits[1]);
                                    }
                                    else
                                    {
                                        match = sValue.StartsWith(searchDevModeWhere.sValue);
                                    }
                                    Console.WriteLine(searchDevModeWhere.sValue + "=" + sValue);
                                }
                            }

                            //每个条件都必须达到才完成匹配
                            if (!match)
                            {
                                break;
                            }
                        }

                        if (match)
                        {
                            //如果匹配成功，所有条件都成立，该设备型号即为当前设备
                            deviceMode = searchDeviceInfo.sDeviceMode;
                            break;
                        }
                    }
                }
                return deviceMode;
            }
            return deviceMode;
        }

        /// <summary>
        /// As an explicit interface member, this is reachable only through InterfacePro.
        /// </summary>
        SearchProtocolType InterfacePro.GetProtocolType(byte[] datas, ref SearchResultInfo deviceInfo)
        {
            return IsWitReturnData(datas, ref deviceInfo);
        }

        /// <summary>
        /// 判断是否是Wit设备返回的数据
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        private SearchProtocolType IsWitReturnData(byte[] datas, ref SearchResultInfo deviceInfo)
        {
            SearchProtocolType result = SearchProtocolType.None;

            for (int i = 0; datas != null && i < datas.Length; i++)
            {
                // Only start positions that leave at least 11 bytes are tried, so a packet cut off
                // at the buffer's end is never checked. For a 20-byte buffer, the last start tried
                // is index 9.
                if ((datas.Length - i) >= 11)
                {
                    if (datas[i] == 0x55)
                    {
                        // The first checksum-valid 11-byte packet decides the protocol. A 0x55
                        // inside data whose window fails the checksum is passed over.
                        bool bFlag = WitProtocolUtils.CheckSUM(datas.Skip(i).Take(11).ToArray());
                        if (bFlag)
                        {
                            result = SearchProtocolType.WitProtocol;
                            return result;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 判断是否是查询设备返回的数据
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="resultBytes">Out 查询出来的数据</param>
        /// <returns></returns>
        private bool IsSearchReturnData(byte[] datas, out byte[] resultBytes)
        {
            // This 1-byte placeholder is what callers get through resultBytes when no packet
            // qualifies.
            resultBytes = new byte[1];

            for (int i = 0; datas != null && i < datas.Length; i++)
            {
                if ((datas.Length - i) >= 11)
                {
                    // The length guard above keeps datas[i + 1] in range. Protocol detection
                    // accepts any second byte, but a search reply must have 0x5F there.
                    if (datas[i] == 0x55 && datas[i + 1] == 0x5F)
                    {
                        // The packet is copied before the checksum test, so on success it is
                        // exactly the 11 bytes that GetDeviceMode decodes from offset 2.
                        resultBytes = datas.Skip(i).Take(11).ToArray();
                        bool bFlag = WitProtocolUtils.CheckSUM(resultBytes);
                        if (bFlag)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
