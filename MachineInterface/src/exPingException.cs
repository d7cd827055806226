using System;

namespace MachineInterface
{
    /// <summary>
    /// Thrown when a host cannot be pinged.
    /// </summary>
    public class exPingException
        : Exception
    {
        public exPingException(string message)
            : base(message)
        {
        }
    }

}
