using System;

namespace Valmebex.ATSMS.Remote.ServerProperties
{
    /// <summary>
    /// Base of the server's property sets; clients hold a reference to the server's object.
    /// </summary>
    public abstract class BaseProperties : MarshalByRefObject
    {
    }
}
