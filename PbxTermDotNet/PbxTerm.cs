/*
 * Thin P/Invoke wrapper over the low-level device calls in pbx_term.dll. Static methods list
 * attached devices and open one by name, and each instance owns a native handle for raw send and
 * receive. The handle is zeroed on Close or on any negative transfer result. After that,
 * PointerIsZero is true, transfers throw and Close does nothing. PbxTermHighlevelC also wraps
 * handles from its own native init through the internal constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace PbxTermDotNet
{
	public class PbxTerm
	{
	    internal const string DllName = "pbx_term.dll";
		
		[DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "pbx_lastError", CharSet = CharSet.Ansi)]
		static extern IntPtr PbxLastError();

		[DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "pbx_enumerate")]
		static extern int PbxEnumerate([Out][MarshalAs(UnmanagedType.LPArray)] Byte[] output);


		[DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "pbx_open")]
		static extern IntPtr PbxOpen([In][MarshalAs(UnmanagedType.LPStr)]String name);

	    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "pbx_close")]
	    static extern void PbxClose(IntPtr handle);
	    
	    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "pbx_sendData")]
		static extern int PbxSendData(IntPtr handle, [In][Out][MarshalAs(UnmanagedType.LPArray)] Byte[] buffer, int len, int timeout);

		[DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "pbx_receiveData")]
		static extern int PbxReceiveData(IntPtr handle, [In][Out][MarshalAs(UnmanagedType.LPArray)] Byte[] buffer, int len, int timeout);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "pbx_freopen_console")]
        static extern Boolean PbxFreopenConsole();

		internal IntPtr Pointer { get; set; }

		public static String LastError()
		{
			return Marshal.PtrToStringAnsi(PbxLastError());
		}

		/// <summary>
		/// Each device name fills a fixed 16-byte ASCII slot, and the buffer holds 127 slots (2032
		/// bytes). Entry i is read from offset i*16, so entry 2 spans bytes 32 to 47. All 16
		/// characters are kept untrimmed.
		/// </summary>
		public static List<string> Enumerate()
		{
            PbxFreopenConsole();
			var list = new List<string>();
			var outputArray = new byte[16 * 127]; //max 127 devices
		    int count = PbxEnumerate(outputArray);
			for (int i = 0; i < count; i++)
			{
				char[] chars = Encoding.ASCII.GetChars(outputArray, i * 16, 16);
				list.Add(new String(chars));
			}
			return list;
		}

		/// <summary>
		/// Returns null rather than throwing when the native open yields a zero handle.
		/// </summary>
		public static PbxTerm Open(string name)
		{
            PbxFreopenConsole();
            IntPtr pHandle = PbxOpen(name);
			if (pHandle != IntPtr.Zero)
			{
				return new PbxTerm(pHandle);
			}
			return null;
		}

        protected internal PbxTerm(IntPtr ptr) {
            Pointer = ptr;
        }

		/// <summary>
		/// The checks run before the native call, so a zeroed handle or a short buffer never
		/// reaches it. A negative result is treated as a lost device: the handle is dropped without
		/// calling pbx_close, and the result is still returned to the caller.
		/// </summary>
		public int SendData(byte[] buffer, int len, int timeout)
		{
			if (PointerIsZero)
			{
				throw new InvalidOperationException("Device is already closed");
			}
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			if (buffer.Length < len)
			{
				throw new ArgumentException("len < buffer.Length");
			}
		    int result = PbxSendData(Pointer, buffer, len, timeout);
            if (result < 0)
            {
                SetPointerToZero();
            }
            return result;
		}

        public int ReceiveData(byte[] buffer, int len, int timeout)
        {
            if (PointerIsZero)
            {
                throw new InvalidOperationException("Device is already closed");
            }
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (buffer.Length < len)
            {
                throw new ArgumentException("len < buffer.Length");
            }
            int result = PbxReceiveData(Pointer, buffer, len, timeout);
            if (result < 0)
            {
                SetPointerToZero();
            }
            return result;
        }

		/// <summary>
		/// Idempotent: a second call, or a call after a failed transfer, returns without touching
		/// the native library.
		/// </summary>
		public void Close()
		{
			if (PointerIsZero)
			{
				return;
			}
			PbxClose(Pointer);
			SetPointerToZero();
		}

		internal void SetPointerToZero()
		{
			Pointer = IntPtr.Zero;
		}

		internal bool PointerIsZero
		{
			get { return Pointer == IntPtr.Zero; }
		}
	}
}
