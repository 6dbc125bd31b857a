/*
 * Edits two settings held in DataProcessorContext: the auto-read interval, kept in step between a
 * track bar and a number box, and the list of read commands shown as grid rows. Each edit is
 * written back at once, and after loading the grid's rows are rebuilt into a new command list on
 * every content click or value change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Wit.SDK.Modular.Language.Entity;
using Wit.SDK.Modular.Sensor.Device.Entity;
using Wit.SDK.Modular.Sensor.Modular.DataProcessor.Context;
using Wit.IxtaNex.Core.Context;

namespace Wit.IxtaNex.Core.Modular.SoftConfig
{
    public partial class FrmSetting : Form
    {
        public FrmSetting()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// The track bar stops at 1000 while this box goes up to 10000. So the bar stays at its
        /// maximum for any larger value.
        /// </summary>
        private void autoReadIntervalNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Setting the track bar from code does not raise Scroll, so these two handlers do not
            // call each other in a loop.
            DataProcessorContext.AutoReadInterval = (int)autoReadIntervalNumericUpDown.Value;
            autoReadIntervalTrackBar.Value = Math.Min((int)autoReadIntervalNumericUpDown.Value, autoReadIntervalTrackBar.Maximum);
        }
        private void autoReadIntervalTrackBar_Scroll(object sender, EventArgs e)
        {
            DataProcessorContext.AutoReadInterval = autoReadIntervalTrackBar.Value;
            // Setting the box raises ValueChanged, which stores the same interval again and sets
            // the bar to the same value.
            autoReadIntervalNumericUpDown.Value = autoReadIntervalTrackBar.Value;
        }

        private void resetAutoReadIntervalbutton_Click(object sender, EventArgs e)
        {
            this.autoReadIntervalTrackBar.Value = DataProcessorContext.DefaultAutoReadInterval;
            this.autoReadIntervalNumericUpDown.Value = DataProcessorContext.DefaultAutoReadInterval;
            DataProcessorContext.AutoReadInterval = DataProcessorContext.DefaultAutoReadInterval;
        }

        Lang deleteTips = new Lang() { ZHCN = "删除", EN = "delete" };
        private void FrmSetting_Load(object sender, EventArgs e)
        {
            autoReadIntervalTrackBar.Value = Math.Min(DataProcessorContext.AutoReadInterval, autoReadIntervalTrackBar.Maximum);
            // Setting the box here raises ValueChanged, which writes the same interval back to the
            // context.
            autoReadIntervalNumericUpDown.Value = DataProcessorContext.AutoReadInterval;

            Delete.Text = deleteTips.ToString();

            for (int i = 0; i < DataProcessorContext.ReadCmdList.Count; i++)
            {
                // Rows.Add returns the new row's index. While the grid starts with only its empty
                // new-row line, that index equals i, so row i gets command i.
                i = dataGridView1.Rows.Add();
                dataGridView1.Rows[i].Cells[0].Value = DataProcessorContext.ReadCmdList[i].sendData;
                dataGridView1.Rows[i].Cells[1].Value = DataProcessorContext.ReadCmdList[i].sendHex;
                dataGridView1.Rows[i].Cells[2].Value = DataProcessorContext.ReadCmdList[i].sendNewLine;
            }
            // Loading stays true until after this pause, so value changes raised while the rows
            // are filled do not rebuild the command list.
            System.Threading.Thread.Sleep(1000);
            Loading = false;
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
         
            int i = dataGridView1.CurrentRow.Index;

            if (dataGridView1.CurrentCell.Value != null)
            {
                // The last row is the grid's empty new-row line and has nothing to delete; a click
                // on the delete button of any other row removes that row.
                if ((i < (dataGridView1.Rows.Count - 1))
                    && (dataGridView1.CurrentCell.Value.ToString() == deleteTips.ToString()))
                {
                    dataGridView1.Rows.RemoveAt(i);
                }
            }
            // Runs for every content click, check boxes included, whose new state is read through
            // EditedFormattedValue before it is committed.
            SetCmdList();
        }
        bool Loading = true;
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (Loading)
                return;
            SetCmdList();
        }

        /// <summary>
        /// 2022-5-9，设置查询指令数据
        /// </summary>
        private void SetCmdList()
        {
            List<CmdBean> list = new List<CmdBean>();
            // Stops before the last row, the grid's empty new-row line.
            for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
            {
                DataGridViewRow row = dataGridView1.Rows[i];
                try
                {
                    // A row with no command text throws on ToString, and the catch leaves it out
                    // of the saved list.
                    string data = row.Cells[0].Value.ToString();
                    bool hex = (bool)row.Cells[1].EditedFormattedValue;
                    bool newLine = (bool)row.Cells[2].EditedFormattedValue;
                    if (data == null)
                        data = "";
                    CmdBean cmdBean = new CmdBean() { sendData = data, sendHex = hex, sendNewLine = newLine };
                    list.Add(cmdBean);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.Message);
                }
            }
            // Replaces the whole list with a new one, so deleted rows drop out of the context.
            DataProcessorContext.ReadCmdList = list;
        }
    }
}
