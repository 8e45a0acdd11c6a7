/*
 * Runs a server and its own remote client in one process, so one command sends an SMS through the
 * whole remoting path. The constructor registers the server. Main then gets a portal proxy over
 * TCP and registers a CallbackClient with its handlers. It asks the portal to send the SMS and
 * waits up to five seconds for the client's SMS event before unregistering. The SendSMS override
 * turns the request into a client broadcast, so the round trip completes without a modem.
 */
using System;
using System.Threading;

using Valmebex.ATSMS.Remote.SMS;

namespace Valmebex.ATSMS.Remote.Example
{
    /// <summary>
    /// Both sides in one process: a minimal SMS service that publishes the portal on this machine,
    /// and a client that asks it through TCP to send an SMS and gets the message back as an event.
    /// </summary>
    public class ExampleServer : ServerBase
    {
        public ExampleServer() {
            // Registering here, before Main asks for the portal proxy, is what gives that proxy a
            // server to forward to; Unregister at the end of Main undoes it.
            Register();
        }

        /// <summary>
        /// Reached through ServerPortal.SendSMS; countryCode and loggerType are not used here.
        /// </summary>
        public override void SendSMS(String countryCode, String msg, String phoneNumber, String loggerType) {
            ATSMSMessage sms = new ATSMSMessage(phoneNumber, msg, ATSMSMessage.MessageStatus.Send);
            Console.WriteLine("PDU: " + sms.ConvertToPDU());
            // This broadcast fires the client's SMSMessageReceived handler in Main, and that
            // handler releases Main's wait.
            ClientMessage(ATSMSMessage.MessageType.Send, sms);
        }
        public override void Message(ServerMessage msg) {
            Console.WriteLine("Server: " + msg.Message);
        }
        public override void LogMessage(String type, String msg) {
            Console.WriteLine(type + ": " + msg);
        }

        public static int Main(String[] args) {
            // Both the phone number and the text are required; anything missing ends with exit
            // code 1 before a server is created.
            if( args.Length < 2 ) {
                Console.WriteLine("Usage: mono Valmebex.ATSMS.Remote.Example.exe <phone number> <text>");
                return 1;
            }
            ExampleServer server = new ExampleServer();

            // Activator.GetObject only builds a proxy and makes no network call, so a wrong
            // address first shows up at RegisterClient.
            ServerPortal portal = (ServerPortal)Activator.GetObject(typeof(ServerPortal), "tcp://localhost:8082/ServerPortal");
            // Starts unsignalled; only the SMS handler sets it.
            ManualResetEvent received = new ManualResetEvent(false);
            CallbackClient client = new CallbackClient("Example");
            client.MessageReceived += delegate(ServerMessage msg) {
                Console.WriteLine("Client got message: " + msg.Message);
            };
            client.SMSMessageReceived += delegate(ATSMSMessage.MessageType type, ATSMSMessage msg) {
                Console.WriteLine("Client got SMS ({0}) for {1}: {2}", type, msg.PhoneNumber, msg.Message);
                received.Set();
            };
            // The client is registered after its handlers are attached, so the broadcast caused by
            // SendSMS finds them in place.
            portal.RegisterClient(client);
            // The portal takes the text before the number, hence args[1] before args[0]; the
            // country code is left empty.
            portal.SendSMS("", args[1], args[0], "Example");
            // The timeout result is ignored, so the program still exits with 0 when no SMS comes
            // back within 5000 ms.
            received.WaitOne(5000);

            server.Unregister();
            return 0;
        }
    }
}
