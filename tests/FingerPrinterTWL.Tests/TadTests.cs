/*
 * Converts a signed ROM to TAD with maketad.exe and drives the main form through its private
 * methods by name. The tests show that a TAD opens like an SRL and saves back as an SRL, and that
 * a changed TAD or a file that is not a TAD is refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FingerPrinterTWL;
using Xunit;

public class TadTests : InTempDir
{
    private string MakeTad(byte[] srl)
    {
        string src = Rom.Write(dir, "in.srl", srl), tad = Path.Combine(dir, "in.tad");
        Module1.makeTad(Path.Combine(Rom.ProgramDir, "maketad.exe"), src, tad);
        return tad;
    }

    [Fact]
    public void TadOpensInTheWindowAndSavesBackAsSrl()
    {
        byte[] srl = Rom.MakeSigned("TADFP");
        string tad = MakeTad(srl), dst = Path.Combine(dir, "in.fp.srl");
        Rom.OnUiThread(() =>
        {
            using (Form1 form = new Form1())
            {
                // Dropping the TAD opens a single FormCheck dialog that shows the fingerprint
                // already in the ROM.
                Rom.Call(form, "procDragDrop", tad);
                FormCheck check = Application.OpenForms.OfType<FormCheck>().Single();
                Assert.Equal("TADFP", Rom.Field<TextBox>(check, "tboxAscii").Text);
                check.Close();
                Rom.Field<TextBox>(form, "tboxFP").Text = "AGAIN";
                Rom.Call(form, "commonSaveRom", dst);
            }
        });
        Rom.AssertFingerprinted(srl, File.ReadAllBytes(dst), Rom.Bytes32(0x41, 0x47, 0x41, 0x49, 0x4E));
    }

    [Fact]
    public void ChangedContentAndNonTadAreRefusedWithoutTemporaryFiles()
    {
        byte[] tad = File.ReadAllBytes(MakeTad(Rom.MakeSigned()));
        // Flipping one bit near the end changes the content but keeps the file size.
        tad[tad.Length - 100] ^= 0x20;
        string changed = Rom.Write(dir, "changed.tad", tad);
        string notTad = Rom.Write(dir, "srl.tad", Rom.MakeSigned());
        // The working directory is listed before and after, so neither refused file may leave a
        // temporary file behind there.
        string[] before = Directory.GetFiles(Environment.CurrentDirectory);
        Rom.OnUiThread(() =>
        {
            using (Form1 form = new Form1())
            {
                foreach (string path in new[] { changed, notTad })
                {
                    Exception e = Assert.ThrowsAny<Exception>(() => Rom.Call(form, "commonOpenRom", path));
                    // Both kinds of input must fail with the same conversion message.
                    Assert.Equal("Failed to transform TAD => SRL.", e.Message);
                }
            }
        });
        Assert.Equal(before, Directory.GetFiles(Environment.CurrentDirectory));
    }
}
