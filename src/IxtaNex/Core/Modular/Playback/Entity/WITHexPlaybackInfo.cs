/*
 * Loads a binary capture of 11-byte sensor frames into rows and can export those rows as
 * tab-separated text. Load reads the whole file and checks that a valid frame appears near the
 * start. It then cuts the bytes into chunks of about 10 MiB that each begin at a 0x55 0x51 pair,
 * and parses each chunk on its own thread in ManageDataPackThread. The calling thread polls the
 * per-chunk IsFinish flags while pumping the dispatcher, then joins the chunk rows in file order
 * and creates a device model from the current product option. ExportFile decodes each row's frames
 * into one output line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Threading;
using System.Threading;
using System.IO;
using Wit.SDK.Modular.Language.Entity;
using Wit.IxtaNex.Modular.Playback.Entity;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Device.Utils;
using System.Diagnostics;
using Wit.IxtaNex.Core.Modular.WitSensor.Entity;
using Wit.IxtaNex.Core.Context;

namespace Wit.IxtaNex.Core.Modular.Playback.Entity
{ 
    public class WITHexPlaybackInfo
    {
        public FileStream stream;
        public bool Completed = false;
        /// <summary>
        /// Each entry is one row: a run of whole 11-byte frames that starts at a 0x51-type frame,
        /// except that a chunk's first row also carries any frames read before that chunk's first
        /// 0x51 frame.
        /// </summary>
        public List<byte[]> BufferDataRow = new List<byte[]>();
        public string[] BufferInfoRow = new string[0];
        /// <summary>
        /// The "{0}" placeholder receives the label that Load formats into the device name.
        /// </summary>
        private Lang DeviceName = new Lang() { ZHCN = "{0}.回放", EN = "{0}. Playback" };
        public DeviceModel deviceModel;
        public int DataCount { get { return BufferDataRow.Count; } }
        /// <summary>
        /// One entry per chunk. Each worker thread finds its entry by chunk number and writes only
        /// to that entry.
        /// </summary>
        List<ThreadPackInfo> threadPackInfos;
        /// <summary>
        /// Holds the whole file in memory. The worker threads all read from it while Load only
        /// waits.
        /// </summary>
        List<byte> ActiveByteDataBuffer;

        public WITHexPlaybackInfo() { }

        public void Load(string filePath)
        {
            try
            {
                BufferDataRow.Clear();
                deviceModel = null;

                ActiveByteDataBuffer = new List<byte>();
                ActiveByteDataBuffer.AddRange(File.ReadAllBytes(filePath));
                bool isIdentify = false;
                // A frame is 0x55, a type byte, eight payload bytes, then a checksum equal to the
                // low 8 bits of the sum of the first ten bytes. For example, 55 50 08 00 00 00 00
                // aa ff 00 sums to 0x2DE, so its checksum is 0xDE. Only offsets 0 to 199 are
                // tried, and an offset needs at least 11 bytes from it.
                for (int i = 0; i < 200; i++)
                {
                    if (ActiveByteDataBuffer.Count > i + 10)
                    {
                        if (ActiveByteDataBuffer[i] == 0x55 && (byte)(ActiveByteDataBuffer[i] + ActiveByteDataBuffer[i + 1] + ActiveByteDataBuffer[i + 2] + ActiveByteDataBuffer[i + 3] + ActiveByteDataBuffer[i + 4] + ActiveByteDataBuffer[i + 5] + ActiveByteDataBuffer[i + 6] + ActiveByteDataBuffer[i + 7] + ActiveByteDataBuffer[i + 8] + ActiveByteDataBuffer[i + 9]) == ActiveByteDataBuffer[i + 10])
                        {
                            isIdentify = true;
                            break;
                        }
                    }
                }

                // If no frame is found, Load returns with the rows empty, deviceModel null and no
                // threads started.
                if (!isIdentify) return;

                //处理读取多线程读取情况下的自动切割
                byte ByHead = 0x51;//预计最多用10M的内存
                // Nominal chunk size: 1048576 × 10 = 10,485,760 bytes, before the chunk is
                // stretched to the next frame pair.
                int everyThreadHandleSize = 1048576 * 10;
                int nowReadPlace = 0;

                threadPackInfos = new List<ThreadPackInfo>();
                while (ActiveByteDataBuffer.Count > nowReadPlace)
                {
                    ThreadPackInfo threadPackInfo = new ThreadPackInfo();
                    threadPackInfo.startPlace = nowReadPlace;
                    if (ActiveByteDataBuffer.Count >= nowReadPlace + everyThreadHandleSize)
                        threadPackInfo.dataSize = everyThreadHandleSize;
                    else
                        threadPackInfo.dataSize = ActiveByteDataBuffer.Count - nowReadPlace;
                    nowReadPlace += threadPackInfo.dataSize;

                    // From the chunk's nominal end, the code scans for the next 0x55 followed by
                    // 0x51. The chunk is stretched to end just before that 0x55, and the next
                    // chunk starts on it, so no row is split between two threads. Example: a chunk
                    // starts at 0 with nominal end 10485760, and the pair sits at 10485770 and
                    // 10485771. Then i = 10485771, dataSize becomes 10485760 + 10 = 10485770, and
                    // the next chunk starts at 10485770. If no pair is found, the chunk keeps its
                    // nominal size.
                    for (int i = nowReadPlace; i < ActiveByteDataBuffer.Count; i++)
                    {
                        if (i > 0)
                            if (ActiveByteDataBuffer[i - 1] == 0x55 && ActiveByteDataBuffer[i] == ByHead)
                            {
                                threadPackInfo.dataSize += (i - nowReadPlace - 1);
                                nowReadPlace = i - 1;
                                break;
                            }

                    }

                    // The index is read before Add, so it equals the new entry's position, which
                    // the thread uses to find its chunk.
                    int threadIndex = threadPackInfos.Count;

                    threadPackInfos.Add(threadPackInfo);
                    Thread thread = new Thread(ManageDataPackThread);
                    thread.Start(threadIndex);
                }
                bool IsFinish = false;
                // Polls every 10 ms. DoEvents lets the dispatcher run queued work while this
                // thread waits for the workers.
                while (!IsFinish)
                {
                    IsFinish = true;
                    for (int i = 0; i < threadPackInfos.Count; i++)
                    {
                        if (!threadPackInfos[i].IsFinish)
                        {
                            IsFinish = false;
                            break;
                        }
                    }
                    Thread.Sleep(10);
                    DoEvents();
                }
                // Appending chunk results in list order keeps the rows in file order.
                for (int i = 0; i < threadPackInfos.Count; i++)
                {
                    if (threadPackInfos[i].BufferDataRow.Count > 0)
                    {
                        this.BufferDataRow.AddRange(threadPackInfos[i].BufferDataRow);
                    }
                }

                // The device model comes from the currently selected product option, not from
                // anything read from the file.
                WitProductOption sensorOption = WitApplication.NowMode;
                deviceModel = DeviceModelFactory.CreateDeviceModel(sensorOption.DeviceOption);
                deviceModel.DeviceName = string.Format(DeviceName.ToString(), "示例协议Hex文件");
                Completed = true;
            }
            catch (Exception ex)
            {
                // Any exception during loading, from reading the file or from parsing, ends here
                // with Completed set to false.
                Debug.WriteLine(ex.Message);
                Completed = false;
            }
        }

        //没有Dispatcher会卡死
        //使用DispatcherFrame + DispatcherHooks 解决
        private static void DoEvents()
        {
            // Pushes a nested dispatcher frame. The Background-priority callback runs only after
            // queued work of higher priority has run. It then clears Continue, which makes
            // PushFrame return.
            var frame = new DispatcherFrame(true);
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(
                delegate (object arg)
                {
                    var f = arg as DispatcherFrame;
                    f.Continue = false;
                }), frame);
            Dispatcher.PushFrame(frame);
        }
        private void ManageDataPackThread(object oPackNo)
        {
            int PackNo = (int)oPackNo;
            long dataLen = threadPackInfos[PackNo].dataSize;

            // ActiveByte is a sliding window for the next candidate frame. ActiveByteData collects
            // the frames of the row being built.
            List<byte> ActiveByte = new List<byte>();
            int nowPlace = threadPackInfos[PackNo].startPlace;
            byte buffer;
            byte ByValue = 0x51;
            bool isFirstHead = false;
            List<byte> ActiveByteData = new List<byte>();
            for (int i = 0; i < dataLen; i++)
            {
                buffer = ActiveByteDataBuffer[nowPlace + i];
                ActiveByte.Add(buffer);
                // A leading byte other than 0x55 is dropped, so the window always begins at a
                // possible frame start.
                if (ActiveByte[0] != 0x55)
                {
                    ActiveByte.RemoveAt(0);
                    continue;
                }

                // Once 11 bytes are gathered, a frame that passes the checksum moves whole into
                // ActiveByteData. One that fails loses only its first byte, so the search resumes
                // one byte later.
                if (ActiveByte.Count == 11)
                {
                    //{ 55,50,08,00,00,00,00,aa,ff,00,de}
                    if ((byte)(ActiveByte[0] + ActiveByte[1] + ActiveByte[2] + ActiveByte[3] + ActiveByte[4] + ActiveByte[5] + ActiveByte[6] + ActiveByte[7] + ActiveByte[8] + ActiveByte[9]) == ActiveByte[10])
                    {

                        // A 0x51 frame closes the row built so far and starts a new one. Example:
                        // the frame types 50 51 52 53 51 52 give the rows [50 51 52 53] and [51
                        // 52]. The first 0x51 frame only sets isFirstHead, so the 0x50 frame
                        // before it joins the first row.
                        if (ActiveByte[1] == ByValue)
                        {
                            if (isFirstHead)
                            {
                                threadPackInfos[PackNo].BufferDataRow.Add(ActiveByteData.ToArray());
                                ActiveByteData.Clear();
                            }
                            else
                            {
                                isFirstHead = true;
                            }
                        }
                        ActiveByteData.AddRange(ActiveByte.ToArray());
                        ActiveByte.Clear();
                    }
                    else
                    {
                        ActiveByte.RemoveAt(0);
                    }
                }
            }

            // Flushes the last row. Fewer than 11 bytes left in the window at the chunk's end are
            // dropped.
            if (ActiveByteData.Count > 0)
            {
                threadPackInfos[PackNo].BufferDataRow.Add(ActiveByteData.ToArray());
            }
            // The flag is set only after the rows are added, and Load reads the rows only after
            // every flag is set.
            threadPackInfos[PackNo].IsFinish = true;
        }

        internal void Close()
        {
            if (stream != null)
                stream.Close();
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside 0 to DataCount − 1.
        /// </summary>
        public byte[] GetRowData(int i)
        {
            return BufferDataRow[i];
        }

        internal bool ExportFile(string transFileName)
        {
            //0x50 时间
            //0x51 加速度 x(g), y(g), z(g), 温度T(°C)
            //0x52 角速度 x(deg/s), y(deg/s), z(deg/s), 温度T(°C)
            //0x53 角度 Roll(deg), Pitch(deg), Yaw(deg) 
            //0x54 地磁 x(g), y(g), z(g), 温度T(°C) 
            //0x55 端口数据 D0, D1, D2, D3,
            //0x56 气压,海拔 气压(Pa), 海拔(m) 
            //0x57 经度,纬度 经度(度), 纬度(度)
            //0x58 对地速度,北南速度东西速度 角度, 速度(公里/小时),速度(公里/小时)

            try
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("address\tTime(s)\tax(g)\tay(g)\taz(g)\twx(deg/s)\twy(deg/s)\twz(deg/s)\tAngleX(deg)\tAngleY(deg)\tAngleZ(deg)\tTemperature(°)\thx\thy\thz\tLongitude\tLatitude\tGPSHeight\tGPSYaw\tGroundVelocity\tPressure\tHeight");
                // The header is written once, then one line per row.
                for (int infoRowIndex = 0; infoRowIndex < this.DataCount; infoRowIndex++)
                {
                    byte[] bytes = GetRowData(infoRowIndex);
                    double[] AccData = new double[4], WsData = new double[4], AngData = new double[4], MagData = new double[4], Port0Data = new double[4];
                    double T = 0;
                    double hPa = 0, altitude = 0;
                    double yaw = 0, Nvelocity = 0, Wvelocity = 0;
                    long Longitude = 0, Latitude = 0;
                    short[] packetTime = new short[7];
                    string time = "";
                    // Walks whole 11-byte frames, ignoring a shorter tail. A later frame of the
                    // same type in a row overwrites an earlier one's values, and a type absent
                    // from the row leaves zeros or an empty time.
                    for (int i = 0; i + 10 < bytes.Length; i += 11)
                    {
                        byte[] bufferByte = bytes.Skip(i).Take(11).ToArray();
                        double[] FrameData = new double[4];
                        // Reads four signed 16-bit values at offsets 2, 4, 6 and 8. BitConverter
                        // uses the machine's byte order, which is little-endian on typical Windows
                        // hardware.
                        FrameData[0] = BitConverter.ToInt16(bufferByte, 2);
                        FrameData[1] = BitConverter.ToInt16(bufferByte, 4);
                        FrameData[2] = BitConverter.ToInt16(bufferByte, 6);
                        FrameData[3] = BitConverter.ToInt16(bufferByte, 8);

                        switch (bufferByte[1])
                        {
                            case 0x50:
                                // The year is 2000 plus the byte, the other fields print unpadded,
                                // and the 16-bit millisecond value is padded to three digits (7
                                // becomes "007").
                                packetTime[0] = (short)(2000 + bufferByte[2]);
                                packetTime[1] = bufferByte[3];
                                packetTime[2] = bufferByte[4];
                                packetTime[3] = bufferByte[5];
                                packetTime[4] = bufferByte[6];
                                packetTime[5] = bufferByte[7];
                                packetTime[6] = BitConverter.ToInt16(bufferByte, 8);
                                time = packetTime[0] + "-" + packetTime[1] + "-" + packetTime[2] + " " + packetTime[3] + ":" + packetTime[4] + ":" + packetTime[5] + "." + packetTime[6].ToString("000");
                                break;
                            case 0x51:
                                // T is taken from whichever 0x51 to 0x54 frame comes last in the
                                // row, as the raw value / 100 (2534 becomes 25.34). A raw axis
                                // value of 16384 scales to 16384 / 32768 × 16 = 8.0.
                                T = FrameData[3] / 100.0;
                                FrameData[0] = FrameData[0] / 32768.0 * 16.0;
                                FrameData[1] = FrameData[1] / 32768.0 * 16.0;
                                FrameData[2] = FrameData[2] / 32768.0 * 16.0;
                                AccData[0] = FrameData[0];
                                AccData[1] = FrameData[1];
                                AccData[2] = FrameData[2];
                                AccData[3] = FrameData[3];
                                break;
                            case 0x52:
                                T = FrameData[3] / 100.0;
                                // The same scaling with a range of 2000: a raw value of 16384
                                // gives 1000.
                                FrameData[0] = FrameData[0] / 32768.0 * 2000.0;
                                FrameData[1] = FrameData[1] / 32768.0 * 2000.0;
                                FrameData[2] = FrameData[2] / 32768.0 * 2000.0;
                                WsData[0] = FrameData[0];
                                WsData[1] = FrameData[1];
                                WsData[2] = FrameData[2];
                                WsData[3] = FrameData[3];
                                break;
                            case 0x53:
                                T = FrameData[3] / 100.0;
                                // The same scaling with a range of 180: a raw value of 16384 gives
                                // 90.
                                FrameData[0] = FrameData[0] / 32768.0 * 180;
                                FrameData[1] = FrameData[1] / 32768.0 * 180;
                                FrameData[2] = FrameData[2] / 32768.0 * 180;
                                AngData[0] = FrameData[0];
                                AngData[1] = FrameData[1];
                                AngData[2] = FrameData[2];
                                AngData[3] = FrameData[3];
                                break;
                            case 0x54:
                                T = FrameData[3] / 100.0;
                                MagData[0] = FrameData[0];
                                MagData[1] = FrameData[1];
                                MagData[2] = FrameData[2];
                                MagData[3] = FrameData[3];
                                break;
                            case 0x55:
                                Port0Data[0] = FrameData[0];
                                Port0Data[1] = FrameData[1];
                                Port0Data[2] = FrameData[2];
                                Port0Data[3] = FrameData[3];
                                break;
                            case 0x56:
                                // hPa is the raw 32-bit value. altitude is a 32-bit value / 100.
                                hPa = BitConverter.ToInt32(bufferByte, 2);
                                altitude = BitConverter.ToInt32(bufferByte, 6) / 100.0;
                                break;
                            case 0x57:
                                Longitude = BitConverter.ToInt32(bufferByte, 2);
                                Latitude = BitConverter.ToInt32(bufferByte, 6);
                                break;
                            case 0x58:
                                // The two velocities are raw / 10, and yaw is raw / 1000.
                                Wvelocity = BitConverter.ToInt16(bufferByte, 2) / 10.0;
                                Nvelocity = BitConverter.ToInt16(bufferByte, 4) / 10.0;
                                yaw = BitConverter.ToInt16(bufferByte, 6) / 1000.0;
                                break;
                            default:
                                break;
                        }
                    }

                    // The first column always holds 0x50, printed in decimal as 80. Longitude and
                    // latitude are raw / 10^7 with six decimals (1134567890 becomes 113.456789).
                    // Magnetic, velocity, yaw, pressure and altitude values use default
                    // formatting.
                    sb.AppendLine(string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\t{15}\t{16}\t{17}\t{18}\t{19}\t{20}\t{21}", 0x50, time, AccData[0].ToString("f3"), AccData[1].ToString("f3"), AccData[2].ToString("f3"), WsData[0].ToString("f3"), WsData[1].ToString("f3"), WsData[2].ToString("f3"), AngData[0].ToString("f2"), AngData[1].ToString("f2"), AngData[2].ToString("f2"), T.ToString("f2"), MagData[0], MagData[1], MagData[2], (Longitude / 10000000.0).ToString("f6"), (Latitude / 10000000.0).ToString("f6"), Wvelocity, Nvelocity, yaw, hPa, altitude));
                }
                // The whole text is built in memory and then written in one call, replacing any
                // existing file.
                File.WriteAllText(transFileName, sb.ToString());
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                // Any failure, including a write error, is logged and reported as false.
                return false;
            }
            return true;
        }
    }
}
