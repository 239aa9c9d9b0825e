/*
 * A small dialog that shows the application's product name and version in two labels and closes
 * itself when its OK button is clicked.
 */
using System;
using System.Windows.Forms;

namespace FingerPrinterTWL
{
    public partial class FormAbout : Form
    {
        private System.Windows.Forms.Label labName;
        private System.Windows.Forms.Label labVersion;
        private System.Windows.Forms.Button butOK;

        public FormAbout()
        {
            InitializeComponent();
            // The labels only exist after InitializeComponent, so their text must be set after
            // that call.
            labName.Text = Application.ProductName;
            labVersion.Text = "Version " + Application.ProductVersion;
        }

        private void InitializeComponent()
        {
            this.labName = new System.Windows.Forms.Label();
            this.labVersion = new System.Windows.Forms.Label();
            this.butOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labName
            // 
            this.labName.AutoSize = true;
            this.labName.Location = new System.Drawing.Point(21, 27);
            this.labName.Name = "labName";
            this.labName.TabIndex = 0;
            // 
            // labVersion
            // 
            this.labVersion.AutoSize = true;
            this.labVersion.Location = new System.Drawing.Point(21, 51);
            this.labVersion.Name = "labVersion";
            this.labVersion.TabIndex = 1;
            // 
            // butOK
            // 
            this.butOK.Location = new System.Drawing.Point(110, 86);
            this.butOK.Name = "butOK";
            this.butOK.Size = new System.Drawing.Size(75, 23);
            this.butOK.TabIndex = 2;
            this.butOK.Text = "OK";
            this.butOK.UseVisualStyleBackColor = true;
            this.butOK.Click += new System.EventHandler(this.butOK_Click);
            // 
            // FormAbout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(296, 126);
            this.Controls.Add(this.butOK);
            this.Controls.Add(this.labVersion);
            this.Controls.Add(this.labName);
            this.Name = "FormAbout";
            this.Text = "About This Application";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void butOK_Click(object sender, EventArgs e)
        {
            this.Close();
            return;
        }
    }
}
