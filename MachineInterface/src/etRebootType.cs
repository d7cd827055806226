namespace MachineInterface
{
    public enum etRebootType
    {
        /// <summary>
        /// Best-effort software restart.
        /// </summary>
        Warm,               // Use PSKILL, PSEXEC.. whatever, do what you can.
        /// <summary>
        /// Cuts power to the hardware.
        /// </summary>
        Cold,               // Hardware power off/on.
    }; // etRebootType

}
