/*
 * Drives the main form through its private handlers on a UI thread. The tests show that a dropped
 * SRL displays its path and its registered fingerprint, that saving writes the fingerprint into a
 * signed copy, and that a changed header or malformed hex is refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FingerPrinterTWL;
using Xunit;

public class WindowTests : InTempDir
{
    [Fact]
    public void DroppedSrlShowsItsPathAndTheRegisteredFingerprint()
    {
        string src = Rom.Write(dir, "in.srl", Rom.MakeSigned("HELLO"));
        Rom.OnUiThread(() =>
        {
            using (Form1 form = new Form1())
            {
                Rom.Call(form, "procDragDrop", src);
                Assert.Equal(src, Rom.Field<TextBox>(form, "tboxFile").Text);
                FormCheck check = Application.OpenForms.OfType<FormCheck>().Single();
                Assert.Equal("HELLO", Rom.Field<TextBox>(check, "tboxAscii").Text);
                // The hex view lists the bytes of HELLO, 48 45 4C 4C 4F, followed by a zero byte.
                Assert.StartsWith("48 45 4C 4C 4F 00 ", Rom.Field<TextBox>(check, "tboxHex").Text);
                // Calling the OK handler directly must close the dialog, leaving no FormCheck
                // open.
                Rom.Call(check, "butOK_Click", null, EventArgs.Empty);
                Assert.Empty(Application.OpenForms.OfType<FormCheck>());
            }
        });
    }

    [Theory]
    [InlineData(false, "AB CD", new byte[] { 0x41, 0x42, 0x20, 0x43, 0x44 })]
    [InlineData(true, "5a6B 78", new byte[] { 0x5A, 0x6B, 0x78 })]
    public void RegisterFingerprintWritesASignedSrl(bool hex, string input, byte[] expected)
    {
        byte[] srl = Rom.MakeSigned();
        string src = Rom.Write(dir, "in.srl", srl), dst = Path.Combine(dir, "in.fp.srl");
        Rom.OnUiThread(() =>
        {
            using (Form1 form = new Form1())
            {
                Rom.Call(form, "procDragDrop", src);
                Rom.Field<TextBox>(form, "tboxFP").Text = input;
                Rom.Field<RadioButton>(form, "rHex").Checked = hex;
                Rom.Call(form, "commonSaveRom", dst);
            }
        });
        Rom.AssertFingerprinted(srl, File.ReadAllBytes(dst), Rom.Bytes32(expected));
    }

    [Fact]
    public void AlteredHeaderAndMalformedHexAreRefused()
    {
        byte[] srl = Rom.MakeSigned();
        string src = Rom.Write(dir, "in.srl", srl), dst = Path.Combine(dir, "in.fp.srl");
        // The bit at 0x10 is flipped only after in.srl is written, so in.srl stays valid for the
        // second half of the test.
        srl[0x10] ^= 1;
        string altered = Rom.Write(dir, "altered.srl", srl);
        Rom.OnUiThread(() =>
        {
            using (Form1 form = new Form1())
            {
                Exception e = Assert.ThrowsAny<Exception>(() => Rom.Call(form, "commonOpenRom", altered));
                Assert.Equal("The ROM header is not authenticated.", e.Message);

                Rom.Call(form, "procDragDrop", src);
                // "5A 6" ends with a single digit, and hex mode requires two characters for every
                // byte.
                Rom.Field<TextBox>(form, "tboxFP").Text = "5A 6";
                Rom.Field<RadioButton>(form, "rHex").Checked = true;
                e = Assert.ThrowsAny<Exception>(() => Rom.Call(form, "commonSaveRom", dst));
                Assert.Contains("expressed by 2 charactors", e.Message);
            }
        });
        // Neither refusal may create the destination file.
        Assert.False(File.Exists(dst));
    }
}
