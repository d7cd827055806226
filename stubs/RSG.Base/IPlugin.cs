// Stand-in for the maker's shared library RSG.Base, which no registry serves: the plug-in
// interface that a host reads a plug-in's identity through.
using System;

namespace RSG.Base.Plugins
{
    public interface IPlugin
    {
        string Name { get; }
        Version Version { get; }
        string Description { get; }
    }
}
