/*
 * Event data pairing a machine with its new enabled flag, as consumed by
 * iMachine.OnMachineEnabledChange; the fields are assigned only in the constructor and exposed
 * read-only.
 */
using System;

namespace MachineInterface
{
    public class cMachineEnabledEventArgs
        : EventArgs
    {
        private iMachine m_Machine;
        public iMachine Machine
        {
            get { return m_Machine; }
        }

        private bool m_bEnabled;
        public bool Enabled
        {
            get { return m_bEnabled; }
        }

        public cMachineEnabledEventArgs(
            iMachine machine,
            bool enabled)
        {
            this.m_Machine = machine;
            this.m_bEnabled = enabled;
        }
    }

}
