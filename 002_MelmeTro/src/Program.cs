using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace MelmeTro
{
  public class Program
  {
    [DllImport("ODBCCP32.dll")]
    static extern bool SQLConfigDataSource(IntPtr parent,
                int request, string driver, string attributes);

    public static void Main(string[] args)
    {
      //Enabling controls based on Windows Vista/XP style when its supported by the OS
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      try
      {
        // Attribute pairs are separated by a null character; request 2 is the ODBC configure-DSN
        // request.
        SQLConfigDataSource(IntPtr.Zero, 2, "CData ODBC Driver for APIServer", "DSN=CData APIServer Source" + "\0PLAT=AUTO");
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
