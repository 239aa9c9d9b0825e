/*
 * Runs the command-line mode inside a temporary directory and checks its exit code, its captured
 * output and the files it leaves. Each test first writes a signed input ROM, then registers,
 * checks or converts it, and a later run reads back what an earlier one wrote.
 * Rom.AssertFingerprinted compares the original ROM with the result and the expected fingerprint
 * bytes.
 */
using System;
using System.IO;
using Xunit;

public class ConsoleTests : InTempDir
{
    /// <summary>
    /// Each row lists the expected fingerprint bytes first and the command arguments after: plain
    /// text "AB CD" gives 41 42 20 43 44, and with -b the hex pairs give 5A 6B 78.
    /// </summary>
    [Theory]
    [InlineData(new byte[] { 0x41, 0x42, 0x20, 0x43, 0x44 }, "in.srl", "out.srl", "AB CD")]
    [InlineData(new byte[] { 0x5A, 0x6B, 0x78 }, "-b", "in.srl", "out.srl", "5A 6B 78")]
    public void RegistersTheFingerprintAndChecksItBack(byte[] expected, params string[] args)
    {
        byte[] srl = Rom.MakeSigned();
        Rom.Write(dir, "in.srl", srl);
        string output;
        Assert.Equal(0, Rom.Run(dir, out output, args));
        Rom.AssertFingerprinted(srl, File.ReadAllBytes(Path.Combine(dir, "out.srl")), Rom.Bytes32(expected));

        Assert.Equal(0, Rom.Run(dir, out output, "-c", "out.srl"));
        // Check mode prints the fingerprint as space-separated hex followed by a zero byte, for
        // example 5A 6B 78 00.
        Assert.Contains(BitConverter.ToString(expected).Replace('-', ' ') + " 00", output);
        // Only the plain-text row is also expected to appear as its own line of readable
        // characters.
        if (expected[0] == 0x41)
            Assert.Contains("\nAB CD\n", output);
    }

    [Fact]
    public void CheckModeSaysWhenNoFingerprintIsRegistered()
    {
        Rom.Write(dir, "in.srl", Rom.MakeSigned());
        string output;
        Assert.Equal(0, Rom.Run(dir, out output, "-c", "in.srl"));
        Assert.Contains("No fingerprint is registered", output);
    }

    [Fact]
    public void FingerprintedRomIsOverwrittenOnlyWithForce()
    {
        byte[] srl = Rom.MakeSigned("OLD");
        Rom.Write(dir, "in.srl", srl);
        string output;
        // Without -f the run fails because the input already holds a fingerprint, and it must not
        // create the output file.
        Assert.NotEqual(0, Rom.Run(dir, out output, "in.srl", "out.srl", "NEW"));
        Assert.Contains("registered in the ROM already", output);
        Assert.False(File.Exists(Path.Combine(dir, "out.srl")));

        Assert.Equal(0, Rom.Run(dir, out output, "in.srl", "out.srl", "NEW", "-f"));
        Rom.AssertFingerprinted(srl, File.ReadAllBytes(Path.Combine(dir, "out.srl")), Rom.Bytes32(0x4E, 0x45, 0x57));
    }

    [Fact]
    public void TadOutputIsReadBackAsInput()
    {
        byte[] srl = Rom.MakeSigned();
        Rom.Write(dir, "in.srl", srl);
        string output;
        Assert.Equal(0, Rom.Run(dir, out output, "-t", "in.srl", "out.tad", "TAD"));
        // The TAD written with -t is accepted as input, and -f is needed because "TAD" is already
        // registered; afterwards no file with tmp in its name may remain.
        Assert.Equal(0, Rom.Run(dir, out output, "out.tad", "back.srl", "AGAIN", "-f"));
        Rom.AssertFingerprinted(srl, File.ReadAllBytes(Path.Combine(dir, "back.srl")), Rom.Bytes32(0x41, 0x47, 0x41, 0x49, 0x4E));
        Assert.Empty(Directory.GetFiles(dir, "*tmp*"));
    }

    [Theory]
    [InlineData(0, "Usage:", "-h")]
    [InlineData(-1, "Too few arguments.", "-a")]
    [InlineData(-1, "Unknown option.", "-x", "in.srl", "out.srl", "AB")]
    [InlineData(-1, "expressed by 2 charactors", "-b", "in.srl", "out.srl", "5A 6")]
    [InlineData(-1, "Cannot make TAD file from the software intended for Game Card.", "-t", "card.srl", "out.tad", "AB")]
    public void ExitCodeAndMessage(int exitCode, string message, params string[] args)
    {
        Rom.Write(dir, "in.srl", Rom.MakeSigned());
        Rom.Write(dir, "card.srl", Rom.MakeSigned(downloadable: false));
        string output;
        // The cast to sbyte makes an exit code of 255 compare equal to -1.
        Assert.Equal(exitCode, (sbyte)Rom.Run(dir, out output, args));
        Assert.Contains(message, output);
        // Only the two input files may remain, so neither the help run nor any failing run may
        // create an output file.
        Assert.Equal(2, Directory.GetFiles(dir).Length);
    }
}
