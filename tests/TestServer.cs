/*
 * A ServerBase subclass for tests that listens on a chosen port and records every message and log
 * line it receives in public lists, each guarded by a lock. The port is stored before Register
 * runs, and Dispose unregisters and clears the shared Instance. Connect builds a remoting proxy to
 * that port, and ConsoleOutput captures console writes made during an action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// ServerBase.Instance and Settings.Instance are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valmebex.ATSMS.Remote.Tests
{
    /// <summary>
    /// A server as the library's callers write one: it registers on its own port and keeps what
    /// it is told.
    /// </summary>
    public class TestServer : ServerBase, IDisposable
    {
        /// <summary>
        /// Zero defers to the base class's port.
        /// </summary>
        private readonly int m_Port;
        public readonly List<ServerMessage> Messages = new List<ServerMessage>();
        public readonly List<String> Log = new List<String>();

        public TestServer(int port) {
            // Set before Register so any port lookup made during registration sees it.
            m_Port = port;
            Register();
        }

        protected override int GetServicePort() {
            return m_Port == 0 ? base.GetServicePort() : m_Port;
        }

        public override void Message(ServerMessage msg) {
            lock (Messages) Messages.Add(msg);
        }

        public override void LogMessage(String type, String msg) {
            lock (Log) Log.Add(type + " " + msg);
        }

        public ServerPortal Connect() {
            return (ServerPortal)Activator.GetObject(typeof(ServerPortal), "tcp://localhost:" + GetServicePort() + "/ServerPortal");
        }

        public static String ConsoleOutput(Action action) {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try {
                action();
            }
            finally {
                // Restored in finally so a throwing action cannot leave later tests writing into
                // this buffer.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        public void Dispose() {
            Unregister();
            // Clears the process-wide instance so the next test's server starts without it.
            Instance = null;
        }
    }
}
