// Stand-in for the licence wrapper. It stands for a licence server that always refuses: the
// product is never activated here, and no key is accepted.
using System.Reflection;
using System.Windows.Forms;

namespace JaldaRel.Licensing.Wrapper
{
    public class CLib4Team
    {
        /// <summary>
        /// Licence state: 0 activated, above 0 trial days left, -2 invalid, below 0 otherwise
        /// expired. The stand-in has no valid licence.
        /// </summary>
        public int GetRest()
        {
            return -2;
        }

        /// <summary>
        /// Asks the licence server to activate; the stand-in refuses and says so.
        /// </summary>
        public void Activate()
        {
            MessageBox.Show("Activation is not available: the licence server refused.", "Activate", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void ShowAbout()
        {
            MessageBox.Show("PST Splitter " + Assembly.GetEntryAssembly()?.GetName().Version + "\nNot activated.", "About");
        }

        public void ShowContextHelp(string topic)
        {
            MessageBox.Show("Help is not available in this build.", "Help");
        }
    }
}
