using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
namespace FingerPrinterTWL
{
/// <summary>
/// The first 16384 bytes of an SRL. It is read and written by byte offsets.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16384)]
internal struct ROM_Header
{
}

/// <summary>
/// The C runtime's FILE, only ever handled through pointers.
/// </summary>
internal struct _iobuf
{
}

internal unsafe partial class Module1
{
/// <summary>
/// These C runtime imports resolve msvcr90.dll through the process search path. setpath narrows
/// PATH to the executable's folder, so the DLL must be findable from there or from the system
/// folders.
/// </summary>
[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern void* memcpy(void* _Dst, void* _Src, UInt32 _Size);
[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern int memcmp(void* _Buf1, void* _Buf2, UInt32 _Size);
[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern void* memset(void* _Dst, int _Val, UInt32 _Size);
[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall)]
public static extern void Sleep(UInt32 dwMilliseconds);
/// <summary>
/// The libacsign.dll entry points take raw pointers. Callers must pin their buffers and size them
/// the way the library expects, because no length is checked on the managed side.
/// </summary>
[DllImport("libacsign.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern int ACSign_Encrypto(void *key, void *sign, void *data, int length);
[DllImport("libacsign.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern int ACSign_Decrypto(void *key, void *dst, void *sign, int length);
[DllImport("libacsign.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern int ACSign_DigestUnit(void *digest, void *data, uint length);

/// <summary>
/// fopen_s takes a narrow sbyte path and mode, so both must be passed as null-terminated byte
/// strings rather than .NET strings.
/// </summary>
[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern int fopen_s(_iobuf **_File, sbyte *_FileName, sbyte *_Mode);
[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern int fclose(_iobuf *_File);
[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern uint fread(void *_DstBuf, uint _ElementSize, uint _Count, _iobuf *_File);
[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern uint fwrite(void *_Str, uint _Size, uint _Count, _iobuf *_File);
[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern int ftell(_iobuf *_File);
[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern int fseek(_iobuf *_File, int _Offset, int _Origin);

/// <summary>
/// Stand-in for the maker's RSA-1024 key, made once for this project: the modulus n, then the
/// private exponent d (public exponent 65537), 128 big-endian bytes each. ACSign_Encrypto takes
/// n and d, ACSign_Decrypto n alone.
/// </summary>
internal static readonly byte[] signKey = {
    0xC4, 0x8A, 0x9C, 0x42, 0x19, 0x31, 0x05, 0x86, 0x0D, 0x76, 0x3C, 0xED, 0xF6, 0x51, 0x72, 0x3C,
    0x08, 0x04, 0x75, 0x49, 0x21, 0x99, 0x08, 0x70, 0x46, 0xB4, 0x1F, 0x99, 0xF9, 0xB7, 0xCC, 0x8B,
    0x0D, 0x97, 0x63, 0xFC, 0x11, 0xD8, 0xB6, 0x84, 0x11, 0xAF, 0xB5, 0xB5, 0x47, 0x25, 0xB9, 0xFE,
    0x69, 0xFA, 0xFC, 0xA0, 0xAA, 0xE1, 0xA8, 0xA1, 0x76, 0x15, 0x54, 0x15, 0x25, 0x62, 0x7C, 0xB7,
    0xBF, 0x19, 0x09, 0x83, 0x3F, 0x49, 0xDF, 0x34, 0xB6, 0x62, 0xF1, 0xAC, 0x78, 0xC8, 0xD4, 0x2D,
    0x90, 0x29, 0x08, 0x18, 0x2A, 0xCE, 0xDE, 0xEB, 0x77, 0x50, 0x02, 0xE1, 0xCF, 0xBF, 0x0F, 0x95,
    0x5C, 0xE0, 0xFB, 0x04, 0x2B, 0x5A, 0x48, 0x55, 0xB6, 0xA8, 0x09, 0xCB, 0x23, 0xA4, 0xBF, 0x4D,
    0x89, 0xD9, 0x98, 0x39, 0xB8, 0x74, 0x3C, 0x0A, 0x14, 0x89, 0x50, 0xC0, 0x42, 0xE3, 0x7E, 0x67,
    0x53, 0xE9, 0xCE, 0x4F, 0x56, 0x4C, 0x1C, 0xCC, 0xA0, 0x40, 0xC4, 0x40, 0xE1, 0x32, 0xE2, 0xF0,
    0x08, 0x88, 0x46, 0xBF, 0x23, 0x8E, 0x20, 0x11, 0x37, 0xCE, 0xBD, 0xD3, 0x52, 0xD0, 0x0B, 0x8F,
    0xAF, 0x0C, 0xDD, 0x0E, 0x89, 0x5C, 0x1A, 0x89, 0x06, 0xB8, 0x1B, 0x7F, 0xBB, 0x51, 0xBB, 0x38,
    0x89, 0x6D, 0x34, 0xA1, 0x30, 0x74, 0x4A, 0x38, 0x2D, 0x9F, 0x6B, 0x97, 0xDF, 0xAF, 0x4E, 0x09,
    0xB1, 0xF3, 0x7C, 0xDF, 0xE9, 0x7C, 0x84, 0x3A, 0x59, 0x40, 0x8E, 0x9F, 0x66, 0xB1, 0xF5, 0x79,
    0xF4, 0x64, 0xA7, 0xD0, 0x4C, 0x94, 0xAF, 0xEA, 0x19, 0x1D, 0x2E, 0x40, 0x82, 0x23, 0x39, 0x03,
    0x79, 0x1E, 0x57, 0x6E, 0xC5, 0x19, 0xA3, 0x2C, 0xC2, 0xD6, 0x2B, 0xD6, 0x4E, 0x8A, 0x25, 0xF3,
    0xB9, 0xF1, 0x2F, 0x0E, 0x34, 0x6E, 0x6B, 0x52, 0x4F, 0xDC, 0xB3, 0x37, 0x46, 0x39, 0xBC, 0x79
};

/// <summary>
/// Stand-in for the maker's AES common key, made once for this project; the maketad stand-in holds
/// the same. It decrypts the title key of a TAD's ticket.
/// </summary>
internal static readonly byte[] commonKey = { 0xBD, 0x60, 0x3A, 0xEF, 0xE5, 0x62, 0xF3, 0x5F, 0x97, 0x15, 0x40, 0x8B, 0x14, 0x5C, 0x49, 0x74 };

internal static void* @new(int size)
{
    return Marshal.AllocHGlobal(size).ToPointer();
}

internal static void delete(void* p)
{
    Marshal.FreeHGlobal(new IntPtr(p));
}

internal static byte[] ReadBin(string path)
{
    return System.IO.File.ReadAllBytes(path);
}

internal static void WriteBin(string path, byte[] bytes)
{
    System.IO.File.WriteAllBytes(path, bytes);
}

/// <summary>
/// Copies the SRL's first 16384 bytes into the header buffer.
/// </summary>
internal static void ExtractRomHeader(byte[] srl, ROM_Header* rh)
{
    if (srl.Length < 16384)
        throw new Exception("The ROM file is smaller than its header.");
    fixed (byte* src = srl)
    {
        memcpy(rh, src, 16384);
    }
}

/// <summary>
/// Copies the header buffer back over the SRL's first 16384 bytes.
/// </summary>
internal static void OverwriteRomHeader(byte[] srl, ROM_Header* rh)
{
    fixed (byte* dst = srl)
    {
        memcpy(dst, rh, 16384);
    }
}

/// <summary>
/// Checks the signature at 0xF80 against the SHA-1 of 0x000-0xDFF with the public key.
/// </summary>
internal static void AuthenticateRomHeader(ROM_Header* rh)
{
    Byte* digest = stackalloc Byte[20];
    Byte* signed = stackalloc Byte[128];
    int len;
    ACSign_DigestUnit(digest, rh, 0xE00);
    fixed (byte* key = signKey)
    {
        len = ACSign_Decrypto(key, signed, (Byte*)rh + 0xF80, 128);
    }
    if (len != 20 || memcmp(digest, signed, 20) != 0)
        throw new Exception("The ROM header is not authenticated.");
}

/// <summary>
/// Writes the 32-byte fingerprint at 352 and signs the header again with the private key.
/// </summary>
internal static void RegisterFingerprint(ROM_Header* rh, byte[] fingerprint)
{
    Byte* digest = stackalloc Byte[20];
    fixed (byte* fp = fingerprint)
    {
        memcpy((Byte*)rh + 352, fp, 32);
    }
    ACSign_DigestUnit(digest, rh, 0xE00);
    fixed (byte* key = signKey)
    {
        if (ACSign_Encrypto(key, (Byte*)rh + 0xF80, digest, 20) == 0)
            throw new Exception("Failed to sign the ROM header.");
    }
}

/// <summary>
/// The ASCII view of a fingerprint: the inverse of TransStringToBytes. It ends at the first zero,
/// so the zero padding is not shown.
/// </summary>
internal static string TransBytesToString(byte[] bytes)
{
    string str = "";
    for (int ii = 0; ii < bytes.Length && bytes[ii] != 0; ii++)
    {
        str += (char)bytes[ii];
    }
    return str;
}

internal static ushort unpack16(byte[] bytes, int offset)
{
    return (ushort)(bytes[offset] | (bytes[offset + 1] << 8));
}

internal static uint unpack32(byte[] bytes, int offset)
{
    return (uint)(bytes[offset] | (bytes[offset + 1] << 8) | (bytes[offset + 2] << 16) | (bytes[offset + 3] << 24));
}
};
}
