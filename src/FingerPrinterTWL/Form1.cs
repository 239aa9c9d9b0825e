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
    }
}
