using System.Windows.Forms.Design;

namespace ZenraRa {
/// <summary>
/// Grid editor of a builder option that names a file: the file dialog.
/// </summary>
public class FileSelector : FileNameEditor {
}
}
