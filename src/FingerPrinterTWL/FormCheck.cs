/*
 * Shows a fingerprint already found in a ROM header in two read-only boxes, once as characters and
 * once as hex; Form1 passes it a pointer to header offset 352 when any of the 32 bytes there is
 * nonzero.
 */
using System;
using System.Windows.Forms;

namespace FingerPrinterTWL
{
    public partial class FormCheck : Form
    {
        public FormCheck()
        {
            InitializeComponent();
        }

        public void displayFingerprint(Byte[] fingerprint)
        {
            tboxAscii.Text = Module1.TransBytesToString(fingerprint);
            tboxHex.Text = Module1.TransBytesToHexString(fingerprint);
            // Puts the caret at the start so the beginning of each text is in view.
            tboxAscii.SelectionStart = 0;
            tboxHex.SelectionStart = 0;
            return;
        }

        public unsafe void displayFingerprint(Byte *fingerprint)
        {
            // Copies exactly 32 bytes into a managed array, so the pointer must reach 32 readable
            // bytes.
            int i;
            Byte[] FP = new Byte[32];
            for (i = 0; i < 32; i++)
            {
                FP[i] = *(fingerprint + i);
            }

            displayFingerprint(FP);
            return;
        }

        private void butOK_Click(object sender, EventArgs e)
        {
            this.Close();
            return;
        }
    }
}
