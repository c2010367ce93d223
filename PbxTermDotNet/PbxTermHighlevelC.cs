/*
 * Drives the terminal through the high-level C API in pbx_term.dll. Each operation clears the
 * native error stack, refuses to run without a handle, calls the native function, logs any errors
 * the native side recorded, and returns the native code cast to PbxErrorCode. Init creates the
 * native terminal and Free releases it; the handle lives in the inherited pbxTerm. A payment can
 * be aborted from another thread through the cancelPayment field, which the native payment call
 * receives by reference.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace PbxTermDotNet
{
    public class PbxTermHighlevelC : AbstractPbxTermHighlevel
    {
        /// <summary>
        /// Set to 0 when a payment starts and to 1 by CancelPayment; the native payment call reads
        /// it by reference.
        /// </summary>
        int cancelPayment = 0;


        #region dll-declaration
        /// <summary>
        /// Mirrors one native error record in field order. errString is an inline 512-character
        /// buffer, while file is marshalled as a pointer to a string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        protected struct Errinf
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string file;
            public UInt32 lineNr;
            public int errNo;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string errString;
        }

        /// <summary>
        /// Mirrors the native error holder: an int followed by exactly 10 inline Errinf records, so
        /// the array must have length 10 when it is marshalled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        protected struct ErrorHolder
        {
            public int lastErr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10, ArraySubType = UnmanagedType.Struct)]
            public Errinf[] errorStack;
        }


        [DllImport("pbx_term.dll", EntryPoint = "pbx_term_init", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern int PbxTermInit(
            ref IntPtr terminal,
            [In][MarshalAs(UnmanagedType.LPStr)] String serialNumber,
            [In][MarshalAs(UnmanagedType.LPStr)] String cashpointId
            );

        [DllImport("pbx_term.dll", EntryPoint = "pbx_term_open", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern int PbxTermOpen(
            [In]IntPtr pTerminal
            );

        [DllImport("pbx_term.dll", EntryPoint = "pbx_term_close", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern int PbxTermClose(
            [In]IntPtr pTerminal
            );

        [DllImport("pbx_term.dll", EntryPoint = "pbx_term_free", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern int PbxTermFree(
            [In]IntPtr pTerminal
            );

        [DllImport("pbx_term.dll", EntryPoint = "pbx_term_dailyClosing", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern int PbxTermDailyClosing(
            [In]IntPtr pTerminal
            );

        [DllImport("pbx_term.dll", EntryPoint = "pbx_term_diagnose", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern int PbxTermDiagnose(
            [In]IntPtr pTerminal,
            [In]Byte local
            );

        [DllImport("pbx_term.dll", EntryPoint = "pbx_term_payment", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern int PbxTermPayment(
            [In]IntPtr terminal,
            ref int pCancelPayment,
            [In]UInt32 euroCents,
            [In, MarshalAs(UnmanagedType.LPStr)]String transactionNr,
            [In]int timeout
            );

        [DllImport("pbx_term.dll", EntryPoint = "copyErrors", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern void CopyErrors(
            ref ErrorHolder errorHolder
            );

        [DllImport("pbx_term.dll", EntryPoint = "clearErrors", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern void ClearErrors();
        
        #endregion

        public PbxTermHighlevelC(String serialNumber, String cashpointId) : base(serialNumber, cashpointId, "hl-c")
        {
        }

        /// <summary>
        /// Any handle from an earlier Init is freed first, so a repeated Init releases the previous
        /// native terminal before creating another one.
        /// </summary>
        public override PbxErrorCode Init()
        {
            if (IsPbxTermAvailable)
            {
                Free();
            }
            ClearErrors();
            Log("Init(serialNr={0}, cashpointId={1})", serialNumber, cashpointId);
            IntPtr ptr = IntPtr.Zero;
            // PbxTermInit writes the new native handle into ptr; pbxTerm wraps it only when the
            // call succeeded and stays null otherwise.
            var result = (PbxErrorCode)PbxTermInit(ref ptr, serialNumber, cashpointId);
            LogErrors(result);
            pbxTerm = (result == PbxErrorCode.PBX_SUCCESS ? new PbxTerm(ptr) : null);
            Log("Init-Result: {0}", result);
            return result;
        }

        public override PbxErrorCode Open()
        {
            ClearErrors();
            // Without a handle, each operation reports PBX_ERRNO_LIBUSB_ERROR, which makes the
            // facade's RunOrReinit free, reinitialise and retry.
            if (!IsPbxTermAvailable)
            {
                return PbxErrorCode.PBX_ERRNO_LIBUSB_ERROR;
            }
            Log("Open()", serialNumber, cashpointId);
            var result = (PbxErrorCode)PbxTermOpen(pbxTerm.Pointer);
            LogErrors(result);
            Log("Open-Result: {0}", result);
            return result;
        }

        public override PbxErrorCode Free()
        {
            ClearErrors();
            // Having nothing to release counts as success, so Free can be called repeatedly, as
            // the facade's Close and reinit paths do.
            if (!IsPbxTermAvailable)
            {
                return PbxErrorCode.PBX_SUCCESS;
            }
            Log("Free()");
            // pbxTerm is cleared after the call, so IsPbxTermAvailable stays false until the next
            // Init.
            var result = (PbxErrorCode)PbxTermFree(pbxTerm.Pointer);
            pbxTerm = null;
            LogErrors(result);
            Log("Free-Result: {0}", result);
            return result;
        }

        public override PbxErrorCode DailyCloseing()
        {
            ClearErrors();
            if (!IsPbxTermAvailable)
            {
                return PbxErrorCode.PBX_ERRNO_LIBUSB_ERROR;
            }
            Log("DailyClosing()");
            var result = (PbxErrorCode)PbxTermDailyClosing(pbxTerm.Pointer);
            LogErrors(result);
            Log("DailyClosing-Result: {0}", result);
            return result;
        }

        public override PbxErrorCode Close()
        {
            ClearErrors();
            if (!IsPbxTermAvailable)
            {
                return PbxErrorCode.PBX_ERRNO_LIBUSB_ERROR;
            }
            Log("Close()");
            var result = (PbxErrorCode)PbxTermClose(pbxTerm.Pointer);
            LogErrors(result);
            Log("Close-Result: {0}", result);
            return result;
        }

        public override PbxErrorCode Diagnose(bool local)
        {
            ClearErrors();
            if (!IsPbxTermAvailable)
            {
                return PbxErrorCode.PBX_ERRNO_LIBUSB_ERROR;
            }
            Log("Diagnose(local={0})", local);
            // The native diagnose takes a byte flag: 1 for local, 0 otherwise.
            byte localByte = (byte)(local ? 1 : 0);
            var result = (PbxErrorCode)PbxTermDiagnose(pbxTerm.Pointer, localByte);
            LogErrors(result);
            Log("Diagnose-Result: {0}", result);
            return result;
        }

        public override PbxErrorCode Payment(UInt32 cents, string transactionNumber, int timeout)
        {
            ClearErrors();
            if (!IsPbxTermAvailable)
            {
                return PbxErrorCode.PBX_ERRNO_LIBUSB_ERROR;
            }
            Log("Payment(Cents={0},Nr={1},Timeout={2})", cents, transactionNumber, timeout);
            // Reset before each payment so that a cancel issued during an earlier payment does not
            // abort this one.
            cancelPayment = 0;
            var result = (PbxErrorCode)PbxTermPayment(pbxTerm.Pointer, ref cancelPayment, cents, transactionNumber, timeout);
            LogErrors(result);
            Log("Payment-Result: {0}", result);
            return result;
        }

        /// <summary>
        /// Only sets the flag; it takes no lock and checks no handle, so it can run while Payment
        /// is blocked in native code.
        /// </summary>
        public override void CancelPayment()
        {
            Log("CancelPayment issued");
            cancelPayment = 1;
        }

        /// <summary>
        /// The 10 entries are preallocated because ByValArray marshalling needs an array of the
        /// declared size. Entries with errNo 0 are skipped, so the result can be empty or shorter
        /// than 10.
        /// </summary>
        private PbxError[] GetErrors()
        {
            var errorHolder = new ErrorHolder() {
                errorStack = new Errinf[10]
            };
            for (int i = 0; i < 10; i++)
            {
                errorHolder.errorStack[i] = new Errinf();
            }
            List<PbxError> errors = new List<PbxError>();
            CopyErrors(ref errorHolder);
            for (int i = 0; i < errorHolder.errorStack.Length; i++)
            {
                if (errorHolder.errorStack[i].errNo != 0) {
                    errors.Add(new PbxError(
                        errorHolder.errorStack[i].file,
                        errorHolder.errorStack[i].lineNr,
                        (PbxErrorCode)errorHolder.errorStack[i].errNo,
                        errorHolder.errorStack[i].errString
                        ));
                }
            }
            return errors.ToArray(); ;
        }

        private void LogErrors(PbxErrorCode pbxErrorCode)
        {
            // Skips the native copy entirely on success or when no logger is set. The logged index
            // counts reported errors, not stack slots: nonzero entries in slots 1 and 4 are logged
            // as Error[0] and Error[1].
            if (pbxErrorCode == PbxErrorCode.PBX_SUCCESS || PbxLog.WriteLog == null)
                return;

            PbxError[] errors = GetErrors();

            int i = 0;
            foreach (var error in errors)
            {
                Log("Error[{0}]:{1}",i, error);
                i++;
            }
        }
    }
}
