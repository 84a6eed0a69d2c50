using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;

namespace MelmeTro
{
  public class Program
  {
    [DllImport("ODBCCP32.dll")]
    static extern bool SQLConfigDataSource(IntPtr parent,
                int request, string driver, byte[] attributes);

    public static void Main(string[] args)
    {
      //Enabling controls based on Windows Vista/XP style when its supported by the OS
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      try
      {
        // Attribute pairs are separated by a null character and the list ends with two; it is
        // passed as bytes, as a string argument is cut at its first null. Request 2 is the ODBC
        // configure-DSN request.
        SQLConfigDataSource(IntPtr.Zero, 2, "CData ODBC Driver for APIServer", Encoding.Default.GetBytes("DSN=CData APIServer Source" + "\0PLAT=AUTO" + "\0\0"));
      }
      catch (Exception ex)
      {
        // Only thrown exceptions, such as a missing ODBCCP32.dll, reach this box; a false return
        // from the call does not.
        MessageBox.Show(ex.Message);
      }
    }
  }
}
