using System;

namespace Valmebex.ATSMS.Remote.Props
{
    /// <summary>
    /// Name and version of one assembly, as GetVersionInfo hands them to clients.
    /// </summary>
    [Serializable]
    public class AssemblyProps
    {
        public AssemblyProps(String name, String version) {
            this.Name = name;
            this.Version = version;
        }

        public String Name { get; private set; }
        public String Version { get; private set; }
    }
}
