// Stand-in for Windows Mobile's picture picker (Microsoft.WindowsMobile.Forms.SelectPictureDialog):
// WinForms' OpenFileDialog does the work.
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.Forms
{
    public class SelectPictureDialog
    {
        public string Filter { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; set; }

        public virtual DialogResult ShowDialog()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = Filter;
                dialog.InitialDirectory = InitialDirectory;
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                    FileName = dialog.FileName;
                return result;
            }
        }
    }
}
