/*
 * Drives recording through RecorderViewModel and merging through FrmFileMerge. The first test
 * records a live virtual sensor and checks that one run writes a .bin, a .play and a .txt file
 * named after the mode. The second test feeds a playback device so the recording splits into small
 * parts, merges them through the form's button, and checks the merged text and bytes. It then
 * checks that locked parts make the merge fail.
 */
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
            // The three files differ only in extension, so sorting by name puts them in the order
            // .bin, .play, .txt.
            Assert.Equal(new[] { ".bin", ".play", ".txt" }, files.Select(Path.GetExtension));
            Assert.All(files, f => Assert.StartsWith("Serial IMU_", Path.GetFileName(f)));
            Assert.Contains("AccZ:1.000", File.ReadAllText(files[2]));
            Assert.Contains("IMU1>>>", File.ReadAllText(files[1]));
            Assert.Contains("AccZ=1.000", File.ReadAllText(files[1]));
            byte[] raw = File.ReadAllBytes(files[0]);
            // The raw bytes must contain a 0x55 0x51 pair, the start of an acceleration frame.
            Assert.Contains(raw.Select((b, i) => i + 1 < raw.Length && b == 0x55 && raw[i + 1] == 0x51), x => x);
        }

        /// <summary>
        /// Merges every group of the record folder and gives the status text at the end.
        /// </summary>
        private static string Merge(RecorderViewModel recorder)
        {
            using (FrmFileMerge form = new FrmFileMerge(recorder))
            {
                ToolStripStatusLabel status = ((StatusStrip)form.Controls.Find("statusStrip1", true)[0]).Items.OfType<ToolStripStatusLabel>().First();
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 500 };
                DateTime end = DateTime.Now.AddSeconds(20);
                string seen = null;
                timer.Tick += (s, e) =>
                {
                    // Every other open form is closed on each tick, so none of them can hold up
                    // the run.
                    foreach (Form other in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray()) other.Close();
                    // The && binds before the ||. So the form closes when the status text is the
                    // same on two ticks in a row and doesn't start with the prefix checked here,
                    // or in any case after 20 s.
                    if (seen == status.Text && !seen.StartsWith("正在合并") || DateTime.Now > end) form.Close();
                    seen = status.Text;
                };
                // The timer starts and the merge button is clicked only once the form is shown,
                // inside the loop that Application.Run starts.
                form.Shown += (s, e) => { timer.Start(); ((Button)form.Controls.Find("btnMerge", true)[0]).PerformClick(); };
                Application.Run(form);
                timer.Dispose();
                return status.Text;
            }
        }

        [Fact]
        public void MergesSplitPartsOfOneRecording()
        {
            TestDirs.FreshStart();
            RecorderViewModel recorder = new RecorderViewModel();
            recorder.LoadData();
            // A split size of 300 on every enabled recorder spreads the 12 groups, 396 raw bytes,
            // over several parts.
            foreach (var r in recorder.GetEnabledRecorderDict().Keys) r.GetRecordConfig().SplitFileSize = 300;
            DeviceModel device = DeviceModelFactory.CreateDeviceModel("IMU1", "IMU1", WitApplication.NowMode.DeviceOption);
            device.IsPlaybackDevice = true;
            DeviceManager.GetInstance().AppendDevice(device);
            DeviceManager.GetInstance().OpenDevice(device);
            recorder.Start();
            for (int i = 0; i < 12; i++) device.OnDataReceived(Frames.Group());
            recorder.Stop();
            string dir = WitApplication.RecordDir;
            // Ordering by path length and then by name puts a name ending in 9 before one ending
            // in 10.
            string[] txtParts = Directory.GetFiles(dir, "*.txt").OrderBy(f => f.Length).ThenBy(f => f).ToArray();
            string[] binParts = Directory.GetFiles(dir, "*.bin").OrderBy(f => f.Length).ThenBy(f => f).ToArray();
            Assert.True(txtParts.Length > 1 && binParts.Length > 1);

            // A copy of a part is no part of the recording.
            File.Copy(txtParts[0], Path.Combine(dir, Path.GetFileNameWithoutExtension(txtParts[0]) + " - Copy.txt"));
            Assert.Equal("合并完成", Merge(recorder));
            string prefix = Path.GetFileName(txtParts[0]);
            // The merged file's name is the part's name cut off at its last underscore.
            prefix = prefix.Substring(0, prefix.LastIndexOf('_'));
            string[] merged = File.ReadAllLines(Path.Combine(dir, prefix + ".txt"));
            Assert.Single(merged, l => l.StartsWith("Time\t"));
            Assert.DoesNotContain("", merged);
            // The merged file must hold one header line and 36 rows, three per group, with no
            // blank lines and nothing from the copied part.
            Assert.Equal(1 + 12 * 3, merged.Length);
            // The merged .bin must equal the parts' bytes joined in the sorted order.
            Assert.Equal(binParts.SelectMany(File.ReadAllBytes).ToArray(), File.ReadAllBytes(Path.Combine(dir, prefix + ".bin")));

            // First parts held by another program.
            using (new FileStream(txtParts[0], FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            using (new FileStream(binParts[0], FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                // FileShare.None on both streams keeps the merge from opening these parts, so the
                // status must start with the failure text.
                Assert.StartsWith("合并失败：", Merge(recorder));
            }
        }
    }
}
