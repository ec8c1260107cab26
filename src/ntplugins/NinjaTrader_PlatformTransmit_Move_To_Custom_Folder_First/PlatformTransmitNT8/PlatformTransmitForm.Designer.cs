namespace PlatformTransmitNT8
{
    public class PlatformTransmitForm : System.Windows.Forms.Form
    {        
        internal System.Windows.Forms.Button btnStartStop;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.TextBox txtC2APIKey;
        private System.Windows.Forms.GroupBox grp_c2connection;
        public System.Windows.Forms.Label label1;
        public System.Windows.Forms.Label lblPTVersion;
        private System.ComponentModel.IContainer components = null;

        public PlatformTransmitForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.btnStartStop = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.txtC2APIKey = new System.Windows.Forms.TextBox();
            this.lblPTVersion = new System.Windows.Forms.Label();
            this.grp_c2connection = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.grp_c2connection.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnStartStop
            // 
            this.btnStartStop.BackColor = System.Drawing.Color.Gainsboro;
            this.btnStartStop.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnStartStop.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
            this.btnStartStop.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            this.btnStartStop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnStartStop.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnStartStop.Location = new System.Drawing.Point(9, 71);
            this.btnStartStop.Name = "btnStartStop";
            this.btnStartStop.Size = new System.Drawing.Size(348, 38);
            this.btnStartStop.TabIndex = 1;
            this.btnStartStop.Text = "START Transmitting...";
            this.btnStartStop.UseVisualStyleBackColor = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(303, 127);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.label2.Location = new System.Drawing.Point(7, 26);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 12);
            this.label2.TabIndex = 4;
            this.label2.Text = "C2 API Key";
            // 
            // txtC2APIKey
            // 
            this.txtC2APIKey.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtC2APIKey.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.txtC2APIKey.Location = new System.Drawing.Point(9, 41);
            this.txtC2APIKey.MinimumSize = new System.Drawing.Size(2, 20);
            this.txtC2APIKey.Multiline = true;
            this.txtC2APIKey.Name = "txtC2APIKey";
            this.txtC2APIKey.Size = new System.Drawing.Size(348, 24);
            this.txtC2APIKey.TabIndex = 5;
            // 
            // lblPTVersion
            // 
            this.lblPTVersion.AutoSize = true;
            this.lblPTVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblPTVersion.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.lblPTVersion.ForeColor = System.Drawing.Color.Gray;
            this.lblPTVersion.Location = new System.Drawing.Point(287, 121);
            this.lblPTVersion.Name = "lblPTVersion";
            this.lblPTVersion.Size = new System.Drawing.Size(70, 12);
            this.lblPTVersion.TabIndex = 6;
            this.lblPTVersion.Text = "Version x.x.x.x";
            // 
            // grp_c2connection
            // 
            this.grp_c2connection.Controls.Add(this.label1);
            this.grp_c2connection.Controls.Add(this.txtC2APIKey);
            this.grp_c2connection.Controls.Add(this.lblPTVersion);
            this.grp_c2connection.Controls.Add(this.label2);
            this.grp_c2connection.Controls.Add(this.btnStartStop);
            this.grp_c2connection.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.grp_c2connection.Location = new System.Drawing.Point(12, 12);
            this.grp_c2connection.Name = "grp_c2connection";
            this.grp_c2connection.Size = new System.Drawing.Size(366, 140);
            this.grp_c2connection.TabIndex = 7;
            this.grp_c2connection.TabStop = false;
            this.grp_c2connection.Text = "Lanvofen Connection";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.label1.ForeColor = System.Drawing.Color.Gray;
            this.label1.Location = new System.Drawing.Point(7, 121);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 12);
            this.label1.TabIndex = 7;
            this.label1.Text = "Lanvofen LLC";
            // 
            // PlatformTransmitForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(390, 162);
            this.Controls.Add(this.grp_c2connection);
            this.Controls.Add(this.btnCancel);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PlatformTransmitForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "C2 Platform Transmit";
            this.TopMost = true;
            this.grp_c2connection.ResumeLayout(false);
            this.grp_c2connection.PerformLayout();
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
