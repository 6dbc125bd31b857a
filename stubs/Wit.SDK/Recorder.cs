// Stand-in for the maker's SDK recorders (Wit.SDK.Modular.Sensor.Modular.Recorder): device data written to files in the record folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Modular.Recorder.Entity;

namespace Wit.SDK.Modular.Sensor.Modular.Recorder.Entity
{
    public class RecordConfig
    {
        /// <summary>Bytes after which a new numbered part begins.</summary>
        public long SplitFileSize { get; set; } = 10 * 1024 * 1024;
    }
}

namespace Wit.SDK.Modular.Sensor.Modular.Recorder.Interface
{
    public interface IRecorder
    {
        RecordConfig GetRecordConfig();
        void Init(string recordDir, string model, List<DeviceModel> deviceModels);
        void StartRecord(string name);
        void StopRecord();
    }

    /// <summary>
    /// Writes to "&lt;model&gt;_&lt;name&gt;_&lt;n&gt;.&lt;extension&gt;" in the record folder,
    /// starting part n + 1 when part n reaches SplitFileSize.
    /// </summary>
    public abstract class AbsRecorder : IRecorder
    {
        private readonly RecordConfig recordConfig = new RecordConfig();
        private readonly object locker = new object();
        private string recordDir;
        private string model;
        private List<DeviceModel> deviceModels = new List<DeviceModel>();
        private string recordName;
        private int partIndex;
        private FileStream stream;

        public abstract string FileExtension { get; }
        public abstract string GetName();

        /// <summary>Written at the top of every part; null for none.</summary>
        protected virtual string GetHeader() => null;

        /// <summary>The record for a data update of the device; null for none.</summary>
        protected virtual byte[] OnKeyUpdate(DeviceModel deviceModel) => null;

        /// <summary>The record for bytes the device took in; null for none.</summary>
        protected virtual byte[] OnReceive(DeviceModel deviceModel, byte[] data) => null;

        public RecordConfig GetRecordConfig() => recordConfig;

        public void Init(string recordDir, string model, List<DeviceModel> deviceModels)
        {
            this.recordDir = recordDir;
            this.model = model;
            this.deviceModels = deviceModels.ToList();
        }

        public void StartRecord(string name)
        {
            lock (locker)
            {
                if (stream != null) return;
                recordName = name;
                partIndex = 0;
                OpenNextPart();
            }
            foreach (DeviceModel deviceModel in deviceModels)
            {
                deviceModel.OnListenKeyUpdate += DeviceModel_OnListenKeyUpdate;
                deviceModel.OnReceiveData += DeviceModel_OnReceiveData;
            }
        }

        public void StopRecord()
        {
            foreach (DeviceModel deviceModel in deviceModels)
            {
                deviceModel.OnListenKeyUpdate -= DeviceModel_OnListenKeyUpdate;
                deviceModel.OnReceiveData -= DeviceModel_OnReceiveData;
            }
            lock (locker)
            {
                stream?.Close();
                stream = null;
            }
        }

        private void OpenNextPart()
        {
            stream?.Close();
            partIndex++;
            Directory.CreateDirectory(recordDir);
            string fileName = Path.Combine(recordDir, string.Format("{0}_{1}_{2}.{3}", model, recordName, partIndex, FileExtension));
            stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
            string header = GetHeader();
            if (header != null) Write(Encoding.UTF8.GetBytes(header));
        }

        private void Write(byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        private void Append(byte[] bytes)
        {
            if (bytes == null) return;
            lock (locker)
            {
                if (stream == null) return;
                if (stream.Length > 0 && stream.Length + bytes.Length > recordConfig.SplitFileSize) OpenNextPart();
                Write(bytes);
            }
        }

        private void DeviceModel_OnListenKeyUpdate(DeviceModel deviceModel) => Append(OnKeyUpdate(deviceModel));

        private void DeviceModel_OnReceiveData(DeviceModel deviceModel, byte[] data) => Append(OnReceive(deviceModel, data));
    }
}

namespace Wit.SDK.Modular.Sensor.Modular.Recorder.Role
{
    using Wit.SDK.Modular.Sensor.Modular.Recorder.Interface;

    /// <summary>
    /// A text table: one row of time, device and its data after every update. Each row begins
    /// with a line break, so a part ends without one.
    /// </summary>
    public class TextRecorder : AbsRecorder
    {
        public override string FileExtension => "txt";
        public override string GetName() => "Text (txt)";
        protected override string GetHeader() => "Time\tDevice\tData";

        protected override byte[] OnKeyUpdate(DeviceModel deviceModel)
        {
            string data = string.Join("\t", deviceModel.GetDeviceDataList().Select(p => p.Key + ":" + p.Value));
            return Encoding.UTF8.GetBytes("\r\n" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + deviceModel.DeviceName + "\t" + data);
        }
    }

    /// <summary>
    /// The bytes each device received, as they came.
    /// </summary>
    public class BinRecorder : AbsRecorder
    {
        public override string FileExtension => "bin";
        public override string GetName() => "Bytes (bin)";
        protected override byte[] OnReceive(DeviceModel deviceModel, byte[] data) => data;
    }

    /// <summary>
    /// Rows "name&gt;&gt;&gt;key=value,key=value" that the playback replays.
    /// </summary>
    public class PlayRecorder : AbsRecorder
    {
        public override string FileExtension => "play";
        public override string GetName() => "Playback (play)";

        protected override byte[] OnKeyUpdate(DeviceModel deviceModel)
        {
            string data = string.Join(",", deviceModel.GetDeviceDataList().Select(p => p.Key + "=" + (p.Value ?? "").Replace(",", " ").Replace("=", " ")));
            return Encoding.UTF8.GetBytes(deviceModel.DeviceName + ">>>" + data + "\r\n");
        }
    }
}
