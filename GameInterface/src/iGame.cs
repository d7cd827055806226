/*
 * Describes a game by name, root directory, sector size and configurations, with one settable
 * active configuration.
 */
using System.Collections.Generic;

namespace GameInterface
{
  public interface iGame
  {
    string Name { get; }
    string RootDirectory { get; }
    float SectorSize { get; }
    List<cConfiguration> Configurations { get; }
    cConfiguration ActiveConfiguration { get; set; }
  }
}
