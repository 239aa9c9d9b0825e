using System;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Cryptography;


namespace FingerPrinterTWL
{
	unsafe internal partial class Module1
	{
		internal static void usage ()
		{
			string usagemessage = null;
			usagemessage =
				  "Usage:\n"
				+ "FingerprintTWL.exe input_rom output_rom fingerprint [options]\n\n"
				+ "options:\n"
				+ "-a : register fingerprint as ASCII charactors.(Default)\n"
				+ "-b : regsiter fingerprint as hexadicimal binaries.\n"
				+ "-s : output the ROM as SRL format.(Default)\n"
				+ "-t : output the ROM as TAD format.\n"
				+ "-f : Force to overwrite the fingerprint to the already fingerprinted ROM.\n"
				+ "-c : Fingerprint check mode. Typing \"output_rom\" and \"fingerprint\" is unnecessary.\n"
				+ "-g : GUI mode. Other options are ignored.\n"
				+ "-h : display this usage.\n"
				;
			Console.WriteLine ("{0}", usagemessage);
		}

		/// <summary>
		/// Builds a zero-filled buffer of exactly len bytes. It copies the low byte of each char,
		/// cuts text longer than len, and pads shorter text with zeros. For example, "AB" with len
		/// 4 gives 41 42 00 00.
		/// </summary>
		internal static byte[] TransStringToBytes (string src, int len)
		{
			int ii;
			byte []dest = null;

			dest = new byte[len];
			for (ii = 0; ii < len; ii++)
			{
				dest[ii] = 0x0;
			}
			for (ii = 0; ii < src.Length; ii++)
			{
				if (ii < len)
				{
					dest[ii] = (byte)src[ii];
				}
			}
			return dest;
		}

		/// <summary>
		/// Parses two-digit hex pairs and skips spaces between them. It stops once len bytes are
		/// filled, and unfilled bytes stay zero. For example, "6B 0a" with len 3 gives 6B 0A 00. A
		/// non-hex pair throws from byte.Parse.
		/// </summary>
		internal static byte[] TransHexStringToBytes (string src, int len)
		{
			int ii, jj;
			byte []dest = null;

			dest = new byte[len];
			for (ii = 0; ii < len; ii++)
			{
				dest[ii] = 0x0;
			}
			jj = 0;

			ii = 0;
			while (ii < src.Length)
			{
				if (src[ii] == ' ')
				{
					ii += 1;
				}
				else
				{
					if (src[ii] != ' ' && jj < len)
					{
						// Keeps Substring(ii, 2) from running past the end when a lone digit is
						// left over.
						if (ii + 1 >= src.Length)
						{
							throw new Exception ("One hexadecimal number must be expressed by 2 charactors, for example \"6B\".");
						}
						dest[jj] = byte.Parse (src.Substring (ii, 2), System.Globalization.NumberStyles.HexNumber);
						jj += 1;
						ii += 2;
					}
					else
					{
						break;
					}

				}
			}
			return dest;
		}

		/// <summary>
		/// Writes 16 bytes per line, separated by spaces, and ends every 16th byte with CRLF.
		/// </summary>
		internal static string TransBytesToHexString (byte[] bytes)
		{
			string hexstr = "";

			for (int ii = 0; ii < bytes.Length; ii++)
			{
				hexstr += String.Format ("{0:X02}", bytes[ii]);
				if ( ((ii + 1) % 16) != 0)
				{
					hexstr += " ";
				}
				else
				{
					hexstr += "\r\n";
				}
			}
			return hexstr;
		}

		internal static string OpenFileUsingDialog (string defdir, string filter)
		{
			OpenFileDialog ofd = null;
			ofd = new OpenFileDialog ();

			// Falls back to the Desktop when no directory is given or it no longer exists.
			if (String.IsNullOrEmpty (defdir) == true || Directory.Exists (defdir) != true)
			{
				ofd.InitialDirectory = Environment.GetFolderPath (Environment.SpecialFolder.Desktop);
			}
			else
			{
				ofd.InitialDirectory = defdir;
			}
			ofd.Filter = filter;
			ofd.FilterIndex = 1;
			ofd.RestoreDirectory = true;
			{
				string fileName;
				if (ofd.ShowDialog () != DialogResult.OK)
				{
					// A null return means the user cancelled.
					fileName = null;
				}
				else
				{
					fileName = ofd.FileName;
				}
				return fileName;
			}
		}

		internal static string SaveFileUsingDialog (string defdir, string filter, string extension)
		{
			return SaveFileUsingDialog (defdir, null, filter, extension);
		}
		internal static string SaveFileUsingDialog (string defdir, string defname, string filter, string extension)
		{
			SaveFileDialog sfd = null;
			string saveName = null;

			sfd = new SaveFileDialog ();

			if (String.IsNullOrEmpty (defdir) == true || Directory.Exists (defdir) != true)
			{
				sfd.InitialDirectory = Environment.GetFolderPath (Environment.SpecialFolder.Desktop);
			}
			else
			{
				sfd.InitialDirectory = defdir;
			}

			sfd.Filter = filter;
			sfd.FilterIndex = 1;
			sfd.RestoreDirectory = true;

			if (defname != null)
			{
				sfd.FileName = defname;
			}
			{
				if (sfd.ShowDialog () != DialogResult.OK)
				{
					return null;
				}
				saveName = sfd.FileName;
				// The extension is appended only when the chosen name lacks it, and the match
				// ignores case. For example, "rom.SRL" with ".srl" is kept as is.
				if ((String.IsNullOrEmpty (extension) == false) && (sfd.FileName.ToLower ().EndsWith (extension.ToLower ()) != true))
				{
					saveName += extension;
				}
				return saveName;
			}
		}

		/// <summary>
		/// make_tad.exeにオプションを与えて実行します。
		/// リターンしたとき、make_tad.exeはリターンした時にはすでに終了しています。
		/// </summary>
		internal static void makeTad (string maketad_path, string srlpath, string tadpath)
		{
			ProcessStartInfo psInfo = null;
			string proc_stderr = null;
			Process proc = null;
			psInfo = new ProcessStartInfo ();

			/*
			 * 以下、環境設定に関する記述
			 * （実行ファイルの名前、実行時オプションの設定、プロセス起動の設定など）
			 */
			psInfo.FileName = maketad_path;
			// Both paths are quoted so that paths containing spaces reach make_tad as single
			// arguments.
			psInfo.Arguments = "\"" + srlpath + "\" -o \"" + tadpath + "\"";

			psInfo.CreateNoWindow = true;
			psInfo.UseShellExecute = false;
			psInfo.RedirectStandardError = true;
			proc = Process.Start (psInfo);
			// ReadToEnd blocks until make_tad closes its error stream. Any text on that stream at
			// all is treated as a failed conversion.
			proc_stderr = proc.StandardError.ReadToEnd ();
			proc.Dispose ();
			proc_stderr.Replace ('\r', '\n');
			Console.WriteLine ("{0}", proc_stderr);
			if (proc_stderr != "")
			{
				throw new Exception ("Failed to transform SRL to TAD.");
			}
			Console.WriteLine ("Succeeded to transform.");
		}

		/// <summary>
		/// Reads a ROM file: an SRL as it is, a TAD through a temporary SRL.
		/// </summary>
		internal static byte[] ReadRom (string srcpath)
		{
			String tmppath = null;
			byte[] srlbin = null;

			//SRLならROM Dataへ。TADなら一時SRLを経由してからROM Dataへ
			if (Path.GetExtension(srcpath).ToUpper().Equals(".TAD"))
			{
				Console.WriteLine("*** Transform TAD => SRL ***");
				DateTime dt = DateTime.Now;
				tmppath = ".\\tmp"+dt.ToString("yyyyMMddHHmmss")+".srl";
				if(Module1.splitTad(srcpath, tmppath)<0)
					throw new Exception("Failed to transform TAD => SRL.");
				srlbin = Module1.ReadBin(tmppath);
				File.Delete(tmppath);
			}
			else
			{
				srlbin = Module1.ReadBin(srcpath);
			}
			return srlbin;
		}

		/// <summary>
		/// Writes an SRL image as a TAD, through a temporary SRL that maketad.exe converts.
		/// </summary>
		internal static void WriteTad (string makeTadPath, byte[] srlbin, string dstpath)
		{
			String tmppath = null;

			Console.WriteLine("*** Transform SRL => TAD ***");
			DateTime dt = DateTime.Now;
			tmppath = ".\\tmp" + dt.ToString("yyyyMMddHHmmss") + ".srl";
			Module1.WriteBin(tmppath, srlbin);
			Module1.makeTad(makeTadPath, tmppath, dstpath);
			File.Delete(tmppath);
		}

		/// <summary>
		/// The console mode, as usage() describes it. Options may stand anywhere among the
		/// arguments; the rest are input_rom, output_rom and fingerprint.
		/// </summary>
		internal static void fingerprintConsole (string[] args)
		{
			string optarg = null;
			sbyte opt;
			bool isHex = false, isTad = false, isForce = false, isCheck = false;

			while ((opt = getopt (ref args, "abstfch", ref optarg)) != -1)
			{
				switch ((char)opt)
				{
					case 'a': isHex = false; break;
					case 'b': isHex = true; break;
					case 's': isTad = false; break;
					case 't': isTad = true; break;
					case 'f': isForce = true; break;
					case 'c': isCheck = true; break;
					case 'h': usage (); return;
					default:
						usage ();
						throw new Exception ("Unknown option.");
				}
			}
			if (args.Length < (isCheck ? 1 : 3))
			{
				usage ();
				throw new Exception ("Too few arguments.");
			}

			byte[] srlbin = ReadRom (args[0]);
			ROM_Header* rh = (ROM_Header*)@new (16384);
			try
			{
				ExtractRomHeader (srlbin, rh);
				AuthenticateRomHeader (rh);

				byte[] registered = subStr (srlbin, 352, 32);
				bool isRegistered = Array.Exists (registered, b => b != 0);
				if (isCheck)
				{
					if (isRegistered)
					{
						Console.WriteLine ("ASCII Characters:\n{0}\n", TransBytesToString (registered));
						Console.WriteLine ("Hexadecimal Numbers:\n{0}", TransBytesToHexString (registered));
					}
					else
					{
						Console.WriteLine ("No fingerprint is registered in the ROM.");
					}
					return;
				}
				if (isRegistered && !isForce)
				{
					throw new Exception ("The fingerprint has been registered in the ROM already. Use -f to overwrite it.");
				}
				if (isTad && (((*(int*)((Byte*)rh + 564)) & 4) == 0))
				{
					throw new Exception ("Cannot make TAD file from the software intended for Game Card.");
				}

				RegisterFingerprint (rh, isHex ? TransHexStringToBytes (args[2], 32) : TransStringToBytes (args[2], 32));
				OverwriteRomHeader (srlbin, rh);
				if (isTad)
				{
					WriteTad (Path.Combine (Path.GetDirectoryName (Assembly.GetEntryAssembly ().Location), "maketad.exe"), srlbin, args[1]);
				}
				else
				{
					WriteBin (args[1], srlbin);
				}
				Console.WriteLine ("Succeeded to fingerprint.");
			}
			finally
			{
				delete (rh);
			}
		}

		/// <summary>
		/// Decrypts content 0 of a TAD and writes it as an SRL. The TAD's header and sections are
		/// big-endian; the sections follow the 32-byte header in the order certificate chain, CRL,
		/// ticket, TMD, content and meta, each at a multiple of 64.
		/// </summary>
		/// <returns>0, or -1 when the file is no TAD or the content's hash does not match.</returns>
		internal static int splitTad (string tadpath, string srlpath)
		{
			byte[] tad = ReadBin (tadpath);
			if (tad.Length < 32 || reverseEndian (unpack32 (tad, 0)) != 32 || reverseEndian (unpack16 (tad, 4)) != 0x4973)
			{
				return -1;
			}
			uint[] sizes = new uint[6];
			uint[] offsets = new uint[6];
			uint offset = 32;
			for (int ii = 0; ii < 6; ii++)
			{
				sizes[ii] = reverseEndian (unpack32 (tad, 8 + ii * 4));
				offsets[ii] = roundUp (offset, 64);
				offset = offsets[ii] + sizes[ii];
			}
			byte[] ticket = subStr (tad, (int)offsets[2], (int)sizes[2]);
			byte[] tmd = subStr (tad, (int)offsets[3], (int)sizes[3]);

			// The title key's IV is the title ID; the content's is its index, big-endian.
			byte[] titleKey = decCBC (commonKey, resizeBytes (subStr (ticket, 0x1DC, 8), 8), subStr (ticket, 0x1BF, 16));
			rcContentsInfo info = readContentsInfo (tmd)[0];
			byte[] cipher = subStr (tad, (int)offsets[4], (int)roundUp (info.size, 16));
			byte[] srl = subStr (decCBC (titleKey, resizeBytes (pack16 (reverseEndian (info.idx)), 14), cipher), 0, (int)info.size);

			byte[] hash = SHA1.Create ().ComputeHash (srl);
			fixed (byte* calc = hash, expected = info.hash)
			{
				if (memcmp (calc, expected, 20) != 0)
				{
					return -1;
				}
			}
			WriteBin (srlpath, srl);
			return 0;
		}

		/// <summary>
		/// Finds the first argument that starts with '-'. It returns that option letter if it
		/// appears in condition. It returns 0 for an unknown letter or a missing required argument,
		/// and -1 when no option is left. The option, and its argument when the letter is followed
		/// by ':' in condition, are removed from args, so repeated calls step through the options.
		/// </summary>
		internal static sbyte getopt (ref string[] args, string condition, ref string optarg)
		{
			int ii, opt_index;
			string arg_str = null;
			sbyte opt_ret = 0;
			
			optarg = null;
			opt_index = 0;
			for (ii = 0; ii < args.Length; ii++)
			{
				arg_str = args[ii];
				
				if (arg_str.StartsWith ("-") && arg_str.Length >= 2)
				{
					opt_index = condition.IndexOf (arg_str[1]);
					if (opt_index >= 0)
					{
						opt_ret = (sbyte)condition[opt_index];
					}
					break;
				}
				else
				{
					continue;
				}
			}
			// opt_index stays 0 when no dash argument was found. In that case ii reaching
			// args.Length is what signals the end.
			if (opt_index < 0)
			{
				return 0;
			}
			else if (ii == args.Length)
			{
				return -1;
			}
			else
			{
				if (opt_index + 1 < condition.Length
					&& condition[opt_index + 1] == ':')
				{
					if (ii + 1 < args.Length
						&& (args[ii + 1].StartsWith ("-") != true))
					{
						optarg = args[ii + 1];
						// The argument is removed before the option so that index ii still points
						// at the option for the next shrink.
						shrinkArgs (ref args, ii + 1);
					}
					else
					{
						/* If option required argument, but its argument does not exist. */
						return 0;
					}
				}
				shrinkArgs (ref args, ii);
				return opt_ret;
			}
		}

		/// <summary>
		/// After option is gotten, first option byte becomes unnecessary to be checked, so this
		/// function shrinks argsument array and become more comfortable to handle.
		/// </summary>
		/// <param name="args">Argument array.</param>
		/// <param name="index">First option is the "index." One to two bytes depideng on
		/// whether required argument.
		/// To shrink the argument array, "index" becomes deleted
		/// along with option required argument.</param>
		internal static void shrinkArgs (ref string[] args, int index)
		{
			// Shifts later entries down over index, then drops the last slot, so the array shrinks
			// by exactly one.
			for (int ii = index + 1; ii < args.Length; ii++)
			{
				args[ii - 1] = args[ii];
			}
			Array.Resize<string> (ref args, args.Length - 1);
		}

		[STAThread]
		internal static int Main (string[] args)
		{
			for (int i = 0; i < args.Length; i++)
			{
				// Any dash argument containing 'g' switches to the window, and this is checked
				// before other parsing. That is why all other options are ignored in GUI mode.
				if (args[i].StartsWith ("-") && args[i].IndexOf ('g') >= 0)
				{
					setpath ();
					Application.EnableVisualStyles ();
					Application.SetCompatibleTextRenderingDefault (false);
					Application.Run (new FingerPrinterTWL.Form1 ());
					return 0;
				}
			}
			// With no arguments the window also opens, but without setpath.
			if (args.Length == 0)
			{
				Application.EnableVisualStyles ();
				Application.SetCompatibleTextRenderingDefault (false);
				Application.Run (new FingerPrinterTWL.Form1 ());
			}
			else
			{
				setpath ();
				try
				{
					fingerprintConsole (args);
				}
				catch (Exception ee)
				{
					Console.WriteLine (ee.Message);
					return -1;
				}
			}
			return 0;
		}

		internal static void setpath ()
		{
			// パスの取得
			string exePath = null;
			// PATH is replaced, not extended, with the executable's folder. After this, DLLs load
			// from beside the executable or from the system folders.
			exePath = Path.GetDirectoryName (Assembly.GetEntryAssembly ().Location);
			// 環境変数PATHを設定
			Environment.SetEnvironmentVariable ("PATH", exePath);
		}

		/// <summary>
		/// Acquire contents count and etc. decrypting TMD.
		/// </summary>
		/// <param name="tmd">TMD data.</param>
		/// <returns> Contents count, IDs, hash values... </returns>
		internal static rcContentsInfo[] readContentsInfo (byte[] tmd)
		{
			ushort ii;
			rcContentsInfo[] cntsInfo = null;
			// TMD fields are big-endian. The content count sits at 478, and 36-byte records start
			// at 484. For example, record 2 begins at 484 + 72 = 556, holding cid at +0, idx at
			// +4, type at +6, size at +12, and a 20-byte hash at +16.
			ushort cntsCount = reverseEndian (unpack16 (tmd, 478));
			cntsInfo = new rcContentsInfo[cntsCount];

			for (ii = 0; ii < cntsCount; ii++)
			{
				uint offset = (uint)ii * 36 + 484;

				cntsInfo[ii] = new rcContentsInfo ();

				cntsInfo[ii].cid = reverseEndian (unpack32 (tmd, (int)offset));
				cntsInfo[ii].idx = reverseEndian (unpack16 (tmd, (int)offset + 4));
				cntsInfo[ii].type = reverseEndian (unpack16 (tmd, (int)offset + 6));
				cntsInfo[ii].size = reverseEndian (unpack32 (tmd, (int)offset + 12));
				cntsInfo[ii].hash = subStr (tmd, (int)offset + 16, 20);

			}
			return cntsInfo;
		}

		/// <summary>
		/// decrypt CBC mode.
		/// Decryption of AES in a internal system library works.
		/// </summary>
		/// <param name="Key"> AES Key.</param>
		/// <param name="IV"> Initial vector. </param>
		/// <param name="cipherText"> Data to be decrypted. </param>
		/// <returns>Decrypted data.</returns>
		internal static byte[] decCBC (byte[] Key, byte[] IV, byte[] cipherText)
		{
			RijndaelManaged aes = null;
			CryptoStream cs = null;
			MemoryStream msDecrypt = null;
			ICryptoTransform decryptor = null;

			if (cipherText == null || cipherText.Length <= 0)
			{
				throw new ArgumentNullException ("cipherText");
			}
			else if (Key == null || Key.Length <= 0)
			{
				throw new ArgumentNullException ("Key");
			}
			else if (IV == null || IV.Length <= 0)
			{
				throw new ArgumentNullException ("IV");
			}
			byte[] plainText = new byte[cipherText.Length];
			try
			{
				aes = new RijndaelManaged ();
				aes.Mode = CipherMode.CBC;
				aes.Key = Key;
				aes.IV = IV;
				// With Zeros padding nothing is stripped, so the plaintext keeps the ciphertext's
				// length. The input is expected to be a whole number of 16-byte blocks.
				aes.Padding = PaddingMode.Zeros;

				decryptor = aes.CreateDecryptor (aes.Key, aes.IV);
				msDecrypt = new MemoryStream (cipherText);
				cs = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read);
				cs.Read (plainText, 0, cipherText.Length);
			}
			finally 
			{
				if (cs != null)
				{
					cs.Close ();
				}

				if (msDecrypt != null)
				{
					msDecrypt.Close ();
				}

				if (aes != null)
				{
					aes.Clear ();
				}
			}
			return plainText;

		}


		/// <summary>
		/// Getting part of bytes.
		/// </summary>
		/// <param name="bytes"> Data to be gotten.</param>
		/// <param name="offset"> The beggining offset of getting data.</param>
		/// <param name="size"> Data size to be gotten.</param>
		/// <returns> Data string.</returns>
		internal static byte[] subStr (byte[] bytes, int offset, int size)
		{
			byte[] ret = new byte[size];
			Array.Copy (bytes, offset, ret, 0, size);
			return ret;
		}

		internal static uint reverseEndian (uint v)
		{
			// Swaps byte order. For example, 0x12345678 becomes 0x78563412.
			return ((v << 24) | ((v << 8) & 0x00FF0000) | ((v >> 8) & 0x0000FF00) | (v >> 24));
		}

		internal static ushort reverseEndian (ushort v)
		{
			return (ushort)((v << 8) | (v >> 8));
		}

		internal static byte[] pack32 (uint v)
		{
			byte[] ret = new byte[4];
			// Packs little-endian. For example, 0x12345678 becomes 78 56 34 12.
			ret[0] = (byte)(v & 0x000000FF);
			ret[1] = (byte)((v >> 8) & 0x000000FF);
			ret[2] = (byte)((v >> 16) & 0x000000FF);
			ret[3] = (byte)((v >> 24) & 0x000000FF);
			return ret;
		}
		internal static byte[] pack16 (ushort v)
		{
			byte[] ret = new byte[2];
			ret[0] = (byte)(v & 0x000000FF);
			ret[1] = (byte)(v >> 8);
			return ret;
		}

		/// <summary>
		/// As the define rounds up only in 2^n, this function rounds up to any align value.
		/// </summary>
		/// <param name="v">Value to be rounded up.</param>
		/// <param name="align">Align value.</param>
		/// <returns>Rounded-up value.</returns>
		internal static uint roundUp (uint v, uint align)
		{
			// Rounds up to the next multiple of align, and align must be non-zero. For example,
			// roundUp(10, 16) = 16 and roundUp(32, 16) = 32.
			return (((v + align - 1) / align) * align);
		}

		/// <summary>
		/// As the define rounds up only in 2^n, this function rounds up to any align value.
		/// </summary>
		/// <param name="v">Value to be rounded up.</param>
		/// <param name="align">Align value.</param>
		/// <returns>Rounded-up value.</returns>
		internal static ushort roundUp (ushort v, ushort align)
		{
			return (ushort)(((v + align - 1) / align) * align);
		}

		/// <summary>
		/// Resized data size increasing.
		/// </summary>
		/// <param name="org">Original data.</param>
		/// <param name="difSize">Resized difference byte count.</param>
		/// <returns> Resized byte array </returns>
		internal static byte[] resizeBytes (byte[] org, int difSize)
		{
			// The added bytes are zero. difSize must not be negative, or the copy of the whole
			// original would not fit.
			byte[] ret = new byte[org.Length + difSize];
			Array.Copy (org, 0, ret, 0, org.Length);
			return ret;
		}
	}
}
