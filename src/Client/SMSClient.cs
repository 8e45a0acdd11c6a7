namespace Valmebex.ATSMS.Remote.Client
{
    /// <summary>
    /// The client that a property page loads its properties for.
    /// </summary>
    public class SMSClient
    {
    }
}
