using Valmebex.ATSMS.Remote.ServerProperties;
using Xunit;

namespace Valmebex.ATSMS.Remote.Tests
{
    public class TestModem : ModemProperties
    {
        public override string[] GetPortNames() {
            return new[] { "COM1" };
        }
    }
}
