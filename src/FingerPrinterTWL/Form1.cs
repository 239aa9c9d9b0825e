/*
 * Holds the state shared by the form's open and save paths: prevDir seeds the file dialogs, and
 * srlbin keeps the ROM bytes that commonOpenRom reads and commonSaveRom rewrites.
 */
using System;
using System.Windows.Forms;

namespace FingerPrinterTWL
{
    unsafe public partial class Form1 : Form
    {
        //==================================================
        //前回ディレクトリ保持
        string prevDir = null;

        //==================================================
        //読み込んだROMデータ
        Byte[] srlbin = null;

        //==================================================
        //入力した指紋をヘッダに書き込み、署名し直す
        private void fingerprintRomHeader()
        {
            Byte[] fp;
            // Hex mode parses the text as hexadecimal digits, and otherwise the characters
            // themselves are converted; both calls pass 32 as the size.
            if (rHex.Checked)
                fp = Module1.TransHexStringToBytes(tboxFP.Text, 32);
            else
                fp = Module1.TransStringToBytes(tboxFP.Text, 32);
            // Changes only rh; commonSaveRom then copies rh into srlbin through
            // OverwriteRomHeader.
            Module1.RegisterFingerprint(rh, fp);
        }
    }
}
