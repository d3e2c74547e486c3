using System.Windows.Forms;
using System.Security;

namespace FMOD
{
}
