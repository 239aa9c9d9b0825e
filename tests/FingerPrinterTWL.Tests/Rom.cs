using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Threading;
using FingerPrinterTWL;
using Xunit;

// Test helpers. Signed SRL images are made and checked with the stand-in key alone, not the
// program's code; the window and the console mode run as the program runs them.
internal static class Rom
{
    private static readonly Random random = new Random();

    /// Where the build put FingerprintTWL.exe with libacsign.so and maketad.exe.
    public static readonly string ProgramDir = Path.GetDirectoryName(typeof(Module1).Assembly.Location);

    private static BigInteger Number(byte[] bigEndian)
    {
        return new BigInteger(bigEndian.Reverse().Concat(new byte[] { 0 }).ToArray());
    }

    private static byte[] ModPow(byte[] value, BigInteger exponent)
    {
        BigInteger n = Number(Module1.signKey.Take(128).ToArray());
        byte[] le = BigInteger.ModPow(Number(value), exponent, n).ToByteArray();
        Array.Resize(ref le, 129);
        return le.Take(128).Reverse().ToArray();
    }

    private static byte[] PaddedDigest(byte[] srl)
    {
        byte[] block = Enumerable.Repeat((byte)0xFF, 128).ToArray();
        block[0] = 0;
        block[1] = 1;
        block[107] = 0;
        using (SHA1 sha1 = SHA1.Create())
            Array.Copy(sha1.ComputeHash(srl, 0, 0xE00), 0, block, 108, 20);
        return block;
    }

    /// A random SRL of a downloadable application (or game card software), signed, with the
    /// fingerprint given in ASCII, or none.
    public static byte[] MakeSigned(string fingerprint = "", bool downloadable = true)
    {
        byte[] srl = new byte[16384 + random.Next(1, 8000)];
        random.NextBytes(srl);
        Array.Clear(srl, 0x160, 32);
        for (int ii = 0; ii < fingerprint.Length; ii++)
            srl[0x160 + ii] = (byte)fingerprint[ii];
        srl[0x234] = (byte)(downloadable ? 0x04 : 0x00);
        byte[] sign = ModPow(PaddedDigest(srl), Number(Module1.signKey.Skip(128).ToArray()));
        Array.Copy(sign, 0, srl, 0xF80, 128);
        return srl;
    }

    public static string Write(string dir, string name, byte[] bytes)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllBytes(path, bytes);
        return path;
    }

    /// The output holds the fingerprint, a header signature that verifies, and the input's bytes
    /// everywhere else.
    public static void AssertFingerprinted(byte[] input, byte[] output, byte[] fingerprint)
    {
        Assert.Equal(input.Length, output.Length);
        Assert.Equal(fingerprint, output.Skip(0x160).Take(32).ToArray());
        Assert.Equal(PaddedDigest(output), ModPow(output.Skip(0xF80).Take(128).ToArray(), 65537));
        for (int ii = 0; ii < input.Length; ii++)
        {
            if ((ii < 0x160 || ii >= 0x180) && (ii < 0xF80 || ii >= 0x1000))
                Assert.True(input[ii] == output[ii], "byte " + ii + " changed");
        }
    }

    public static byte[] Bytes32(params byte[] head)
    {
        byte[] ret = new byte[32];
        head.CopyTo(ret, 0);
        return ret;
    }

    /// Runs a window test on a thread of its own, as the program's window runs on its STA thread.
    public static void OnUiThread(Action action)
    {
        Exception error = null;
        Thread thread = new Thread(() =>
        {
            try { action(); }
            catch (Exception e) { error = e; }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
        // A failure that the window shows in a message box would wait there for a click.
        Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "The window did not return; is a message box open?");
        if (error != null)
            ExceptionDispatchInfo.Capture(error).Throw();
    }

    /// Runs the program's console mode in dir, as a user would: mono FingerprintTWL.exe args.
    public static int Run(string dir, out string output, params string[] args)
    {
        ProcessStartInfo psInfo = new ProcessStartInfo("mono");
        psInfo.Arguments = "\"" + Path.Combine(ProgramDir, "FingerprintTWL.exe") + "\" \""
            + string.Join("\" \"", args) + "\"";
        psInfo.WorkingDirectory = dir;
        psInfo.UseShellExecute = false;
        psInfo.RedirectStandardOutput = true;
        psInfo.RedirectStandardError = true;
        using (Process proc = Process.Start(psInfo))
        {
            output = proc.StandardOutput.ReadToEnd() + proc.StandardError.ReadToEnd();
            proc.WaitForExit();
            return proc.ExitCode;
        }
    }

    /// Calls a private method of a form, throwing what it throws.
    public static object Call(object form, string name, params object[] args)
    {
        try
        {
            return form.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
    }

    public static T Field<T>(object form, string name)
    {
        return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
    }
}

/// Each test works in a folder of its own, removed afterwards.
public abstract class InTempDir : IDisposable
{
    protected readonly string dir = Path.Combine(Path.GetTempPath(), "fptwl-" + Guid.NewGuid().ToString("N"));

    protected InTempDir()
    {
        Directory.CreateDirectory(dir);
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
    }
}
