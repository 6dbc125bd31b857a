/*
 * Merges numbered recording parts back into single files. On load, each enabled recorder whose
 * name lacks "play" gets a check box tagged with its file extension. LoadMergeFile scans
 * WitApplication.RecordDir for files of the checked extensions named base_N.ext and lists one
 * entry per base with its part count, filling mergeFileInfos in the same order as FileMergeChkList
 * so an item index selects its group. The merge button starts one background thread per checked
 * group; each concatenates its parts into base.ext, counting finished parts under objLock, while
 * progress is shown on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Wit.SDK.Modular.Language.Entity;
using Wit.SDK.Modular.Sensor.Modular.Recorder.Interface;
using Wit.IxtaNex.Core.Context;
using Wit.IxtaNex.Windows;

namespace Wit.IxtaNex.Modular.Recorder.Forms
{
    public partial class FrmFileMerge : Form
    {
        private Dictionary<AbsRecorder, bool> EnabledRecorderDict;//记录当前启用的产品协议。
        public struct MergeFileInfo
        {
            /// <summary>
            /// Format pattern of a group: base name plus {0} before the extension, where {0} takes
            /// "_N" for a part or "" for the output.
            /// </summary>
            public string sFileName { get; set; }
            public int iFileCount { get; set; }
        }
        /// <summary>
        /// Total parts across the checked groups of the current merge; the denominator of the
        /// progress percentage.
        /// </summary>
        private int curMergeFileCount = 0;
        /// <summary>
        /// Parts written so far by all merge threads; incremented under objLock and read on the UI
        /// thread.
        /// </summary>
        private int OverMergeFileCount = 0;
        public List<MergeFileInfo> mergeFileInfos = new List<MergeFileInfo>();
        object objLock = new object();
        private static Lang MergeFailedTips = new Lang { ZHCN = "合并失败：", EN = "Merge failed: " };
        public FrmFileMerge(RecorderViewModel recorderViewModel)
        {
            InitializeComponent();
            EnabledRecorderDict = recorderViewModel.GetEnabledRecorderDict();
        }

        private void FrmFileMerge_Load(object sender, EventArgs e)
        {
            for (int i = 0; i < EnabledRecorderDict.Count; i++)
            {
                // Recorders whose name contains "play" get no check box, so their files are never
                // listed.
                if (EnabledRecorderDict.ElementAt(i).Key.GetName().Contains("play"))
                    continue;

                CheckBox chk = new CheckBox();
                chk.Text = EnabledRecorderDict.ElementAt(i).Key.GetName();
                chk.Name = "chk" + i.ToString();
                // The tag must equal the extension without its leading dot, as LoadMergeFile
                // compares it that way.
                chk.Tag = EnabledRecorderDict.ElementAt(i).Key.FileExtension;
                chk.Checked = true;
                chk.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
                flowLayoutPanel1.Controls.Add(chk);
            }
            LoadMergeFile();
        }
        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            LoadMergeFile();
        }
        /// <summary>
        /// 查找需要合并的文件名。每一组名称出现大于0的累计进行下一步处理。
        /// 车间_20220923110344_1.bin
        /// </summary>
        private void LoadMergeFile()
        {
            FileMergeChkList.Items.Clear();
            mergeFileInfos.Clear();

            List<string> selectExt = new List<string>();
            // Every control in the panel is cast to CheckBox, so only check boxes may be added to
            // it.
            foreach (CheckBox chk in flowLayoutPanel1.Controls)
            {
                if (chk.Checked)
                {
                    selectExt.Add(chk.Tag.ToString());
                }
            }
            if (selectExt.Count == 0)
                return;

            if (Directory.Exists(WitApplication.RecordDir))
            {
                String[] fileNames = Directory.GetFiles(WitApplication.RecordDir);
                Dictionary<string, int> groupFileNames = new Dictionary<string, int>();
                foreach (string fileName in fileNames)
                {
                    if (!selectExt.Contains(Path.GetExtension(fileName).TrimStart('.'))) continue;


                    String fName = Path.GetFileName(fileName);
                    int underscoreIndex = fName.LastIndexOf("_");
                    int dotIndex = fName.LastIndexOf(".");
                    // Names without an underscore, or starting with one, are not grouped.
                    if (underscoreIndex > 0)
                    {
                        // Example: rec_A_3.txt gives num "3" and key rec_A{0}.txt; rec_A_03.txt
                        // and rec_A_0.txt fail the check below.
                        string num = fName.Substring(underscoreIndex + 1, dotIndex - underscoreIndex - 1);
                        // The suffix between the last underscore and the last dot must be a plain
                        // number from 1 with 1 to 9 digits, the part names that the merge probes.
                        if (num.Length > 0 && num.Length < 10 && int.TryParse(num, out int partNumber) && partNumber > 0 && partNumber.ToString() == num)
                        {
                            // The underscore is dropped from the key and restored by the "_" + N
                            // the merge formats in, so the merged output rec_A.txt has no suffix
                            // and is not grouped itself.
                            string newFileName = fName.Substring(0, underscoreIndex) + "{0}" + Path.GetExtension(fileName);
                            if (!groupFileNames.ContainsKey(newFileName))
                            {
                                groupFileNames.Add(newFileName, 1);
                            }
                            else
                            {
                                groupFileNames[newFileName]++;
                            }
                        }
                    }
                }
                // Each group adds one list item and one MergeFileInfo, keeping the two in step by
                // index.
                foreach (string fileName in groupFileNames.Keys.ToArray())
                {
                    FileMergeChkList.Items.Add(fileName.Replace("{0}", "") + ",共有个 " + groupFileNames[fileName] + "文件");
                    mergeFileInfos.Add(new MergeFileInfo() { sFileName = fileName, iFileCount = groupFileNames[fileName] });
                }
            }

            // Setting Checked to the value it already has raises no CheckedChanged, so the handler
            // is also called directly to check every new item.
            chkChoose.Checked = true;
            chkChoose_CheckedChanged(null, null);
        }
        /// <summary>
        /// 分组进行合并
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMerge_Click(object sender, EventArgs e)
        {
            toolStripStatusLabel1.Text = "......";
            toolStripProgressBar1.Value = 0;
            curMergeFileCount = 0;
            OverMergeFileCount = 0;

            // The box only blocks until dismissed; the merge proceeds afterwards either way.
            MessageBox.Show("请确认合并文件是关闭状态。");
            if (FileMergeChkList.Items.Count > 0)
            {
                for (int i = 0; i < FileMergeChkList.Items.Count; i++)
                {
                    if (FileMergeChkList.GetItemChecked(i))
                    {
                        // Threads start while the total is still being summed; their progress
                        // updates are posted with BeginInvoke and run on the UI thread only after
                        // this handler returns, when the total is complete.
                        curMergeFileCount += mergeFileInfos[i].iFileCount;
                        Thread td = new Thread(new ParameterizedThreadStart(MergeFileThread));
                        td.IsBackground = true;
                        td.Start(mergeFileInfos[i]);
                    }
                }

                if (curMergeFileCount > 0)
                {
                    toolStripStatusLabel1.Text = "正在合并......";
                    btnMerge.Enabled = false;
                }
            }
        }

        private void MergeFileThread(object oMergeFile)
        {
            MergeFileInfo mergeFile = (MergeFileInfo)oMergeFile;
            int foundCount = 0;
            int partNumber = 0;
            FileStream fsWrite = null;
            FileStream fs = null;
            // A part that cannot be read, or an output that cannot be written, ends this group's
            // merge with the failure shown; both files are closed.
            try
            {
                // Formatting with "" yields the output name, so rec_A{0}.txt becomes rec_A.txt in
                // RecordDir, replaced if present.
                string newFileName = WitApplication.RecordDir + "\\" + string.Format(mergeFile.sFileName, "");
                if (File.Exists(newFileName))
                {
                    File.Delete(newFileName);
                }

                fsWrite = new FileStream(newFileName, FileMode.Create, FileAccess.Write);

                // Part numbers are probed from 1 upward until as many parts as were counted are
                // found; gaps are skipped, so parts 1, 2 and 5 with a count of 3 take five probes
                // of 10 ms each.
                while (mergeFile.iFileCount > foundCount)
                {
                    partNumber++;
                    string name = string.Format(mergeFile.sFileName, "_" + partNumber.ToString());
                    if (File.Exists(WitApplication.RecordDir + "\\" + name))
                    {
                        foundCount++;
                        fs = new FileStream(WitApplication.RecordDir + "\\" + name, FileMode.Open, FileAccess.Read);
                        byte[] buff = new byte[fs.Length];
                        fs.Read(buff, 0, Convert.ToInt32(fs.Length));
                        int begin = 0;
                        // For text parts after the first, bytes before the first CRLF are dropped
                        // and the CRLF is kept: "time,x\r\n1,2" is written as "\r\n1,2". With no
                        // CRLF the whole part is written; the first part and .bin parts are
                        // written whole. The extension comparison is case-sensitive.
                        if (foundCount > 1 && Path.GetExtension(name) != ".bin")
                        {
                            for (int i = 0; i < buff.Length - 1; i++)
                            {
                                if (buff[i] == 0x0d && buff[i + 1] == 0x0a)
                                {
                                    begin = i;
                                    break;
                                }
                            }
                        }

                        fsWrite.Write(buff, begin, buff.Length - begin);
                        fs.Close();
                        // The lock makes the increments from parallel group threads add up.
                        lock (objLock)
                        {
                            OverMergeFileCount++;
                        }
                        UpdateProgressBar();
                    }
                    Thread.Sleep(10);
                }
                fsWrite.Close();
            }
            catch (Exception ex)
            {
                // Posted to the UI thread because this runs on the merge thread.
                this.BeginInvoke(new MethodInvoker(delegate ()
                {
                    toolStripStatusLabel1.Text = MergeFailedTips.ToString() + ex.Message;
                    btnMerge.Enabled = true;
                }));
            }
            finally
            {
                // After the normal path's Close these calls have no effect; after an exception
                // they release files left open.
                fs?.Close();
                fsWrite?.Close();
            }
        }

        private void UpdateProgressBar()
        {
            // Called from merge threads, so it re-posts itself to the UI thread with BeginInvoke.
            if (statusStrip1.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(delegate (){
	                UpdateProgressBar();
                }));
            }
            else
            {
                if (OverMergeFileCount == curMergeFileCount)
                {
                    toolStripStatusLabel1.Text = "合并完成";
                    toolStripProgressBar1.Value = 100;
                    btnMerge.Enabled = true;
                }
                else
                {
                    // Integer percentage: 3 of 8 parts gives 300 / 8 = 37.
                    toolStripStatusLabel1.Text = "正在合并......" + (OverMergeFileCount * 100 / curMergeFileCount).ToString("f0") + "%";
                    toolStripProgressBar1.Value = OverMergeFileCount * 100 / curMergeFileCount;
                }
            }

        }

        private void chkChoose_CheckedChanged(object sender, EventArgs e)
        {
            // Checked sets every item; unchecked inverts each item, which clears the list when all
            // were checked.
            for (int i = 0; i < FileMergeChkList.Items.Count; i++)
            {
                if (chkChoose.Checked == true)
                    FileMergeChkList.SetItemChecked(i, true);
                else
                {
                    FileMergeChkList.SetItemChecked(i, !FileMergeChkList.GetItemChecked(i));
                }
            }
        }
    }
}
