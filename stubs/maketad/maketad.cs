// Stand-in for maketad.exe, the maker's SRL-to-TAD tool, which can't be had.
// "maketad.exe input.srl -o output.tad" wraps the SRL as content 0 of a TAD, encrypted with a new
// random title key, which the ticket holds encrypted with the common key. The signatures are zero.
// On failure it prints a message on standard error and exits non-zero.
using System;
using System.IO;
using System.Security.Cryptography;

internal static class MakeTad
{
	// Stand-in for the maker's common key, made once for this project; Module1.commonKey holds the same.
	private static readonly byte[] commonKey = { 0xBD, 0x60, 0x3A, 0xEF, 0xE5, 0x62, 0xF3, 0x5F, 0x97, 0x15, 0x40, 0x8B, 0x14, 0x5C, 0x49, 0x74 };

	private const int TicketSize = 0x2A4;
	private const int TmdSize = 0x1E4 + 36;

	private static int Main (string[] args)
	{
		try
		{
			if (args.Length != 3 || args[1] != "-o")
			{
				throw new Exception ("Usage: maketad.exe input.srl -o output.tad");
			}
			File.WriteAllBytes (args[2], makeTad (File.ReadAllBytes (args[0])));
			return 0;
		}
		catch (Exception ee)
		{
			Console.Error.WriteLine (ee.Message);
			return 1;
		}
	}

	private static byte[] makeTad (byte[] srl)
	{
		if (srl.Length < 0x238)
		{
			throw new Exception ("The input is too small to be an SRL.");
		}
		byte[] titleId = new byte[8];
		for (int ii = 0; ii < 8; ii++)
		{
			titleId[ii] = srl[0x237 - ii];
		}
		byte[] titleKey = new byte[16];
		using (RandomNumberGenerator rng = RandomNumberGenerator.Create ())
		{
			rng.GetBytes (titleKey);
		}

		byte[] ticket = new byte[TicketSize];
		putBE (ticket, 0, 0x00010001, 4);
		Array.Copy (encCBC (commonKey, iv (titleId), titleKey), 0, ticket, 0x1BF, 16);
		Array.Copy (titleId, 0, ticket, 0x1DC, 8);

		byte[] tmd = new byte[TmdSize];
		putBE (tmd, 0, 0x00010001, 4);
		Array.Copy (titleId, 0, tmd, 0x18C, 8);
		putBE (tmd, 0x1DE, 1, 2);
		putBE (tmd, 0x1E4 + 6, 1, 2);
		putBE (tmd, 0x1E4 + 8, (ulong)srl.Length, 8);
		using (SHA1 sha1 = SHA1.Create ())
		{
			Array.Copy (sha1.ComputeHash (srl), 0, tmd, 0x1E4 + 16, 20);
		}

		byte[] plain = new byte[(srl.Length + 15) / 16 * 16];
		Array.Copy (srl, plain, srl.Length);
		byte[] content = encCBC (titleKey, iv (new byte[2]), plain);

		// Header, then certificate chain, CRL, ticket, TMD, content and meta, each at a multiple of 64.
		byte[][] sections = { new byte[0], new byte[0], ticket, tmd, content, new byte[0] };
		byte[] header = new byte[32];
		putBE (header, 0, 32, 4);
		putBE (header, 4, 0x4973, 2);
		using (MemoryStream tad = new MemoryStream ())
		{
			tad.Write (header, 0, 32);
			for (int ii = 0; ii < sections.Length; ii++)
			{
				putBE (header, 8 + ii * 4, (ulong)sections[ii].Length, 4);
				tad.SetLength ((tad.Length + 63) / 64 * 64);
				tad.Position = tad.Length;
				tad.Write (sections[ii], 0, sections[ii].Length);
			}
			tad.Position = 0;
			tad.Write (header, 0, 32);
			return tad.ToArray ();
		}
	}

	// The leading bytes, then zeros: 16 bytes.
	private static byte[] iv (byte[] head)
	{
		byte[] ret = new byte[16];
		Array.Copy (head, ret, head.Length);
		return ret;
	}

	private static byte[] encCBC (byte[] key, byte[] iv, byte[] plain)
	{
		using (Aes aes = Aes.Create ())
		{
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.None;
			using (ICryptoTransform enc = aes.CreateEncryptor (key, iv))
			{
				return enc.TransformFinalBlock (plain, 0, plain.Length);
			}
		}
	}

	private static void putBE (byte[] dst, int offset, ulong v, int size)
	{
		for (int ii = size - 1; ii >= 0; ii--)
		{
			dst[offset + ii] = (byte)v;
			v >>= 8;
		}
	}
}
