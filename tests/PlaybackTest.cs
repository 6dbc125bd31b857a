/*
 * Exercises three playback paths. The first records frames from two playback devices into a .play
 * file and loads it back. The second loads a raw capture into WITHexPlaybackInfo, exports it as a
 * table and plays it through its view model. The third transfers a raw capture into the record
 * folder. Private members of the view models are reached through reflection, and each test starts
 * fresh so the record folder holds only its own output.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Wit.GenSoftware.Modular.Playback.Utils;
using Wit.GenSoftware.Modular.Playback.Windows;
using Wit.IxtaNex.Core.Context;
using Wit.IxtaNex.Core.Modular.Playback.Entity;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Device.Utils;
using Wit.SDK.Modular.Sensor.Modular.Recorder.Role;
using Xunit;

namespace Wit.IxtaNex.Tests
{
    /// <summary>
    /// Jobs 10 to 12: text, hex and raw playback.
    /// </summary>
    public class PlaybackTest
    {
        private static DeviceModel PlaybackDevice(string name)
        {
            // The tests feed these devices by calling OnDataReceived directly, without setting a
            // connector.
            DeviceModel device = DeviceModelFactory.CreateDeviceModel(name, name, WitApplication.NowMode.DeviceOption);
            device.IsPlaybackDevice = true;
            device.OpenDevice();
            return device;
        }

        private static string WriteFile(string name, byte[] bytes)
        {
            string path = Path.Combine(TestDirs.NewDir(), name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>
        /// Runs a playback view model's play loop on this thread until it stops by itself.
        /// </summary>
        private static void PlayToEnd(object viewModel, object playbackInfo)
        {
            // The loop's fields are set by reflection and PlayThread is then invoked directly, so
            // it runs on the test thread and the call returns only when the loop stops on its own.
            viewModel.GetType().GetField("playbackInfo", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(viewModel, playbackInfo);
            viewModel.GetType().GetField("_PlaySpeed").SetValue(viewModel, 1000);
            viewModel.GetType().GetField("IsPlaying").SetValue(viewModel, true);
            viewModel.GetType().GetField("playThread", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(viewModel, System.Threading.Thread.CurrentThread);
            viewModel.GetType().GetMethod("PlayThread", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, null);
        }

        [Fact]
        public void PlayFileGivesRowsAndOneDevicePerName()
        {
            TestDirs.FreshStart();
            DeviceModel a = PlaybackDevice("A"), b = PlaybackDevice("B");
            PlayRecorder recorder = new PlayRecorder();
            recorder.Init(WitApplication.RecordDir, "M", new List<DeviceModel>() { a, b });
            recorder.StartRecord("t");
            // A's group gives three frames, B's group three and the lone frame one, so seven rows
            // are expected, with the first one from A.
            a.OnDataReceived(Frames.Group());
            b.OnDataReceived(Frames.Group());
            a.OnDataReceived(Frames.Frame(0x51, 0, 0, 0, 2500));
            recorder.StopRecord();

            PlaybackInfo info = PlaybackUtils.LoadFile(Directory.GetFiles(WitApplication.RecordDir, "*.play").Single());
            Assert.True(info.Completed);
            Assert.Equal(7, info.DataCount);
            Assert.Equal(new[] { "A.Play", "B.Play" }, info.PlaybackDeviceModels.Keys.OrderBy(k => k));
            Assert.StartsWith("A>>>", info.GetDataRowText(0));
        }

        [Fact]
        public void HexFileGroupsRowsAndExportsValuesInUnits()
        {
            TestDirs.FreshStart();
            // The leading 0x00 and the lone 0x55 give the loader bytes it must skip before the
            // first real frame.
            List<byte> bytes = new List<byte>() { 0x00, 0x55 };
            bytes.AddRange(Frames.Group());
            byte[] bad = Frames.Frame(0x52, 1, 1, 1, 1);
            // Index 10 of an 11-byte frame is its checksum, so this frame must be dropped, leaving
            // the two groups as two rows.
            bad[10]++;
            bytes.AddRange(bad);
            bytes.AddRange(Frames.Group());
            WITHexPlaybackInfo info = new WITHexPlaybackInfo();
            info.Load(WriteFile("capture.bin", bytes.ToArray()));
            Assert.True(info.Completed);
            Assert.Equal(2, info.DataCount);
            Assert.Equal(Frames.Group(), info.GetRowData(0));

            string table = Path.Combine(TestDirs.NewDir(), "table.txt");
            Assert.True(info.ExportFile(table));
            string[] lines = File.ReadAllLines(table);
            Assert.Equal(3, lines.Length);
            Assert.Equal("Temperature(°)", lines[0].Split('\t')[11]);
            string[] row = lines[1].Split('\t');
            // The columns from index 2 hold AccX, AccY, AccZ and then the first angular speed.
            // 16384 and -16384 of a 16 g full scale give 8.000 and -8.000, and 16384 of 2000 deg/s
            // gives 1000.000. Likewise the angle is 90.00 of 180, and the temperature word 2500
            // divided by 100 gives 25.00.
            Assert.Equal(new[] { "8.000", "0.000", "-8.000", "1000.000" }, row.Skip(2).Take(4));
            Assert.Equal("90.00", row[8]);
            Assert.Equal("25.00", row[11]);

            WITHexPlaybackInfo foreign = new WITHexPlaybackInfo();
            // Text bytes with no valid frame must leave the loader not completed.
            foreign.Load(WriteFile("foreign.bin", System.Text.Encoding.ASCII.GetBytes("no frame in this file at all")));
            Assert.False(foreign.Completed);
        }

        [Fact]
        public void HexPlaybackEndsAfterLastRowAndNextPlayStartsAtFirst()
        {
            TestDirs.FreshStart();
            // AccX values of 2048 and 4096 on the 16 g scale are 1.000 and 2.000. After play the
            // device must hold the last row's 2.000, while the index is back at 0 for the next
            // play.
            List<byte> bytes = new List<byte>(Frames.Frame(0x51, 2048, 0, 0, 2500));
            bytes.AddRange(Frames.Frame(0x51, 4096, 0, 0, 2500));
            WITHexPlaybackInfo info = new WITHexPlaybackInfo();
            info.Load(WriteFile("two.bin", bytes.ToArray()));
            info.deviceModel.IsPlaybackDevice = true;
            info.deviceModel.OpenDevice();
            WITHexPlaybackWindowViewModel viewModel = new WITHexPlaybackWindowViewModel();
            PlayToEnd(viewModel, info);
            Assert.Equal("播放结束", viewModel.Msg);
            Assert.Equal(0, viewModel.PlayDataIndex);
            Assert.Equal("2.000", info.deviceModel.GetDeviceData("AccX"));
        }

        [Fact]
        public void RawCaptureChosenWithNoSavedFileIsTransferredWhole()
        {
            TestDirs.FreshStart();
            byte[] capture = Enumerable.Range(0, 20).SelectMany(i => Frames.Group()).ToArray();
            string path = WriteFile("capture.dat", capture);
            WitRawPlaybackWindowViewModel viewModel = new WitRawPlaybackWindowViewModel();
            viewModel.LoadPlayFile();
            // What ChooseFile does with the file its dialog gives.
            viewModel.PlayFilePath = path;
            viewModel.playbackInfo.filename = path;
            viewModel.playbackInfo.GetFileCount();
            viewModel.isCheck = true;
            // A paused play leaves its offset.
            viewModel.count = capture.Length / 2;

            // A Forms timer ticks only while a message loop runs. Every 200 ms it closes all open
            // forms, including any that Unloading shows with its own loop, so the reflective call
            // can return.
            Timer timer = new Timer() { Interval = 200 };
            timer.Tick += (s, e) => { foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) form.Close(); };
            timer.Start();
            // The capturing program still holds the file.
            using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                // Unloading is private and is invoked on this thread, so the transfer has finished
                // when Invoke returns.
                viewModel.GetType().GetMethod("Unloading", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, null);
            }
            timer.Dispose();

            Assert.Equal("转存完成！", viewModel.Msg);
            // The .bin must equal the whole 660-byte capture even though count was set to 330. The
            // .play file must hold one row per frame, 60 in all, with the last row showing the
            // group's AccX and AngleX.
            Assert.Equal(capture, File.ReadAllBytes(Directory.GetFiles(WitApplication.RecordDir, "*.bin").Single()));
            string[] rows = File.ReadAllLines(Directory.GetFiles(WitApplication.RecordDir, "*.play").Single());
            Assert.Equal(20 * 3, rows.Length);
            Assert.Contains("AccX=8.000", rows.Last());
            Assert.Contains("AngleX=90.00", rows.Last());
        }
    }
}
