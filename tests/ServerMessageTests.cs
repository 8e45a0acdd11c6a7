/*
 * Tests ServerMessage's tab-separated text form. It checks Pack and Unpack round trips, the short
 * three-field and full seven-field layouts Unpack accepts, and the fallback that keeps any other
 * line whole as the text. It also checks that a bad timestamp is replaced by the current time with
 * a console report. Copy is tested to keep everything Pack writes while resetting JustLogIt.
 */
using System;
using Xunit;

namespace Valmebex.ATSMS.Remote.Tests
{
    public class ServerMessageTests
    {
        [Fact]
        public void UnpackReadsBackWhatPackWrites() {
            ServerMessage msg = new ServerMessage(ServerMessage.SourceType.Modem, "text", ServerMessage.MessageType.Warning) { LoggerType = "GUI", AdditionalInfo = "info", Time = new DateTime(2002, 8, 26, 19, 37, 41) };
            ServerMessage unpacked = ServerMessage.Unpack(ServerMessage.Pack(msg));
            Assert.Equal(new object[] { msg.Time, msg.MsgType, msg.Source, msg.LoggerType, msg.Message, msg.AdditionalInfo },
                         new object[] { unpacked.Time, unpacked.MsgType, unpacked.Source, unpacked.LoggerType, unpacked.Message, unpacked.AdditionalInfo });
        }

        [Fact]
        public void UnpackReadsTheShortAndTheFullForm() {
            // Short form: time, type and text; the other fields keep their defaults.
            ServerMessage msg = ServerMessage.Unpack("26/08/2002 19:37:41\tWarning\tlow signal");
            Assert.Equal(new DateTime(2002, 8, 26, 19, 37, 41), msg.Time);
            Assert.Equal(ServerMessage.MessageType.Warning, msg.MsgType);
            Assert.Equal("low signal", msg.Message);

            // In the full form the third field is expected to be skipped; source, logger, text and
            // extra info follow it.
            msg = ServerMessage.Unpack("26/08/2002 19:37:41\tError\tskipped\tModem\tGUI\tport closed\tCOM1");
            Assert.Equal(new DateTime(2002, 8, 26, 19, 37, 41), msg.Time);
            Assert.Equal(ServerMessage.MessageType.Error, msg.MsgType);
            Assert.Equal("Modem GUI port closed COM1", msg.Source + " " + msg.LoggerType + " " + msg.Message + " " + msg.AdditionalInfo);
        }

        [Fact]
        public void UnpackKeepsAnyOtherLayoutAsTheText() {
            // One line has no leading time and the other an unknown type name; neither layout
            // matches, so each is kept whole as the text.
            foreach (String line in new[] { "Warning\tModem\tGUI\ttext\tinfo", "26/08/2002 19:37:41\tLoud\ttext" }) {
                Assert.Equal(line, ServerMessage.Unpack(line).Message);
            }
        }

        [Fact]
        public void UnpackOfABadDateReportsItAndTakesTheCurrentTime() {
            ServerMessage msg = null;
            Assert.NotEmpty(TestServer.ConsoleOutput(() => msg = ServerMessage.Unpack("yesterday\tWarning\tlow signal")));
            // The one-minute window allows for the time between Unpack and this check.
            Assert.InRange(msg.Time, DateTime.Now.AddMinutes(-1), DateTime.Now);
            Assert.Equal("low signal", msg.Message);
        }

        [Fact]
        public void CopyDropsJustLogIt() {
            ServerMessage msg = new ServerMessage(ServerMessage.SourceType.Modem, "text", ServerMessage.MessageType.Warning) { LoggerType = "GUI", AdditionalInfo = "info", JustLogIt = true };
            ServerMessage copy = ServerMessage.Copy(msg);
            Assert.False(copy.JustLogIt);
            Assert.Equal(msg.Time, copy.Time);
            // Equal packed forms show JustLogIt is not part of what Pack writes.
            Assert.Equal(ServerMessage.Pack(msg), ServerMessage.Pack(copy));
        }
    }
}
