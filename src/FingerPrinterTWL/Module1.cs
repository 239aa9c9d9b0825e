using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
namespace FingerPrinterTWL
{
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
public static extern void Sleep(UInt32 arg0);
/// <summary>
/// The libacsign.dll entry points take raw pointers. Callers must pin their buffers and size them
/// the way the library expects, because no length is checked on the managed side.
/// </summary>
[DllImport("libacsign.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern int ACSign_Encrypto(void *privat, void *Key, void *arg3, int arg4);
[DllImport("libacsign.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern int ACSign_Decrypto(void *Key, void *skey, void *arg3, int arg4);
[DllImport("libacsign.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern int ACSign_DigestUnit(void *arg0, void *arg1, uint arg2);

/// <summary>
/// fopen_s takes a narrow sbyte path and mode, so both must be passed as null-terminated byte
/// strings rather than .NET strings.
/// </summary>
[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern int fopen_s(_iobuf **_File, sbyte *_FileName, sbyte *_Mode);
[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern int fclose(_iobuf *arg0);
[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern uint fread(void *_DstBuf, uint _ElementSize, uint _Count, _iobuf *_File);
[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern uint fwrite(void *_Str, uint _Size, uint _Count, _iobuf *_File);
[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern int ftell(_iobuf *arg0);
[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
public static extern int fseek(_iobuf *_File, int _Offset, int _Origin);
};
}
