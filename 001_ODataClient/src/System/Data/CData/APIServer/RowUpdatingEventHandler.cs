using System.Data.Common;

namespace System.Data.CData.APIServer {
/// <summary>
/// A handler of APIServerDataAdapter.RowUpdating.
/// </summary>
public delegate void RowUpdatingEventHandler(object sender, RowUpdatingEventArgs e);
}
