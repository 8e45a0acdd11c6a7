/*
 * Tests the remoting path from end to end. Each test starts a TestServer on its own port, gets a
 * portal proxy from Connect, and checks that portal calls reach the server's overrides and that
 * server broadcasts reach a CallbackClient's events. FullServer answers each call with a value
 * derived from its arguments and records each void call in Calls, so every value can be traced
 * back through the proxy. Tests that use a plain TestServer check the defaults: publishing on the
 * default port, NotImplementedException for calls not overridden, and client registration
 * messages. Separate ports keep tests from competing for one listener.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Valmebex.ATSMS.Remote.Props;
using Valmebex.ATSMS.Remote.ServerProperties;
using Valmebex.ATSMS.Remote.SMS;
using Xunit;
using MessageStatus = Valmebex.ATSMS.Remote.SMS.ATSMSMessage.MessageStatus;
using MessageType = Valmebex.ATSMS.Remote.SMS.ATSMSMessage.MessageType;

namespace Valmebex.ATSMS.Remote.Tests
{
    public class RemotingTests
    {
        private class FullServer : TestServer
        {
            /// <summary>
            /// Each void override appends one space-joined line, in call order, so a test can check
            /// both the arguments and the order of calls.
            /// </summary>
            public readonly List<String> Calls = new List<String>();
            public FullServer(int port) : base(port) {}

            public override Object GetProperties(Type objectType) {
                // Returning the type's name shows which type crossed the proxy without building a
                // real property object.
                return objectType.Name;
            }
            public override Boolean SaveProperties(BaseProperties properties) {
                // True only for a TestModem, so a true result shows the server saw the argument as
                // that type.
                return properties is TestModem;
            }
            public override void SendSMS(String countryCode, String msg, String phoneNumber, String loggerType) {
                Calls.Add(String.Join(" ", "SendSMS", countryCode, msg, phoneNumber, loggerType));
            }
            public override String[] GetAppLogMessages(int totalMessages) {
                // An array of the requested length holding nulls; only its length is checked.
                return new String[totalMessages];
            }
            public override List<ATSMSMessage> GetMessages(String strExpressionCondition, PageInfo info, out int intTotalMessages) {
                // Folds both paging values into the total: page 2 of size 25 gives 2 * 100 + 25 =
                // 225, which the test asserts.
                intTotalMessages = info.PageIndex * 100 + info.PageSize;
                // The filter expression comes back as the message text, showing it arrived
                // unchanged.
                return new List<ATSMSMessage> { new ATSMSMessage("+1", strExpressionCondition, MessageStatus.Received) };
            }
            public override List<ATSMSMessage> GetArchiveMessages(FileInfo archiveFile, String strExpressionCondition, PageInfo info, out int intTotalMessages) {
                intTotalMessages = info.PageSize;
                // The archive file's name comes back as the message text, showing the FileInfo
                // crossed the proxy; the total is just PageSize.
                return new List<ATSMSMessage> { new ATSMSMessage("+1", archiveFile.Name, MessageStatus.Received) };
            }
            public override List<String> GetArchiveFiles() {
                return new List<String> { "archive.xml" };
            }
            public override void UpdateSMSArchiveStatus(String file, List<ATSMSMessage> msgs, MessageType type, MessageStatus newStatus) {
                // Reads msgs[0], so these recording overrides expect a non-empty list.
                Calls.Add(String.Join(" ", "Archive", file, msgs[0].Message, type, newStatus));
            }
            public override void UpdateSMSMessageStatus(List<ATSMSMessage> msgs, MessageType type, MessageStatus newStatus) {
                Calls.Add(String.Join(" ", "Status", msgs[0].Message, type, newStatus));
            }
            public override Boolean Start() {
                return true;
            }
            public override Boolean Stop() {
                return true;
            }
            public override Boolean Started() {
                return true;
            }
        }

        [Fact]
        public void RegisterPublishesThePortalOnTheDefaultPortAndUnregisterClosesIt() {
            // Port 0 is expected to mean the default port, which the check after disposal probes;
            // a server with no versions added should report an empty list.
            using (TestServer server = new TestServer(0)) {
                Assert.Empty(server.Connect().GetVersionInfo());
            }
            // Once the server is disposed, a new TCP connection to the default port must be
            // refused.
            Assert.Throws<SocketException>(() => new TcpClient("localhost", 8082));
        }

        [Fact]
        public void PortalCallsReachTheServersOverrides() {
            using (FullServer server = new FullServer(18102)) {
                ServerPortal portal = server.Connect();
                // Called first, so its line must head Calls in the assertion below.
                portal.SendSMS("972", "hello", "+12345", "GUI");
                int total;
                List<ATSMSMessage> msgs = portal.GetMessages("Status='Sent'", new PageInfo { PageIndex = 2, PageSize = 25 }, out total);
                Assert.Equal("Status='Sent'", msgs[0].Message);
                Assert.Equal(225, total);
                // PageIndex stays 0 and FullServer returns PageSize as the total, so 10 is
                // expected.
                msgs = portal.GetArchiveMessages(new FileInfo("archive.xml"), "", new PageInfo { PageSize = 10 }, out total);
                Assert.Equal("archive.xml", msgs[0].Message);
                Assert.Equal(10, total);
                Assert.Equal("TestModem", portal.GetProperties(typeof(TestModem)));
                Assert.True(portal.SaveProperties(new TestModem()));
                // The && short-circuits, so a false Start would leave Stop and Started uncalled;
                // all three return true here.
                Assert.True(portal.Start() && portal.Stop() && portal.Started());
                Assert.Equal(3, portal.GetAppLogMessages(3).Length);
                Assert.Equal(new[] { "archive.xml" }, portal.GetArchiveFiles());
                // msgs now holds the archive result, whose text is the archive file's name; that
                // is why the Status and Archive lines contain it.
                portal.UpdateSMSMessageStatus(msgs, MessageType.Received, MessageStatus.Processed);
                portal.UpdateSMSArchiveStatus("archive.xml", msgs, MessageType.Received, MessageStatus.Delete);
                portal.LogMessage("Warning", "low signal");
                // FullServer doesn't override LogMessage or Message, so their effect is read from
                // TestServer's Log and Messages.
                portal.Message(new ServerMessage(ServerMessage.SourceType.Client, "hi"));

                Assert.Equal(new[] { "SendSMS 972 hello +12345 GUI", "Status archive.xml Received Processed",
                                     "Archive archive.xml archive.xml Received Delete" }, server.Calls);
                // The log line is the type, a space and the text.
                Assert.Contains("Warning low signal", server.Log);
                Assert.Equal("hi", server.Messages.Last().Message);
            }
        }

        [Fact]
        public void PortalCallLeftOutAnswersNotImplemented() {
            using (TestServer server = new TestServer(18103)) {
                // A plain TestServer is expected to answer Start with NotImplementedException,
                // thrown back to the caller through the proxy.
                Assert.Throws<NotImplementedException>(() => server.Connect().Start());
            }
        }

        [Fact]
        public void BroadcastsRaiseTheClientsEvents() {
            using (TestServer server = new TestServer(18104)) {
                // Handlers may run on threads other than the test's, so events go into a
                // thread-safe collection that the test takes from with a timeout.
                BlockingCollection<String> events = new BlockingCollection<String>();
                CallbackClient client = new CallbackClient("gui");
                // Two handlers an event: each must get the broadcast.
                for (int i = 0; i < 2; i++) {
                    // The expected lines show an ATSMSMessage turning into just its text when
                    // concatenated.
                    client.SMSStatusChanged += (type, msgs, status) => events.Add("status " + type + " " + msgs[0] + " " + status);
                    client.ModemStatusChanged += status => events.Add("modem " + status);
                    // The cast works because the object broadcast below is a TestModem.
                    client.UpdateProperties += properties => events.Add("properties " + ((ModemProperties)properties).Operator);
                    client.MessageReceived += msg => events.Add("message " + msg);
                    client.SMSMessageReceived += (type, msg) => events.Add("sms " + type + " " + msg);
                    client.ArchiveSMSMessageReceived += (file, type, msg) => events.Add("archive " + file + " " + type + " " + msg);
                    client.SignalStrengthChanged += strength => events.Add("signal " + strength);
                    client.RegistrationStatusChanged += (status, registered) => events.Add("registration " + status + " " + registered);
                    client.NetworkOperatorChanged += name => events.Add("operator " + name);
                }
                // Registered only after all handlers are attached, so no broadcast below can miss
                // one.
                server.Connect().RegisterClient(client);

                ATSMSMessage sms = new ATSMSMessage("+12345", "hello", MessageStatus.Send);
                // Nine broadcasts follow, one for each event type the client exposes.
                server.StatusChanged(MessageType.Send, new List<ATSMSMessage> { sms }, MessageStatus.Sent);
                server.UpdateModemState("Connected");
                server.UpdateProperties(new TestModem { Operator = "CellCom" });
                server.ClientMessage(new ServerMessage(ServerMessage.SourceType.Modem, "ready"));
                server.ClientMessage(MessageType.Received, sms);
                server.ClientArchiveMessage("archive.xml", MessageType.Send, sms);
                server.SendSignalStrength(12);
                server.SendRegistrationState("Registered", true);
                server.SendNetworkOperator("Pelephone");

                List<String> received = new List<String>();
                String e;
                // Nine broadcasts times two handlers gives 18 events. Each take waits up to 5000
                // ms, so a missing event ends the loop and fails the comparison instead of
                // hanging.
                while (received.Count < 18 && events.TryTake(out e, 5000))
                    received.Add(e);
                // Handlers may fire in any order, so the events are sorted by ordinal comparison.
                // The expected list is already in that order, and SelectMany doubles each line to
                // match the two handlers.
                received.Sort(StringComparer.Ordinal);
                Assert.Equal(new[] { "archive archive.xml Send hello", "message ready", "modem Connected",
                                     "operator Pelephone", "properties CellCom", "registration Registered True",
                                     "signal 12", "sms Received hello", "status Send hello Sent" }.SelectMany(line => new[] { line, line }), received);
            }
        }

        [Fact]
        public void PingRegistersAnUnknownClientAndUnRegisterClientRemovesIt() {
            using (TestServer server = new TestServer(18105)) {
                ServerPortal portal = server.Connect();
                CallbackClient client = new CallbackClient("gui");
                // The first ping from a client the server doesn't know registers it and returns
                // ReConnected; the next returns Successful.
                Assert.Equal(ServerBase.PingReponse.ReConnected, portal.Ping(client));
                Assert.Equal(ServerBase.PingReponse.Successful, portal.Ping(client));
                portal.UnRegisterClient(client);
                // After UnRegisterClient the client is unknown again, so the ping re-registers it.
                Assert.Equal(ServerBase.PingReponse.ReConnected, portal.Ping(client));
                // Each registration change is expected to leave one message naming the client, in
                // order.
                Assert.Equal(new[] { "Register Client (gui)", "Unregister Client (gui)", "Register Client (gui)" },
                             server.Messages.Select(m => m.Message));
            }
        }

        [Fact]
        public void ClientWhoseCallFailsIsRemoved() {
            using (TestServer server = new TestServer(18106)) {
                // A proxy to an object nobody published: registering it makes no call to it, so
                // the failure only appears at the first broadcast.
                server.RegisterClient((CallbackClient)Activator.GetObject(typeof(CallbackClient), "tcp://localhost:18106/NoClient"));
                server.UpdateModemState("Connected");
                server.UpdateModemState("Connected");
                // Two broadcasts but a single removal warning: the failing client is expected to
                // be dropped on the first broadcast, so the second no longer reaches it.
                Assert.Single(server.Log, line => line == "Warning Client Has Been Removed");
            }
        }

        [Fact]
        public void VersionInfoReachesTheClient() {
            using (TestServer server = new TestServer(18107)) {
                server.AddVersion(new AssemblyProps("Valmebex.ATSMS.Remote", "1.0.0.0"));
                // The server-side list is expected to come back over the proxy with the one entry
                // added, name and version intact.
                AssemblyProps info = Assert.Single(server.Connect().GetVersionInfo());
                Assert.Equal("Valmebex.ATSMS.Remote 1.0.0.0", info.Name + " " + info.Version);
            }
        }

        [Fact]
        public void ErrorReachesTheServersMessage() {
            using (TestServer server = new TestServer(18108)) {
                // Uses the static in-process portal, not a proxy, so Error finds
                // ServerBase.Instance set by this test's server.
                ServerPortal.Instance.Error(ServerMessage.SourceType.Modem, new InvalidOperationException("port closed"));
                ServerMessage msg = Assert.Single(server.Messages);
                Assert.Equal(ServerMessage.MessageType.Exception, msg.MsgType);
                Assert.Equal(ServerMessage.SourceType.Modem, msg.Source);
                // StartsWith because the message may carry more than the exception's own text.
                Assert.StartsWith("port closed", msg.Message);
            }
        }

        [Fact]
        public void ErrorWithNoServerWritesToTheConsole() {
            // No TestServer is created here, so Error is expected to take the console branch;
            // ConsoleOutput captures what it prints.
            Assert.Contains("port closed", TestServer.ConsoleOutput(() =>
                ServerPortal.Instance.Error(ServerMessage.SourceType.Modem, new InvalidOperationException("port closed"))));
        }
    }
}
