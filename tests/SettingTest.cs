/*
 * Checks that the settings form writes the auto-read interval and the read command list into
 * DataProcessorContext as soon as the controls change, and that a second form shows the saved
 * values again.
 */
using System.Windows.Forms;
using Wit.IxtaNex.Core.Modular.SoftConfig;
using Wit.SDK.Modular.Sensor.Modular.DataProcessor.Context;
using Xunit;

namespace Wit.IxtaNex.Tests
{
    /// <summary>
    /// Job 8: Help > Settings, the auto-read interval and the read commands.
    /// </summary>
    public class SettingTest
    {
        private static T Find<T>(Form form, string name) where T : Control
        {
            // Find also searches child controls and takes the first control with the given name.
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void SettingsWriteIntervalAndCommandsAndShowThemAgain()
        {
            TestDirs.FreshStart();
            using (FrmSetting form = new FrmSetting())
            {
                form.Show();
                Find<NumericUpDown>(form, "autoReadIntervalNumericUpDown").Value = 5000;
                Assert.Equal(5000, DataProcessorContext.AutoReadInterval);
                DataGridView grid = Find<DataGridView>(form, "dataGridView1");
                // A command typed into the first grid cell becomes the only read command, marked
                // to be sent as hex.
                grid.Rows[0].Cells[0].Value = "FF AA 27 34 00";
                Assert.Single(DataProcessorContext.ReadCmdList);
                Assert.Equal("FF AA 27 34 00", DataProcessorContext.ReadCmdList[0].sendData);
                Assert.True(DataProcessorContext.ReadCmdList[0].sendHex);
            }
            using (FrmSetting form = new FrmSetting())
            {
                form.Show();
                Assert.Equal(5000, Find<NumericUpDown>(form, "autoReadIntervalNumericUpDown").Value);
                // The box holds 5000 while the track bar is expected at 1000, so the two controls
                // don't show the same number.
                Assert.Equal(1000, Find<TrackBar>(form, "autoReadIntervalTrackBar").Value);
                Assert.Equal("FF AA 27 34 00", Find<DataGridView>(form, "dataGridView1").Rows[0].Cells[0].Value);
            }
        }
    }
}
