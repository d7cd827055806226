/*
 * Event data pairing a machine with an etMachineStatus value for MachineStatusChangeEvent and
 * OnMonitorMachineStateChange; the constructor assigns both fields directly and no setter exists
 * afterwards.
 */
using System;

namespace MachineInterface
{
    public class cMachineStatusEventArgs
        : EventArgs
    {
        private iMachine m_Machine;
        public iMachine Machine
        {
            get { return m_Machine; }
        }

        private etMachineStatus m_Status;
        public etMachineStatus Status
        {
            get { return m_Status; }
        }

        public cMachineStatusEventArgs(
            iMachine machine,
            etMachineStatus status)
        {
            this.m_Machine = machine;
            this.m_Status = status;
        }
    }

}
