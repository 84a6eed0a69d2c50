/*
 * Logs a user on through the Windows API and makes the current thread act as that user until Undo
 * reverts it. Impersonate ends any earlier session, splits off an optional domain, gets a logon
 * token and impersonates with it; Undo reverts and closes the token, and the finalizer calls Undo
 * too.
 */
namespace syleto
{
    using System;
    using System.Security.Principal;

    internal sealed class UserImpersonator
    {
        private WindowsImpersonationContext context;
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint="CloseHandle", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern bool CloseHandle(IntPtr handle);
        [System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint="LogonUser", SetLastError=true)]
        public static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);
        ~UserImpersonator()
        {
            this.Undo();
        }

        internal void Impersonate(string userName, string password)
        {
            this.Undo();
            string domain = "";
            int separator = userName.IndexOf(@"\");
            if (separator > -1)
            {
                domain = userName.Substring(0, separator);
                userName = userName.Substring(separator + 1);
            }
            LogonUser(userName, domain, password, 3, 0, out token);
            // Failure is detected by the token staying zero, not by the returned flag.
            if (token == IntPtr.Zero)
            {
                throw new nsoftware.Sys.Internal.Public.CSystemException();
            }
            context = WindowsIdentity.Impersonate(token);
        }

        internal void Undo()
        {
            if (context != null)
            {
                context.Undo();
            }
            context = null;
            // The token is closed only after impersonation has been reverted.
            if (token != IntPtr.Zero)
            {
                CloseHandle(token);
            }
            token = IntPtr.Zero;
        }

        private IntPtr token = IntPtr.Zero;
    }
}
