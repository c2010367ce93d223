using System;
using System.Runtime.InteropServices;

namespace privitix.classes
{
    /// <summary>
    /// Wraps the Windows networking functions in mpr.dll. Every method returns true on success and
    /// throws Win32Exception when the API returns a nonzero error code.
    /// </summary>
    public class cNetworkDrive
    {
        private const int RESOURCETYPE_DISK = 0x1;

        /// <summary>
        /// These are the ANSI entry points, so the strings are marshalled as ANSI and share names
        /// with non-ANSI characters may not map correctly.
        /// </summary>
        [DllImport("mpr.dll", EntryPoint = "WNetAddConnection2A")]
        private static extern int WNetAddConnection2A(ref structNetResource pstNetRes,
           string psPassword,
           string psUsername,
           int piFlags);

        [DllImport("mpr.dll", EntryPoint = "WNetAddConnectionA")]
        private static extern int WNetAddConnectionA(string psRemoteName,
           string psPassword,
           string psLocalName);

        [DllImport("mpr.dll", EntryPoint = "WNetCancelConnection2A")]
        private static extern int WNetCancelConnection2A(string psName,
           int piFlags,
           int pfForce);

        [DllImport("mpr.dll", EntryPoint = "WNetConnectionDialog")]
        private static extern int WNetConnectionDialog(int phWnd,
           int piType);

        [DllImport("mpr.dll", EntryPoint = "WNetDisconnectDialog")]
        private static extern int WNetDisconnectDialog(int phWnd,
           int piType);

        /// <summary>
        /// The field order must match the native NETRESOURCE layout; reordering the fields breaks
        /// the interop call.
        /// </summary>
        private struct structNetResource
        {
            public int iScope;
            public int iType;
            public int iDisplayType;
            public int iUsage;
            public string sLocalName;
            public string sRemoteName;
            public string sComment;
            public string sProvider;
        }

        // MapNetworkDrive:
        // Maps a local drive letter to a remote drive share point. The user is 
        // not prompted for authentication - any cached credentials are silently
        // passed through to to the remote drive.
        public bool MapNetworkDrive(string psRemoteShare, string psLocalDrive)
        {
            // A null password means the current user's credentials are used.
            int iReturn = WNetAddConnectionA(psRemoteShare, null, zGetPath(psLocalDrive));
            if (iReturn > 0)
            {
                throw new System.ComponentModel.Win32Exception(iReturn);
            }
            return true;
        }

        // This overloaded MapNetworkDrive allows the calling application to
        // specify credentials to be used when connecting to the remote drive.
        public bool MapNetworkDrive(string psRemoteShare, string psLocalDrive, string psPassword)
        {
            if (psPassword == null)
            {
                // An empty password, unlike null, connects with no password.
                psPassword = "";
            }
            int iReturn = WNetAddConnectionA(psRemoteShare, psPassword, zGetPath(psLocalDrive));
            if (iReturn > 0)
            {
                throw new System.ComponentModel.Win32Exception(iReturn);
            }
            return true;
        }

        // A third MapNetworkDrive overload that accepts both a connection
        // password and a username.
        public bool MapNetworkDrive(string psRemoteShare, string psLocalDrive, string psUsername, string psPassword)
        {
            structNetResource stNetRes = new structNetResource();
            // These values are passed to WNetAddConnection2A as they are, and the call only uses
            // the type, local name and remote name.
            stNetRes.iScope = 2;
            stNetRes.iType = RESOURCETYPE_DISK;
            stNetRes.iDisplayType = 3;
            stNetRes.iUsage = 1;
            stNetRes.sRemoteName = psRemoteShare;
            stNetRes.sLocalName = zGetPath(psLocalDrive);
            // Flag 1 asks for the mapping to be remembered, so it is restored at the next logon.
            int iFlags = 1;
            int iReturn = WNetAddConnection2A(ref stNetRes, psPassword, psUsername, iFlags);
            if (iReturn > 0)
            {
                throw new System.ComponentModel.Win32Exception(iReturn);
            }
            return true;
        }

        // UnMapNetworkDrive:
        // Cancels a persistent network drive connection. Pass True to the 
        // overloaded method to force cancelation of the connection if an open
        // file or session is detected. Otherwise, the cancelation will fail if 
        // an in-use condition occurs.
        public bool UnMapNetworkDrive(string psLocalDrive, bool pfForce)
        {
            // The second argument of WNetCancelConnection2A is the flags, so passing
            // RESOURCETYPE_DISK here puts the value 1 into flags, not a resource type. The force
            // flag is passed as 0 or 1.
            int iReturn = WNetCancelConnection2A(zGetPath(psLocalDrive), RESOURCETYPE_DISK, Convert.ToInt32(pfForce));
            if (iReturn > 0)
            {
                throw new System.ComponentModel.Win32Exception(iReturn);
            }
            return true;
        }

        // ShowConnectDriveDialog:
        // Displays the standard Windows drive connection dialog box generated
        // by the system. The calling application specifies the parent window 
        // handle which allows the dialog to be displayed in a modal or modeless
        // fashion - specifiy the handle in the phWindow parameter to make the 
        // dialog modal.
        public bool ShowConnectDriveDialog(IntPtr phWindow)
        {
            // ToInt32 throws OverflowException on 64-bit if the handle value does not fit into 32
            // bits.
            int iReturn = WNetConnectionDialog(phWindow.ToInt32(), RESOURCETYPE_DISK);
            if (iReturn > 0)
            {
                throw new System.ComponentModel.Win32Exception(iReturn);
            }
            return true;
        }

        // ShowDisconnectDriveDialog:
        // The disconnect counterpart of ShowConnectDriveDialog.
        // 
        // Displays the standard Windows drive disconnection dialog box generated
        // by the system. The calling application specifies the parent window 
        // handle which allows the dialog to be displayed in a modal or modeless
        // fashion - specifiy the handle in the phWindow parameter to make the 
        // dialog modal.
        public bool ShowDisconnectDriveDialog(IntPtr phWindow)
        {
            int iReturn = WNetDisconnectDialog(phWindow.ToInt32(), RESOURCETYPE_DISK);
            if (iReturn > 0)
            {
                throw new System.ComponentModel.Win32Exception(iReturn);
            }
            return true;
        }

        // zGetPath:
        // Helper function used to assist with drive name mapping.
        private string zGetPath(string psPath)
        {
            // Turns a bare drive letter into drive form, so "Z" becomes "Z:". Longer values are
            // passed through unchanged, and a null argument throws.
            if (psPath.Length == 1)
            {
                psPath = psPath + ":";
            }
            return psPath;
        }
    }
}
