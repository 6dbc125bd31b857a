using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Wit.IxtaNex.Core.Context;
using Wit.IxtaNex.Modular.Recorder.Forms;
using Wit.IxtaNex.Windows;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Device.Utils;
using Wit.SDK.Modular.Sensor.DeviceManager;
using Wit.SDK.Modular.Sensor.Modular.Connector.Entity;
using Wit.SDK.Modular.Sensor.Modular.Connector.Role;
using Xunit;

namespace Wit.IxtaNex.Tests
{
    /// <summary>
    /// Job 9: recording the open devices, and merging the split parts of a recording.
    /// </summary>
    public class RecordTest
    {
        [Fact]
        public void RecordsOpenDeviceIntoOneFilePerRecorder()
        {
            TestDirs.FreshStart();
            RecorderViewModel recorder = new RecorderViewModel();
            recorder.LoadData();
            using (new VirtualDevice("wit", "115200", "1500"))
            {
                DeviceModel sensor = DeviceModelFactory.CreateDeviceModel("IMU1", "IMU1", WitApplication.NowMode.DeviceOption);
                sensor.Connector = new SPConnector(new SerialPortConfig() { PortName = VirtualDevice.PortName, BaudRate = 115200 });
                DeviceManager.GetInstance().AppendDevice(sensor);
                DeviceManager.GetInstance().OpenDevice(sensor);
                recorder.Start();
                Thread.Sleep(600);
                recorder.Stop();
                DeviceManager.GetInstance().CloseDevice(sensor);
            }
            string[] files = Directory.GetFiles(WitApplication.RecordDir).OrderBy(f => f).ToArray();
            Assert.Equal(new[] { ".bin", ".play", ".txt" }, files.Select(Path.GetExtension));
            Assert.All(files, f => Assert.StartsWith("Serial IMU_", Path.GetFileName(f)));
            Assert.Contains("AccZ:1.000", File.ReadAllText(files[2]));
            Assert.Contains("IMU1>>>", File.ReadAllText(files[1]));
            Assert.Contains("AccZ=1.000", File.ReadAllText(files[1]));
            byte[] raw = File.ReadAllBytes(files[0]);
            Assert.Contains(raw.Select((b, i) => i + 1 < raw.Length && b == 0x55 && raw[i + 1] == 0x51), x => x);
        }

        [Fact]
        public void MergesSplitPartsOfOneRecording()
        {
            TestDirs.FreshStart();
            RecorderViewModel recorder = new RecorderViewModel();
            recorder.LoadData();
            foreach (var r in recorder.GetEnabledRecorderDict().Keys) r.GetRecordConfig().SplitFileSize = 300;
            DeviceModel device = DeviceModelFactory.CreateDeviceModel("IMU1", "IMU1", WitApplication.NowMode.DeviceOption);
            device.IsPlaybackDevice = true;
            DeviceManager.GetInstance().AppendDevice(device);
            DeviceManager.GetInstance().OpenDevice(device);
            recorder.Start();
            for (int i = 0; i < 12; i++) device.OnDataReceived(Frames.Group());
            recorder.Stop();
            string dir = WitApplication.RecordDir;
            string[] txtParts = Directory.GetFiles(dir, "*.txt").OrderBy(f => f.Length).ThenBy(f => f).ToArray();
            string[] binParts = Directory.GetFiles(dir, "*.bin").OrderBy(f => f.Length).ThenBy(f => f).ToArray();
            Assert.True(txtParts.Length > 1 && binParts.Length > 1);

            using (FrmFileMerge form = new FrmFileMerge(recorder))
            {
                ToolStripStatusLabel status = ((StatusStrip)form.Controls.Find("statusStrip1", true)[0]).Items.OfType<ToolStripStatusLabel>().First();
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 200 };
                DateTime end = DateTime.Now.AddSeconds(20);
                timer.Tick += (s, e) =>
                {
                    foreach (Form other in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray()) other.Close();
                    if (status.Text == "合并完成" || DateTime.Now > end) form.Close();
                };
                form.Shown += (s, e) => { timer.Start(); ((Button)form.Controls.Find("btnMerge", true)[0]).PerformClick(); };
                Application.Run(form);
                timer.Dispose();
                Assert.Equal("合并完成", status.Text);
            }
            string prefix = Path.GetFileName(txtParts[0]);
            prefix = prefix.Substring(0, prefix.LastIndexOf('_'));
            string[] merged = File.ReadAllLines(Path.Combine(dir, prefix + ".txt"));
            Assert.Single(merged, l => l.StartsWith("Time\t"));
            Assert.DoesNotContain("", merged);
            Assert.Equal(1 + 12 * 3, merged.Length);
            Assert.Equal(binParts.SelectMany(File.ReadAllBytes).ToArray(), File.ReadAllBytes(Path.Combine(dir, prefix + ".bin")));
        }
    }
}
