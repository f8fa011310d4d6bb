namespace uarm.Oper
{
    partial class OperForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperForm));
            this.lCheckStatus = new System.Windows.Forms.Label();
            this.tt1 = new System.Windows.Forms.ToolTip(this.components);
            this.bAbout = new System.Windows.Forms.Button();
            this.bRestart = new System.Windows.Forms.Button();
            this.bGate = new System.Windows.Forms.Button();
            this.bLog = new System.Windows.Forms.Button();
            this.bExit = new System.Windows.Forms.Button();
            this.t1 = new System.Windows.Forms.Timer(this.components);
            this.tbGatePrm = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lCheckStatus
            // 
            this.lCheckStatus.AutoSize = true;
            this.lCheckStatus.Location = new System.Drawing.Point(8, 45);
            this.lCheckStatus.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lCheckStatus.Name = "lCheckStatus";
            this.lCheckStatus.Size = new System.Drawing.Size(0, 13);
            this.lCheckStatus.TabIndex = 5;
            // 
            // bAbout
            // 
            this.bAbout.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bAbout.Image = global::uarm.Oper.Properties.Resources.info;
            this.bAbout.Location = new System.Drawing.Point(64, 4);
            this.bAbout.Margin = new System.Windows.Forms.Padding(2);
            this.bAbout.Name = "bAbout";
            this.bAbout.Size = new System.Drawing.Size(26, 24);
            this.bAbout.TabIndex = 7;
            this.tt1.SetToolTip(this.bAbout, "О программе");
            this.bAbout.UseVisualStyleBackColor = true;
            this.bAbout.Click += new System.EventHandler(this.bAbout_Click);
            // 
            // bRestart
            // 
            this.bRestart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bRestart.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bRestart.Image = ((System.Drawing.Image)(resources.GetObject("bRestart.Image")));
            this.bRestart.Location = new System.Drawing.Point(230, 4);
            this.bRestart.Margin = new System.Windows.Forms.Padding(2);
            this.bRestart.Name = "bRestart";
            this.bRestart.Size = new System.Drawing.Size(26, 24);
            this.bRestart.TabIndex = 3;
            this.tt1.SetToolTip(this.bRestart, "Перезапуск шлюза");
            this.bRestart.UseVisualStyleBackColor = true;
            this.bRestart.Click += new System.EventHandler(this.bRestart_Click);
            // 
            // bGate
            // 
            this.bGate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bGate.Image = ((System.Drawing.Image)(resources.GetObject("bGate.Image")));
            this.bGate.Location = new System.Drawing.Point(34, 4);
            this.bGate.Margin = new System.Windows.Forms.Padding(2);
            this.bGate.Name = "bGate";
            this.bGate.Size = new System.Drawing.Size(26, 24);
            this.bGate.TabIndex = 2;
            this.tt1.SetToolTip(this.bGate, "Шлюз");
            this.bGate.UseVisualStyleBackColor = true;
            this.bGate.Click += new System.EventHandler(this.bGate_Click);
            // 
            // bLog
            // 
            this.bLog.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bLog.Image = global::uarm.Oper.Properties.Resources.log24;
            this.bLog.Location = new System.Drawing.Point(4, 4);
            this.bLog.Margin = new System.Windows.Forms.Padding(2);
            this.bLog.Name = "bLog";
            this.bLog.Size = new System.Drawing.Size(26, 24);
            this.bLog.TabIndex = 1;
            this.tt1.SetToolTip(this.bLog, "Протокол выполненных операций");
            this.bLog.UseVisualStyleBackColor = true;
            this.bLog.Click += new System.EventHandler(this.bLog_Click);
            // 
            // bExit
            // 
            this.bExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bExit.Image = ((System.Drawing.Image)(resources.GetObject("bExit.Image")));
            this.bExit.Location = new System.Drawing.Point(260, 4);
            this.bExit.Margin = new System.Windows.Forms.Padding(2);
            this.bExit.Name = "bExit";
            this.bExit.Size = new System.Drawing.Size(26, 24);
            this.bExit.TabIndex = 0;
            this.tt1.SetToolTip(this.bExit, "Выход");
            this.bExit.UseVisualStyleBackColor = true;
            this.bExit.Click += new System.EventHandler(this.bExit_Click);
            // 
            // t1
            // 
            this.t1.Tick += new System.EventHandler(this.t1_Tick);
            // 
            // tbGatePrm
            // 
            this.tbGatePrm.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbGatePrm.Location = new System.Drawing.Point(4, 37);
            this.tbGatePrm.Margin = new System.Windows.Forms.Padding(2);
            this.tbGatePrm.Multiline = true;
            this.tbGatePrm.Name = "tbGatePrm";
            this.tbGatePrm.ReadOnly = true;
            this.tbGatePrm.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbGatePrm.Size = new System.Drawing.Size(282, 184);
            this.tbGatePrm.TabIndex = 6;
            // 
            // OperForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(290, 225);
            this.Controls.Add(this.bAbout);
            this.Controls.Add(this.tbGatePrm);
            this.Controls.Add(this.lCheckStatus);
            this.Controls.Add(this.bRestart);
            this.Controls.Add(this.bGate);
            this.Controls.Add(this.bLog);
            this.Controls.Add(this.bExit);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "OperForm";
            this.Text = "КБР-Н. Оператор.";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.operForm_FormClosing);
            this.Load += new System.EventHandler(this.operForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button bExit;
        private System.Windows.Forms.Button bLog;
        private System.Windows.Forms.Button bGate;
        private System.Windows.Forms.Button bRestart;
        private System.Windows.Forms.ToolTip tt1;
        private System.Windows.Forms.Label lCheckStatus;
        private System.Windows.Forms.Timer t1;
        private System.Windows.Forms.TextBox tbGatePrm;
        private System.Windows.Forms.Button bAbout;
    }
}
