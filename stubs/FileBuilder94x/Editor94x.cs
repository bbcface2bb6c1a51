// Stand-in for the 94x advanced-mode editor, which cannot be had here: shows the .gsf file (built
// from the input XML when it does not exist yet) read-only until the user closes it.
using System.IO;
using System.Windows.Forms;
using Syvetix.FileBuilder;

namespace Syvetix.Forms
{
    /// <summary>
    /// The 94x editor dialog.
    /// </summary>
    public partial class Editor94x : Form
    {
        public Editor94x(string subType, string inputXml, string gsfFile, bool flag)
        {
            this.InitializeComponent();
            if (!File.Exists(gsfFile))
                Builder94x.BuildFromXML(inputXml, gsfFile, subType.Trim() == "940" ? Type94x._940 : Type94x._941, flag);
            this.Text = subType + " - " + Path.GetFileName(gsfFile);
            this.txtFile.Text = File.ReadAllText(gsfFile);
        }
    }
}
