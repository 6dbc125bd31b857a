/*
 * Recognizes Modbus devices from raw serial bytes and works out which configured model a device
 * is. GetProtocolType scans received bytes for a CRC-valid Modbus reply and records its address in
 * the search result. For each model in the list, GetDeviceMode reads the register that each
 * condition names from that address. It pulls the reply frame out with IsSearchReturnData and
 * compares the decoded value with the condition. The first model whose conditions all pass is
 * returned, or an empty string if none does.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using Wit.IxtaNex.Modular.SearchDevice.DeviceModes;
using Wit.IxtaNex.Modular.SearchDevice.Protocol;
using Wit.SDK.Modular.Sensor.Utils;

namespace Wit.IxtaNex.Modular.SearchDevice.Protocol
{
#pragma warning disable IDE1006 // 命名样式

    class ModbusProtocol : InterfacePro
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
                        // match is reset for each condition and the loop stops at the first
                        // failure, so it ends true only when every condition passed. A model with
                        // an empty condition list keeps false and is never chosen.
                        bool match = false;
                        foreach (SearchDevModeWhere searchDevModeWhere in searchDeviceInfo.searchDevModeWheres)
                        {
                            match = false;

                            //没有条件不匹配
                            if (searchDevModeWhere.sValue == null || searchDevModeWhere.sValue == string.Empty)
                            {
                                // An empty expected value fails the whole model at once, without
                                // sending a request.
                                break;
                            }

                            //根据当前条件发送读取数据
                            byte[] writeBytes = Modbus16Utils.GetRead(DevAddr, searchDevModeWhere.regAddr, 2);

                            // Each condition is one exchange: a read of 2 registers at regAddr,
                            // then a fixed 200 ms wait. After the wait, only the bytes already
                            // buffered are read, and a reply that arrives later is left unread.
                            sPort.Write(writeBytes, 0, writeBytes.Length);
                            System.Threading.Thread.Sleep(200);

                            // If no bytes arrived within the wait, match stays false and the model
                            // fails.
                            int bytesToRead = sPort.BytesToRead;
                            if (bytesToRead > 0)
                            {
                                writeBytes = new byte[bytesToRead];
                                sPort.Read(writeBytes, 0, bytesToRead);

                                //判断返回的数据是否正确
                                byte[] resultBytes;
                                if (IsSearchReturnData(writeBytes, DevAddr, out resultBytes))
                                {
                                    string sValue = "";
                                    //根据返回数据字节数，决定处理的方式
                                    if (searchDevModeWhere.iValueSize == 4)
                                    {
                                        List<byte> lbytes = new List<byte>();
                                        // The registers start at offset 3, after the address,
                                        // function code and byte count. Each register is read
                                        // big-endian, then both go through BitConverter. On a
                                        // little-endian machine the first register therefore
                                        // becomes the low half: registers 0x0001 and 0x0002 give
                                        // 0x00020001, which is 131073.
                                        lbytes.AddRange(BitConverter.GetBytes((short)((resultBytes[3] << 8) | resultBytes[4])));
                                        lbytes.AddRange(BitConverter.GetBytes((short)((resultBytes[5] << 8) | resultBytes[6])));
                                        sValue = BitConverter.ToInt32(lbytes.ToArray(), 0).ToString();

                                    }
                                    else
                                    {
                                        // Any other size uses only the first register, as a signed
                                        // 16-bit value, so 0xFFFF reads as -1.
                                        sValue = ((short)((resultBytes[3] << 8) | resultBytes[4])).ToString();
                                    }

                                    //分割判断条件
                                    string[] valueSplits = searchDevModeWhere.sValue.Split('~');
                                    // Expected text of the form "a~b" is an inclusive decimal
                                    // range, so "100~200" matches 150. Text without '~' matches
                                    // when the read value's decimal text begins with it, so "12"
                                    // matches 12, 120 and 1234.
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
        /// As an explicit interface implementation, this is callable only through an InterfacePro
        /// reference, and it delegates to IsModbusReturnData.
        /// </summary>
        SearchProtocolType InterfacePro.GetProtocolType(byte[] datas, ref SearchResultInfo deviceInfo)
        {
            return IsModbusReturnData(datas, ref deviceInfo);
        }

        /// <summary>
        ///  判断是否是Modbus设备返回的数据
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="deviceInfo"></param>
        /// <returns></returns>
        private SearchProtocolType IsModbusReturnData(byte[] datas, ref SearchResultInfo deviceInfo)
        {
            SearchProtocolType result = SearchProtocolType.None;
            // Bytes are gathered into a window that drops its first byte whenever it cannot start
            // a valid frame. Noise before a real reply is skipped this way.
            List<byte> frame = new List<byte>();
            for (int i = 0; datas != null && i < datas.Length; i++)
            {
                frame.Add(datas[i]);
                if (frame.Count > 2)
                {
                    // Byte 2 is the data byte count. A count of 0 is not accepted as a frame
                    // start, so the window moves on by one byte.
                    if (frame[2] == 0)
                    {
                        frame.RemoveAt(0);
                        continue;
                    }

                    // A full reply is address, function, count, data and two CRC bytes, which
                    // makes count + 5 bytes. For example, a count of 4 needs 9 bytes.
                    if (frame.Count >= frame[2] + 5)
                    {
                        //判断Modbus16的CRC校验
                        bool bFlag = Modbus16Utils.CheckModbusCrc16(frame.ToArray());
                        if (bFlag)
                        {
                            result = SearchProtocolType.ModbusProtocol;
                            // The valid frame's first byte is taken as the device address, and
                            // deviceInfo must not be null here.
                            deviceInfo.DevAddr = frame[0];
                            return result;
                        }
                        else
                        {
                            // On a CRC failure the window shifts by one byte and keeps growing
                            // from there.
                            frame.RemoveAt(0);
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
        /// <param name="DevAddr"></param>
        /// <param name="resultBytes">Out 查询出来的数据</param>
        /// <returns></returns>
        private bool IsSearchReturnData(byte[] datas, byte DevAddr, out byte[] resultBytes)
        {
            // This 1-byte placeholder is what callers get through resultBytes when no valid frame
            // is found.
            resultBytes = new byte[1];

            List<byte> frame = new List<byte>();
            for (int i = 0; datas != null && i < datas.Length; i++)
            {
                frame.Add(datas[i]);
                // Unlike protocol detection, leading bytes are dropped until the window starts
                // with the queried address.
                if (frame[0] != DevAddr)
                {
                    frame.RemoveAt(0);
                    continue;
                }

                if (frame.Count > 2)
                {
                    if (frame[2] == 0)
                    {
                        frame.RemoveAt(0);
                        continue;
                    }

                    if (frame.Count >= frame[2] + 5)
                    {
                        // The candidate is copied out before the CRC check. On success,
                        // resultBytes holds exactly the reply frame that GetDeviceMode decodes
                        // from offset 3.
                        resultBytes = frame.ToArray();

                        //判断Modbus16的CRC校验
                        bool bFlag = Modbus16Utils.CheckModbusCrc16(resultBytes);
                        if (bFlag)
                        {
                            return true;
                        }
                        else
                        {
                            frame.RemoveAt(0);
                        }
                    }
                }
            }
            return false;
        }
    }
}
