/*
 * Event data carrying a line of debug log text together with the machine it came from; both values
 * are set once by the constructor, since the setters are private.
 */
using System;

namespace MachineInterface
{
    public class cDebugLogTextEventArgs
        : EventArgs
    {
        private iMachine m_Machine;
        public iMachine Machine
        {
            get { return m_Machine; }
            private set { m_Machine = value; }
        }

        private string m_sText;
        public string Text
        {
            get { return m_sText; }
            private set { m_sText = value; }
        }

        public cDebugLogTextEventArgs(
            iMachine machine,
            string text)
        {
            this.Machine = machine;
            this.Text = text;
        }
    }

}
