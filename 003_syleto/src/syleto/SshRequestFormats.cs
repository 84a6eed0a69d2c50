/*
 * Holds a static table of SSH channel-request field formats, filled once by the static constructor
 * before any member of the class is used, plus two static helpers that convert between byte arrays
 * and strings through nested iAA calls.
 */
using aal14;
using System.Collections;

namespace syleto
{
    sealed class SshRequestFormats : iNC
    {
        /// <summary>
        /// Shared by every instance; keys are "request-type:field-name" strings, and Hashtable's
        /// default string equality makes lookups case-sensitive, so "exit-signal:signalName"
        /// differs from "signal:signalname".
        /// </summary>
        private static Hashtable FieldFormats;

        static SshRequestFormats()
        {
            FieldFormats = new Hashtable();
            // Each format lists the field types of its request up to and including the named
            // field, with the named field's type last; for example, terminalheightrows gives
            // %s,i,i: terminal type, width, then height.
            iAW.u(FieldFormats, "pty-req:terminaltype", "%s");
            iAW.u(FieldFormats, "pty-req:terminalwidthcharacters", "%s,i");
            iAW.u(FieldFormats, "pty-req:terminalheightrows", "%s,i,i");
            iAW.u(FieldFormats, "pty-req:terminalwidthpixels", "%s,i,i,i");
            iAW.u(FieldFormats, "pty-req:terminalheightpixels", "%s,i,i,i,i");
            iAW.u(FieldFormats, "pty-req:terminalmodes", "%s,i,i,i,i,s");
            iAW.u(FieldFormats, "x11-req:singleconnection", "%f");
            iAW.u(FieldFormats, "x11-req:x11authprotocol", "%f,s");
            iAW.u(FieldFormats, "x11-req:x11authcookie", "%f,s,s");
            iAW.u(FieldFormats, "x11-req:x11screennumber", "%f,s,s,i");
            iAW.u(FieldFormats, "env:variablename", "%s");
            iAW.u(FieldFormats, "env:variablevalue", "%s,s");
            iAW.u(FieldFormats, "exec:command", "%s");
            iAW.u(FieldFormats, "exit-status:status", "%i");
            iAW.u(FieldFormats, "exit-signal:signalName", "%s");
            iAW.u(FieldFormats, "exit-signal:coreDumped", "%s,f");
            iAW.u(FieldFormats, "exit-signal:errorMessage", "%s,f,s");
            iAW.u(FieldFormats, "exit-signal:language", "%s,f,s,s");
            iAW.u(FieldFormats, "subsystem:subsystem", "%s");
            iAW.u(FieldFormats, "xon-xoff:clientcando", "%f");
            iAW.u(FieldFormats, "signal:signalname", "%s");
            return;
        }

        public static string BytesToText(byte[] data)
        {
            string text;
            // The byte array passes through iAA.J with 8, then through iAA.iY.
            text = iAA.iY(iAA.J(8, data));
            return text;
        }

        public static byte[] TextToBytes(string text)
        {
            byte[] bytes;
            // The calls nest in the reverse order from BytesToText: iAA.iJ first, then iAA.C with
            // 8.
            bytes = iAA.C(8, iAA.iJ(text));
            return bytes;
        }

        public SshRequestFormats()
        {
            return;
        }
    }
}
