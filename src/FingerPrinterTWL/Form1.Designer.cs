using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace FingerPrinterTWL
{
    unsafe public partial class Form1 : Form
    {
        private System.Windows.Forms.Label labFile;
        private System.Windows.Forms.Button butFile;
        private System.Windows.Forms.GroupBox gboxFP;
        private System.Windows.Forms.Label labFP;
        private System.Windows.Forms.Label labShorter;
        private System.Windows.Forms.Button butFP;
        private System.Windows.Forms.TextBox tboxExample;
        private System.Windows.Forms.TextBox tboxFP;
        private System.Windows.Forms.GroupBox gboxType;
        private System.Windows.Forms.RadioButton rHex;
        private System.Windows.Forms.RadioButton rString;
        private System.Windows.Forms.TextBox tboxFile;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label1;
        private GroupBox gboxFormat;
        private RadioButton rTad;
        private RadioButton rSrl;

        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        private ROM_Header *rh;

        public Form1()
        {
            InitializeComponent();
            construct();
        }

        //==================================================
        //ファイナライザ
        override protected void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                try
                {
                    this.disposeManaged();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    this.disposeResources();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        //==================================================
        private void disposeManaged()
        {
            this.disposeResources();
        }

        //==================================================
        private void disposeResources()
        {
            this.destruct();
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        //==================================================
        //デザイナ
        private void InitializeComponent()
        {
            this.tboxFile = new System.Windows.Forms.TextBox();
            this.labFile = new System.Windows.Forms.Label();
            this.butFile = new System.Windows.Forms.Button();
            this.gboxFP = new System.Windows.Forms.GroupBox();
            this.gboxFormat = new System.Windows.Forms.GroupBox();
            this.rTad = new System.Windows.Forms.RadioButton();
            this.rSrl = new System.Windows.Forms.RadioButton();
            this.labFP = new System.Windows.Forms.Label();
            this.labShorter = new System.Windows.Forms.Label();
            this.butFP = new System.Windows.Forms.Button();
            this.tboxExample = new System.Windows.Forms.TextBox();
            this.tboxFP = new System.Windows.Forms.TextBox();
            this.gboxType = new System.Windows.Forms.GroupBox();
            this.rHex = new System.Windows.Forms.RadioButton();
            this.rString = new System.Windows.Forms.RadioButton();
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.gboxFP.SuspendLayout();
            this.gboxFormat.SuspendLayout();
            this.gboxType.SuspendLayout();
            this.SuspendLayout();
            // 
            // tboxFile
            // 
            this.tboxFile.Location = new System.Drawing.Point(85, 26);
            this.tboxFile.Name = "tboxFile";
            this.tboxFile.ReadOnly = true;
            this.tboxFile.Size = new System.Drawing.Size(313, 19);
            this.tboxFile.TabIndex = 0;
            // 
            // labFile
            // 
            this.labFile.AutoSize = true;
            this.labFile.Location = new System.Drawing.Point(26, 29);
            this.labFile.Name = "labFile";
            this.labFile.Size = new System.Drawing.Size(53, 12);
            this.labFile.TabIndex = 1;
            this.labFile.Text = "ROM File";
            // 
            // butFile
            // 
            this.butFile.Location = new System.Drawing.Point(404, 24);
            this.butFile.Name = "butFile";
            this.butFile.Size = new System.Drawing.Size(82, 23);
            this.butFile.TabIndex = 2;
            this.butFile.Text = "Open File";
            this.butFile.UseVisualStyleBackColor = true;
            this.butFile.Click += new System.EventHandler(this.butFile_Click);
            // 
            // gboxFP
            // 
            this.gboxFP.Controls.Add(this.gboxFormat);
            this.gboxFP.Controls.Add(this.labFP);
            this.gboxFP.Controls.Add(this.labShorter);
            this.gboxFP.Controls.Add(this.butFP);
            this.gboxFP.Controls.Add(this.tboxExample);
            this.gboxFP.Controls.Add(this.tboxFP);
            this.gboxFP.Controls.Add(this.gboxType);
            this.gboxFP.Location = new System.Drawing.Point(28, 74);
            this.gboxFP.Name = "gboxFP";
            this.gboxFP.Size = new System.Drawing.Size(458, 299);
            this.gboxFP.TabIndex = 3;
            this.gboxFP.TabStop = false;
            // 
            // gboxFormat
            // 
            this.gboxFormat.Controls.Add(this.rTad);
            this.gboxFormat.Controls.Add(this.rSrl);
            this.gboxFormat.Location = new System.Drawing.Point(22, 101);
            this.gboxFormat.Name = "gboxFormat";
            this.gboxFormat.Size = new System.Drawing.Size(161, 76);
            this.gboxFormat.TabIndex = 6;
            this.gboxFormat.TabStop = false;
            this.gboxFormat.Text = "Output Format";
            // 
            // rTad
            // 
            this.rTad.AutoSize = true;
            this.rTad.Location = new System.Drawing.Point(12, 49);
            this.rTad.Name = "rTad";
            this.rTad.Size = new System.Drawing.Size(46, 16);
            this.rTad.TabIndex = 1;
            this.rTad.TabStop = true;
            this.rTad.Text = "TAD";
            this.rTad.UseVisualStyleBackColor = true;
            // 
            // rSrl
            // 
            this.rSrl.AutoSize = true;
            this.rSrl.Checked = true;
            this.rSrl.Location = new System.Drawing.Point(12, 24);
            this.rSrl.Name = "rSrl";
            this.rSrl.Size = new System.Drawing.Size(44, 16);
            this.rSrl.TabIndex = 0;
            this.rSrl.TabStop = true;
            this.rSrl.Text = "SRL";
            this.rSrl.UseVisualStyleBackColor = true;
            // 
            // labFP
            // 
            this.labFP.AutoSize = true;
            this.labFP.Location = new System.Drawing.Point(20, 191);
            this.labFP.Name = "labFP";
            this.labFP.Size = new System.Drawing.Size(60, 12);
            this.labFP.TabIndex = 5;
            this.labFP.Text = "Fingerprint";
            // 
            // labShorter
            // 
            this.labShorter.AutoSize = true;
            this.labShorter.Location = new System.Drawing.Point(320, 245);
            this.labShorter.Name = "labShorter";
            this.labShorter.Size = new System.Drawing.Size(124, 12);
            this.labShorter.TabIndex = 4;
            this.labShorter.Text = "(Shorter than 32 bytes)";
            // 
            // butFP
            // 
            this.butFP.Location = new System.Drawing.Point(144, 267);
            this.butFP.Name = "butFP";
            this.butFP.Size = new System.Drawing.Size(150, 23);
            this.butFP.TabIndex = 3;
            this.butFP.Text = "Register Fingerprint";
            this.butFP.UseVisualStyleBackColor = true;
            this.butFP.Click += new System.EventHandler(this.butFP_Click);
            // 
            // tboxExample
            // 
            this.tboxExample.BackColor = System.Drawing.SystemColors.Info;
            this.tboxExample.Location = new System.Drawing.Point(201, 18);
            this.tboxExample.Multiline = true;
            this.tboxExample.Name = "tboxExample";
            this.tboxExample.ReadOnly = true;
            this.tboxExample.Size = new System.Drawing.Size(243, 159);
            this.tboxExample.TabIndex = 2;
            // 
            // tboxFP
            // 
            this.tboxFP.Location = new System.Drawing.Point(22, 206);
            this.tboxFP.Multiline = true;
            this.tboxFP.Name = "tboxFP";
            this.tboxFP.Size = new System.Drawing.Size(422, 36);
            this.tboxFP.TabIndex = 1;
            // 
            // gboxType
            // 
            this.gboxType.Controls.Add(this.rHex);
            this.gboxType.Controls.Add(this.rString);
            this.gboxType.Location = new System.Drawing.Point(22, 18);
            this.gboxType.Name = "gboxType";
            this.gboxType.Size = new System.Drawing.Size(161, 77);
            this.gboxType.TabIndex = 0;
            this.gboxType.TabStop = false;
            this.gboxType.Text = "Input Type";
            // 
            // rHex
            // 
            this.rHex.AutoSize = true;
            this.rHex.Location = new System.Drawing.Point(12, 49);
            this.rHex.Name = "rHex";
            this.rHex.Size = new System.Drawing.Size(137, 16);
            this.rHex.TabIndex = 1;
            this.rHex.TabStop = true;
            this.rHex.Text = "Hexadecimal Numbers";
            this.rHex.UseVisualStyleBackColor = true;
            // 
            // rString
            // 
            this.rString.AutoSize = true;
            this.rString.Checked = true;
            this.rString.Location = new System.Drawing.Point(12, 23);
            this.rString.Name = "rString";
            this.rString.Size = new System.Drawing.Size(112, 16);
            this.rString.TabIndex = 0;
            this.rString.TabStop = true;
            this.rString.Text = "ASCII Charactors";
            this.rString.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(328, 392);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(158, 23);
            this.button1.TabIndex = 4;
            this.button1.Text = "About This Application";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(138, 50);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(260, 12);
            this.label1.TabIndex = 5;
            this.label1.Text = "Supported ROM type: TWL application (SRL/TAD)";
            // 
            // Form1
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(512, 427);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.gboxFP);
            this.Controls.Add(this.butFile);
            this.Controls.Add(this.labFile);
            this.Controls.Add(this.tboxFile);
            this.Name = "Form1";
            this.Text = "TWL Fingerprinter";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Form1_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Form1_DragEnter);
            this.gboxFP.ResumeLayout(false);
            this.gboxFP.PerformLayout();
            this.gboxFormat.ResumeLayout(false);
            this.gboxFormat.PerformLayout();
            this.gboxType.ResumeLayout(false);
            this.gboxType.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        //==================================================
        //２次初期化
        unsafe private void construct()
        {
            String exampleStr = null;
            //Global
            rh = (ROM_Header *)Module1.@new(16384);
            Module1.memset(rh, 0, 16384);

            prevDir = null;

            exampleStr += "Input Example";
            exampleStr += "\r\n";
            exampleStr += "\r\n";
            exampleStr += "(1)String of ASCII Charactors";
            exampleStr += "\r\n";
            exampleStr += "  *AB  CD";
            exampleStr += "\r\n";
            exampleStr += "  => register \"4142204344\" (\'A\' \'B\' \'  \' \'C\' \'D\')";
            exampleStr += "\r\n";
            exampleStr += "\r\n";
            exampleStr += "(2)Hexadecimal Numbers";
            exampleStr += "\r\n";
            exampleStr += "  *5A6B78014A235A";
            exampleStr += "\r\n";
            exampleStr += "  *5a6b78014a235a";
            exampleStr += "\r\n";
            exampleStr += "  *5A 6B 78 01 4A 23 5A";
            exampleStr += "\r\n";
            exampleStr += "  => register \"5A6B78014A235A\"";
            tboxExample.Text = exampleStr;
        }

        //==================================================
        //２次破棄
        unsafe private void destruct()
        {
            if (rh != null) Module1.delete(rh);
            rh = null;
        }

        //==================================================
        private Boolean isFingerprint()
        {
            int i;
            for (i = 0; i < 32; i++)
            {
                if (*((Byte *)rh + 352 + i) != 0)
                    return true;
            }

            return false;
        }

        //==================================================
        private void commonOpenRom(String srcpath)
        {
            FormCheck cb = null;
            
            srlbin = Module1.ReadRom(srcpath);

            Module1.memset(rh, 0, 16384);
            Module1.ExtractRomHeader(srlbin, rh);

            //認証コードを検索する
            Module1.AuthenticateRomHeader(rh);

            //既にfingerprintが登録されていればダイアログポップアップ
            if (isFingerprint())
            {
                cb = new FormCheck();
                cb.displayFingerprint((Byte*)rh + 352);
                cb.Show();
            }
        }

        //==================================================
        private void commonSaveRom(String dstpath)
        {
            String toolDir, makeTadPath, srcpath;

            toolDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            if (!toolDir.EndsWith("\\"))
                toolDir = toolDir + "\\";
            makeTadPath = toolDir + "maketad.exe";

            //Getting source file
            srcpath = tboxFile.Text;
            if(srcpath==null)
                throw new Exception("The input ROM file has not read yet.");

            fingerprintRomHeader();

            //ROM DataからSRLへ。TADならmaketadに渡す
            Module1.OverwriteRomHeader(srlbin, rh);

            if (rTad.Checked)
            {
                Module1.WriteTad(makeTadPath, srlbin, dstpath);
            }
            else
            {
                Module1.WriteBin(dstpath, srlbin);
            }
        }

        //==================================================
        //ファイルを開くボタンが押された
        private void procOpenRomButton()
        {
            String srcpath;

            try
            {
                //Openダイアログ表示
                srcpath = Module1.OpenFileUsingDialog(prevDir, "rom format (*.srl;*.tad)|*.srl;*.tad|All files (*.*)|*.*");
                if (srcpath == null) return;

                //ファイル読み込み
                commonOpenRom(srcpath);

                tboxFile.Text = srcpath;
                tboxFile.SelectionStart = srcpath.Length;
                rSrl.Checked = true;
                rTad.Checked = false;

                //最後にファイルを開いたディレクトリ保持
                prevDir = Path.GetDirectoryName(srcpath);
            }
            catch (Exception e)
            {
                tboxFile.Text = "";
                errMsg(e.Message);
            }
        }

        //==================================================
        //指紋を登録ボタンが押された
        unsafe private void procSaveRomButton()
        {
            String dstpath;
            String filter = null;
            String defExt = null;
            String defName = null;
            String srcpath;

            try
            {
                srcpath = tboxFile.Text;
 
                if (string.IsNullOrEmpty(srcpath))
                    throw new Exception("The input ROM file has not read yet.");

                if (rTad.Checked && (((*(int*)((Byte*)rh + 564)) & 4) == 0))
                    throw new Exception("Cannot make TAD file from the software intended for Game Card.");

                //Saveダイアログ表示
                if (rTad.Checked)
                {
                    filter = "rom format (*.tad)|*.tad|All files (*.*)|*.*";
                    defExt = ".tad";
                }
                else
                {
                    filter = "rom format (*.srl)|*.srl|All files (*.*)|*.*";
                    defExt = ".srl";
                }
                defName = Path.GetFileNameWithoutExtension(srcpath) + ".fp" + defExt;
                dstpath = Module1.SaveFileUsingDialog(prevDir, defName, filter, defExt);
                if (dstpath == null) return;

                //ファイル保存
                commonSaveRom(dstpath);

                //最後にファイルを開いたディレクトリ保持
                prevDir = Path.GetDirectoryName(dstpath);

                sucMsg("Succeed to fingerprint.\n\n{0}", dstpath);
            }
            catch (Exception e)
            {
                errMsg(e.Message);
            }
        }

        //==================================================
        //ドラッグ＆ドロップ
        private void procDragDrop(String rompath)
        {
            try
            {
                //ファイル読み込み
                commonOpenRom(rompath);

                tboxFile.Text = rompath;
                tboxFile.SelectionStart = rompath.Length;
                rSrl.Checked = true;
                rTad.Checked = false;

                //最後にファイルを開いたディレクトリ保持
                prevDir = Path.GetDirectoryName(rompath);
            }
            catch (Exception e)
            {
                tboxFile.Text = "";
                errMsg(e.Message);
            }
        }

        //==================================================
        //Aboutが押された
        private void procAboutButton()
        {
            FormAbout about = null;

            try
            {
                about = new FormAbout();
                about.Show();
            }
            catch (Exception e)
            {
                errMsg(e.Message);
            }
        }

        //==================================================
        private void sucMsg(String fmt, params String[] args)
        {
            String msg = String.Format(fmt, args);
            System.Windows.Forms.MessageBox.Show(msg, "SUCCESS", System.Windows.Forms.MessageBoxButtons.OK);
        }

        //==================================================
        private void errMsg(String fmt, params String[] args)
        {
            String msg = null;
            if (args == null || args.Length == 0)
                msg = fmt;
            else
                msg = String.Format(fmt, args);
            System.Windows.Forms.MessageBox.Show(msg, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }

        //==================================================
        //ファイルオープンボタン
        private void butFile_Click(object sender, EventArgs e)
        {
            procOpenRomButton();
        }

        private void butFP_Click(object sender, EventArgs e)
        {
            procSaveRomButton();
        }

        private void Form1_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.All;
        }

        private void Form1_DragDrop(object sender, DragEventArgs e)
        {
            String rompath;
            string[] fileList = null;

            fileList = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            rompath = fileList[0];
            procDragDrop(rompath);
        }

        //==================================================
        //バージョンボタン

        private void button1_Click(object sender, EventArgs e)
        {
            procAboutButton();
        }
    }
}
