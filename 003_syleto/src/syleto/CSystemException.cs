namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// A failed system call: the message and code are those of the last Win32 error the call set.
	/// </summary>
	internal class CSystemException : System.ComponentModel.Win32Exception
	{
	}
}
