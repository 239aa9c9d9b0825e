using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FingerPrinterTWL
{
    partial class FormCheck : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labMsg;
        private System.Windows.Forms.Label labWarning;
        private System.Windows.Forms.Label labAscii;
        private System.Windows.Forms.Label labHex;
        private System.Windows.Forms.TextBox tboxAscii;
        private System.Windows.Forms.TextBox tboxHex;
        private System.Windows.Forms.Button butOK;

        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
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
            this.labMsg = new System.Windows.Forms.Label();
            this.labWarning = new System.Windows.Forms.Label();
            this.labAscii = new System.Windows.Forms.Label();
            this.labHex = new System.Windows.Forms.Label();
            this.tboxAscii = new System.Windows.Forms.TextBox();
            this.tboxHex = new System.Windows.Forms.TextBox();
            this.butOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labMsg
            // 
            this.labMsg.AutoSize = true;
            this.labMsg.Location = new System.Drawing.Point(21, 27);
            this.labMsg.Name = "labMsg";
            this.labMsg.Size = new System.Drawing.Size(290, 12);
            this.labMsg.TabIndex = 0;
            this.labMsg.Text = "The fingerprint has been registered in the ROM already.";
            // 
            // labWarning
            // 
            this.labWarning.AutoSize = true;
            this.labWarning.Location = new System.Drawing.Point(21, 47);
            this.labWarning.Name = "labWarning";
            this.labWarning.Size = new System.Drawing.Size(261, 12);
            this.labWarning.TabIndex = 1;
            this.labWarning.Text = "You can replace it with new one by re-registering.";
            // 
            // labAscii
            // 
            this.labAscii.AutoSize = true;
            this.labAscii.Location = new System.Drawing.Point(21, 96);
            this.labAscii.Name = "labAscii";
            this.labAscii.Size = new System.Drawing.Size(94, 12);
            this.labAscii.TabIndex = 2;
            this.labAscii.Text = "ASCII Characters";
            // 
            // labHex
            // 
            this.labHex.AutoSize = true;
            this.labHex.Location = new System.Drawing.Point(21, 167);
            this.labHex.Name = "labHex";
            this.labHex.Size = new System.Drawing.Size(119, 12);
            this.labHex.TabIndex = 3;
            this.labHex.Text = "Hexadecimal Numbers";
            // 
            // tboxAscii
            // 
            this.tboxAscii.Location = new System.Drawing.Point(23, 111);
            this.tboxAscii.Multiline = true;
            this.tboxAscii.Name = "tboxAscii";
            this.tboxAscii.ReadOnly = true;
            this.tboxAscii.Size = new System.Drawing.Size(288, 37);
            this.tboxAscii.TabIndex = 4;
            // 
            // tboxHex
            // 
            this.tboxHex.Location = new System.Drawing.Point(23, 182);
            this.tboxHex.Multiline = true;
            this.tboxHex.Name = "tboxHex";
            this.tboxHex.ReadOnly = true;
            this.tboxHex.Size = new System.Drawing.Size(288, 37);
            this.tboxHex.TabIndex = 5;
            // 
            // butOK
            // 
            this.butOK.Location = new System.Drawing.Point(172, 257);
            this.butOK.Name = "butOK";
            this.butOK.Size = new System.Drawing.Size(75, 23);
            this.butOK.TabIndex = 6;
            this.butOK.Text = "OK";
            this.butOK.UseVisualStyleBackColor = true;
            this.butOK.Click += new System.EventHandler(this.butOK_Click);
            // 
            // FormCheck
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(418, 296);
            this.Controls.Add(this.butOK);
            this.Controls.Add(this.tboxHex);
            this.Controls.Add(this.tboxAscii);
            this.Controls.Add(this.labHex);
            this.Controls.Add(this.labAscii);
            this.Controls.Add(this.labWarning);
            this.Controls.Add(this.labMsg);
            this.Name = "FormCheck";
            this.Text = "Fingerprint Checker";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
