using System.Windows.Forms.Design;

namespace ZenraRa {
/// <summary>
/// Grid editor of a builder option that names a directory: the folder dialog.
/// </summary>
public class FolderSelector : FolderNameEditor {
}
}
