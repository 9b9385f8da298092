/*
 * Start queues Verify on the thread pool and turns any exception it throws into a log line, so the
 * caller returns at once. Verify finds the main module path and copies a WinTrustFileInfo and a
 * WinTrustData into two unmanaged blocks. It calls WinVerifyTrust to verify, then calls it again
 * with the returned state to close it, and frees both blocks in a finally. A zero result counts as
 * signed; the TrustNoSignature code is only logged, while TrustSubjectNotTrusted and any other
 * code are logged and reported.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Rendara.Core;

namespace Rendara.Licensing;

/// <summary>
/// Re-verifies the running executable's embedded Authenticode signature through WinTrust on a
/// background thread. Every result is logged; a failed check is also reported as an incident,
/// and the app keeps running either way.
/// </summary>
internal static class SignatureRecheck
{
    /// <summary>
    /// The layout is sequential and Unicode, so StructureToPtr writes the fields in declaration
    /// order and passes FilePath as a wide-character string pointer; CbStruct must hold the
    /// marshalled size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WinTrustFileInfo
    {
        public uint CbStruct;
        public string? FilePath;
        public nint FileHandle;
        public nint KnownSubject;
    }

    /// <summary>
    /// Field order mirrors the native trust-data structure. WinVerifyTrust writes StateData during
    /// the verify call, and the close call must hand that value back.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WinTrustData
    {
        public uint CbStruct;
        public nint PolicyCallbackData;
        public nint SipClientData;
        public uint UiChoice;
        public uint RevocationChecks;
        public uint UnionChoice;
        public nint File;
        public uint StateAction;
        public nint StateData;
        public nint UrlReference;
        public uint ProvFlags;
        public uint UiContext;
    }

    private const uint UiNone = 2u;
    private const uint RevokeNone = 0u;
    private const uint ChoiceFile = 1u;
    private const uint StateActionVerify = 1u;
    private const uint StateActionClose = 2u;
    private const int TrustNoSignature = -2146762496;
    private const int TrustSubjectNotTrusted = -2146762748;
    private static readonly Guid VerifyAction = new(aba.ahi.fM());

    [DllImport("wintrust.dll", EntryPoint = "WinVerifyTrust", ExactSpelling = true)]
    private static extern int WinVerifyTrust(nint hwnd, ref Guid action, nint data);

    public static void Start()
    {
        // Runs off the UI thread: the check can block while revocation data is fetched.
        Task.Run(delegate
        {
            try
            {
                Verify();
            }
            catch (Exception ex)
            {
                Log.Write(aba.ahi.xR() + ex.Message);
            }
        });
    }

    private static void Verify()
    {
        string? fileName;
        try
        {
            // Reading MainModule can throw or yield null; in either case Verify returns without
            // logging or reporting anything.
            fileName = Process.GetCurrentProcess().MainModule?.FileName;
        }
        catch
        {
            return;
        }
        if (string.IsNullOrEmpty(fileName))
        {
            return;
        }
        WinTrustFileInfo fileInfo = new WinTrustFileInfo
        {
            CbStruct = (uint)Marshal.SizeOf<WinTrustFileInfo>(),
            FilePath = fileName,
            FileHandle = IntPtr.Zero,
            KnownSubject = IntPtr.Zero
        };
        // Both blocks are allocated before the try, so the finally frees them whatever the
        // marshalling or the WinVerifyTrust calls do.
        nint fileInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf<WinTrustFileInfo>());
        nint dataPtr = Marshal.AllocHGlobal(Marshal.SizeOf<WinTrustData>());
        try
        {
            Marshal.StructureToPtr(fileInfo, fileInfoPtr, fDeleteOld: false);
            WinTrustData data = new WinTrustData
            {
                CbStruct = (uint)Marshal.SizeOf<WinTrustData>(),
                UiChoice = UiNone,
                RevocationChecks = RevokeNone,
                UnionChoice = ChoiceFile,
                File = fileInfoPtr,
                StateAction = StateActionVerify
            };
            Marshal.StructureToPtr(data, dataPtr, fDeleteOld: false);
            Guid action = VerifyAction;
            int result = WinVerifyTrust(new IntPtr(-1), ref action, dataPtr);
            // The block is read back because WinVerifyTrust fills StateData in place. Setting
            // StateAction to close on that copy and calling again releases the state that the
            // verify call allocated; the result of this second call is ignored.
            data = Marshal.PtrToStructure<WinTrustData>(dataPtr);
            data.StateAction = StateActionClose;
            Marshal.StructureToPtr(data, dataPtr, fDeleteOld: false);
            WinVerifyTrust(new IntPtr(-1), ref action, dataPtr);
            if (result == 0)
            {
                Log.Write(aba.ahi.fh());
            }
            else if (result == TrustNoSignature)
            {
                Log.Write(aba.ahi.fI());
            }
            else if (result == TrustSubjectNotTrusted)
            {
                Log.Write(aba.ahi.fi() + result.ToString(aba.ahi.fJ()) + aba.ahi.fj());
                License.Report(LicAuth.IncidentKind.TrustTampered, aba.ahi.fK() + result.ToString(aba.ahi.fJ()) + aba.ahi.fk());
            }
            else
            {
                // Any other non-zero code, not just the two named ones, is treated as a
                // TrustTampered incident and reported together with the formatted code.
                Log.Write(aba.ahi.fL() + result.ToString(aba.ahi.fJ()) + aba.ahi.fj());
                License.Report(LicAuth.IncidentKind.TrustTampered, aba.ahi.fl() + result.ToString(aba.ahi.fJ()));
            }
        }
        finally
        {
            Marshal.FreeHGlobal(fileInfoPtr);
            Marshal.FreeHGlobal(dataPtr);
        }
    }
}
