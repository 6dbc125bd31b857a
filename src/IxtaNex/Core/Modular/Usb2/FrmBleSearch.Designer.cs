namespace Wit.IxtaNex.Core.Modular.Usb2
{
    partial class FrmBleSearch
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmBleSearch));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.btnSearch = new System.Windows.Forms.Button();
            this.btnOneSet = new System.Windows.Forms.Button();
            this.lblStatu = new System.Windows.Forms.Label();
            this.uAdvancedBLE1 = new Wit.IxtaNex.Core.Modular.Usb2.Controls.UAdvancedBLE();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Interval = 300;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // btnSearch
            // 
            resources.ApplyResources(this.btnSearch, "btnSearch");
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // btnOneSet
            // 
            resources.ApplyResources(this.btnOneSet, "btnOneSet");
            this.btnOneSet.Name = "btnOneSet";
            this.btnOneSet.UseVisualStyleBackColor = true;
            this.btnOneSet.Click += new System.EventHandler(this.btnOneSet_Click);
            // 
            // lblStatu
            // 
            this.lblStatu.BackColor = System.Drawing.SystemColors.InactiveBorder;
            resources.ApplyResources(this.lblStatu, "lblStatu");
            this.lblStatu.Name = "lblStatu";
            // 
            // uAdvancedBLE1
            // 
            resources.ApplyResources(this.uAdvancedBLE1, "uAdvancedBLE1");
            this.uAdvancedBLE1.Name = "uAdvancedBLE1";
            // 
            // FrmBleSearch
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.InactiveBorder;
            this.Controls.Add(this.uAdvancedBLE1);
            this.Controls.Add(this.lblStatu);
            this.Controls.Add(this.btnOneSet);
            this.Controls.Add(this.btnSearch);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmBleSearch";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmBleSearch_FormClosed);
            this.Load += new System.EventHandler(this.FrmBleSearch_Load);
            this.Shown += new System.EventHandler(this.FrmBleSearch_Shown);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.Button btnOneSet;
        private System.Windows.Forms.Label lblStatu;
        private Wit.IxtaNex.Core.Modular.Usb2.Controls.UAdvancedBLE uAdvancedBLE1;
    }
}
