/*
 * Declares Win32 entry points in kernel32 and user32, plus delegate types for functions looked up
 * at run time. Each GetProcAddress overload binds the same native export but returns a different
 * delegate type. A caller loads a module with LoadLibrary, asks for an export by name, and gets
 * back a callable delegate of the matching signature. State in the static fields is shared by the
 * whole process.
 */
namespace Launcher
{
	using System;
	using System.Runtime.InteropServices;
	using System.Text;

	internal sealed class NativeMethods
	{
		#region Members
		internal static uint CachedProcessId;
		internal static uint CachedDebugPort;
		internal static int LastStatus;
		private static bool Initialized;

		[DllImport("kernel32.dll")]
		internal static extern void SetLastError(uint dwErrCode);
		[DllImport("kernel32.dll")]
		internal static extern uint GetCurrentProcessId();
		/// <summary>
		/// SetLastError keeps the Win32 error code, so Marshal.GetLastWin32Error can tell why
		/// loading failed; a zero handle means failure.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		internal static extern IntPtr LoadLibrary(string lpFileName);
		/// <summary>
		/// GetProcAddress exists only in an ANSI form, so ExactSpelling with CharSet.Ansi binds
		/// that exact name and passes the export name as an 8-bit string.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
		internal static extern QueryProcessInformationDelegate GetProcAddress(IntPtr hModule, string lpProcName);
		[DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
		internal static extern QueryDebugPortDelegate GetProcAddressQueryDebugPort(IntPtr hModule, string lpProcName);
		[DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
		internal static extern CheckRemoteDebuggerPresentDelegate GetProcAddressCheckDebugger(IntPtr hModule, string lpProcName);
		[DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
		internal static extern IntFunctionDelegate GetProcAddressIntFunction(IntPtr hModule, string lpProcName);
		[DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
		internal static extern OutputDebugStringDelegate GetProcAddressOutputDebugString(IntPtr hModule, string lpProcName);
		[DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
		internal static extern EnumWindowsFunctionDelegate GetProcAddressEnumWindows(IntPtr hModule, string lpProcName);
		[DllImport("kernel32.dll")]
		internal static extern int CloseHandle(IntPtr hObject);
		/// <summary>
		/// A nonzero handle must later go to CloseHandle; bInheritHandle takes 0 for false and
		/// nonzero for true, like the int results here.
		/// </summary>
		[DllImport("kernel32.dll")]
		internal static extern IntPtr OpenProcess(uint dwDesiredAccess, int bInheritHandle, uint dwProcessId);
		/// <summary>
		/// Writes the class name into lpClassName, which needs room for nMaxCount characters;
		/// returns the count copied, or 0 on failure.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern int GetClassName(IntPtr hWnd, [Out] StringBuilder lpClassName, int nMaxCount);

		#endregion

		#region Delegate
		/// <summary>
		/// ProcessBasicInformation is a class, so it reaches native code as a pointer to its
		/// fields, and the length argument should match its size.
		/// </summary>
		internal delegate int QueryProcessInformationDelegate(IntPtr ProcessHandle, int ProcessInformationClass, ProcessBasicInformation ProcessInformation, uint ProcessInformationLength, out uint ReturnLength);
		internal delegate int QueryDebugPortDelegate(IntPtr ProcessHandle, int ProcessInformationClass, out uint debugPort, uint ProcessInformationLength, out uint ReturnLength);
		internal delegate int IntFunctionDelegate();
		internal delegate void OutputDebugStringDelegate([MarshalAs(UnmanagedType.LPStr)] string lpOutputString);
		/// <summary>
		/// pbDebuggerPresent receives nonzero when a debugger is attached to hProcess; a nonzero
		/// return means the call succeeded.
		/// </summary>
		internal delegate int CheckRemoteDebuggerPresentDelegate(IntPtr hProcess, ref int pbDebuggerPresent);
		/// <summary>
		/// Returning nonzero continues the window enumeration; returning zero stops it.
		/// </summary>
		internal delegate int EnumWindowsCallback(IntPtr wnd, IntPtr lParam);
		internal delegate int EnumWindowsFunctionDelegate(EnumWindowsCallback lpEnumFunc, IntPtr lParam);
		#endregion

		#region Struct
		/// <summary>
		/// Six pointer-sized fields in declaration order give a size of 6 × IntPtr.Size: 24 bytes
		/// in a 32-bit process and 48 in a 64-bit one.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal sealed class ProcessBasicInformation
		{
			internal IntPtr ExitStatus;
			internal IntPtr PebBaseAddress;
			internal IntPtr AffinityMask;
			internal IntPtr BasePriority;
			internal IntPtr UniqueProcessId;
			internal IntPtr InheritedFromUniqueProcessId;
		}
		#endregion
	}
}
