/*
 * Holds one raw playback file and what is needed to replay it: a device model built from the
 * current product mode and marked as a playback device, plus the mode's recorders. GetDeviceModel
 * must run before StartRecord or StopRecord, because both use NowMode and deviceModel, which stay
 * null until then. GetFileCount fills DataCount on its own. StartRecord registers and opens the
 * device and starts every recorder under one shared timestamp name; StopRecord closes the device
 * and stops the same recorders.
 */
using System;
using System.IO;
using Wit.SDK.Modular.Sensor.Modular.Recorder.Interface;
using Wit.IxtaNex.Core.Context;
using Wit.SDK.Utils;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.DeviceManager;
using Wit.IxtaNex.Core.Modular.WitSensor.Entity;
using Wit.SDK.Modular.Sensor.Device.Utils;
using Wit.SDK.Modular.Sensor.Device.Modular.ProtocolResolver.Role;
using Wit.SDK.Modular.Language.Entity;

namespace Wit.IxtaNex.Modular.Playback.Raw
{
    /// <summary>
    /// 记录器信息
    /// </summary>
    public class RawPlaybackInfo
    { 
        /// <summary>
        /// 文件名
        /// </summary>
        public string filename;

        ///<summary>
        ///文件大小
        ///</summary>
        public Int64 DataCount;

        /// <summary>
        /// 记录器
        /// </summary>
        public IRecorder recorder;

        ///<summary>
        ///设备信息
        ///</summary>
        public WitProductOption NowMode;

        ///<summary>
        ///设备型号
        ///</summary>
        public DeviceModel deviceModel { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        private Lang DeviceName = new Lang { ZHCN="{0}.回放",EN="{0}. Playback"}; 
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="filename"></param>
        public RawPlaybackInfo(string filename)
        {
            this.filename = filename;
        }
        /// <summary>
        /// 获取文件大小
        /// </summary>
        public void GetFileCount()
        {
            var fileInfo = new FileInfo(filename);
            // DataCount is the file length in bytes. FileInfo.Length throws if the file does not
            // exist.
            DataCount = fileInfo.Length;
        }
        /// <summary>
        /// 获取设备模式
        /// </summary>
        public void GetDeviceModel()
        {
            NowMode = WitApplication.NowMode;
            deviceModel = DeviceModelFactory.CreateDeviceModel(NowMode.DeviceOption);
            // string.Format fills {0} with the fixed tag, so the English name becomes that tag
            // followed by ". Playback".
            deviceModel.DeviceName = string.Format(DeviceName.ToString(), "WitHex");
            deviceModel.IsPlaybackDevice = true;
        }

        /// <summary>
        /// 启动记录
        /// </summary>
        public void StartRecord()
        {
            // The device is added only if the manager does not already contain it, so a second
            // StartRecord call does not register it twice.
            if (!DeviceManager.GetInstance().ContainsDevice(deviceModel))
            {
                DeviceManager.GetInstance().DeviceModels.Add(deviceModel);
            }
            var recorderList = NowMode.RecorderList;
            recorderList.ForEach(recorder =>
            {
                // Every recorder of the mode gets the same split size before any of them is
                // initialised.
                recorder.GetRecordConfig().SplitFileSize = 50000;
            });
            // One timestamp is taken before the loop, so all recorders start files with the same
            // name.
            var filename = DateTimeUtils.GetTimeStamp().ToString();
            deviceModel.OpenDevice();
            for (int i = 0; i < recorderList.Count; i++)
            {
                IRecorder recorder = recorderList[i];
                // Init runs right before StartRecord for each recorder, with the record directory,
                // the mode's model and the manager's full device list.
                recorder.Init(WitApplication.RecordDir, NowMode.Model, DeviceManager.GetInstance().DeviceModels);
                recorder.StartRecord(filename);
            }
        }

        /// <summary>
        /// 停止记录
        /// </summary>
        public void StopRecord()
        {
            var recorderList= NowMode.RecorderList;
            // The device is closed only if it is still open; the recorders are stopped either way,
            // and the device stays in the manager's list.
            if (deviceModel.IsOpen)
            {
                deviceModel.CloseDevice();
            }
            for (int i = 0; i < recorderList.Count; i++)
            {
                IRecorder recorder = recorderList[i];
                recorder.StopRecord();
            }

        }
    }
}
