/*
 * Parameter indices of the FMOD oscillator DSP: rate and type.
 */
using System.Windows.Forms;
using System.Security;

namespace FMOD
{
    public enum DSP_OSCILLATOR
    {
        RATE        = 0,
        TYPE        = 1
    }

}
