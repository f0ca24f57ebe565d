using System.Windows.Forms;
using softhubVersion;

namespace SofthubInstaller
{
    public partial class secondWindow : Form
    {
    }
}
