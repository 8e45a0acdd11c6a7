using Valmebex.ATSMS.Remote.SMS;
using Xunit;

namespace Valmebex.ATSMS.Remote.Tests
{
    public class SMSMessageTests
    {
        [Fact]
        public void ConvertToPDUEncodesNumberAndText() {
            ATSMSMessage msg = new ATSMSMessage("+12345", "hello", ATSMSMessage.MessageStatus.Send);
            Assert.Equal("00110005912143F50000B405E8329BFD06", msg.ConvertToPDU());
        }
    }
}
