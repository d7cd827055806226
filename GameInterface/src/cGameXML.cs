/*
 * Implements iGame as a plain holder. Name, root directory, sector size and configuration list are
 * fixed at construction. Callers can replace the active configuration freely.
 */
using System.Collections.Generic;

namespace GameInterface
{
  public class cGameXML : iGame
  {
    private string m_sName;
    public string Name { get { return m_sName; } }

    private string m_sRoot;
    public string RootDirectory { get { return m_sRoot; } }

    private float m_fSectorSize;
    public float SectorSize { get { return m_fSectorSize; } }

    private List<cConfiguration> m_Configurations;
    public List<cConfiguration> Configurations { get { return m_Configurations; } }

    private cConfiguration m_ActiveConfiguration;
    /// <summary>
    /// Starts null until assigned and is not checked against Configurations.
    /// </summary>
    public cConfiguration ActiveConfiguration
    {
      get { return m_ActiveConfiguration; }
      set { m_ActiveConfiguration = value; }
    }

    public cGameXML(string name, string root, float fSectorSize, List<cConfiguration> configs)
    {
      m_sName = name;
      m_sRoot = root;

      m_fSectorSize = fSectorSize;

      // Keeps the caller's list object, so later changes to that list show through Configurations.
      m_Configurations = configs;
    }
  }
}
