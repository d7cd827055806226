/*
 * Holds one launch setup: a machine, a name, a root directory, an executable and its arguments.
 * All five are set only by the constructor, because the setters are private.
 */
namespace GameInterface
{
  public class cConfiguration
  {
    private string m_sMachine;
    public string Machine { get { return m_sMachine; } private set { m_sMachine = value; } }

    private string m_sName;
    public string Name { get { return m_sName; } private set { m_sName = value; } }

    private string m_sMachineRoot;
    public string MachineRootDirectory { get { return m_sMachineRoot; } private set { m_sMachineRoot = value; } }

    private string m_sExecutable;
    public string Executable { get { return m_sExecutable; } private set { m_sExecutable = value; } }

    private string m_sArguments;
    public string Arguments { get { return m_sArguments; } private set { m_sArguments = value; } }

    public cConfiguration(string machine, string name, string root, string executable, string args)
    {
      // Values are stored as given, with no checks, so null or empty strings pass through
      // unchanged.
      Machine = machine;
      Name = name;
      MachineRootDirectory = root;
      Executable = executable;
      Arguments = args;
    }

    public override string ToString()
    {
      // Shows the machine, then the name, joined by a dash; machine "A" and name "B" give "A - B".
      return string.Format("{0} - {1}", Machine, Name);
    }
  }
}
