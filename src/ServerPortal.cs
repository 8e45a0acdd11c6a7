/*
 * Gives remote callers one well-known object whose methods forward to the process-wide
 * ServerBase.Instance, so a client needs only a portal proxy. The portal has no instance fields,
 * so every instance forwards to the same server. Every method except Error reads
 * ServerBase.Instance without checking it, so those calls need a server to exist first. Error
 * alone falls back to the console when there is none. RemotingTests shows that an override's
 * result or exception comes back to the caller through the portal.
 */
using System;
using System.Collections.Generic;

using Valmebex.ATSMS.Remote.SMS;
using Valmebex.ATSMS.Remote.ServerProperties;
using Valmebex.ATSMS.Remote.Props;

namespace Valmebex.ATSMS.Remote
{
    /// <summary>
    /// The server's face to remote clients: each call is handed on to the running ServerBase.
    /// </summary>
    public class ServerPortal : MarshalByRefObject
    {
        /// <summary>
        /// Used for in-process calls such as Error; it holds no state, so it behaves exactly like
        /// any portal a remote client reaches.
        /// </summary>
        private static ServerPortal m_Instance = new ServerPortal();
        public static ServerPortal Instance {
            get { return m_Instance; }
        }

        /// <summary>
        /// Reports an exception to the server's Message; with no server in the process it is written
        /// to the console.
        /// </summary>
        public void Error(ServerMessage.SourceType source, Exception ex) {
            ServerMessage msg = new ServerMessage(source, ex);
            // This check lets exceptions be reported before a server exists or after it is gone;
            // the text is built first so both paths print the same message.
            if( ServerBase.Instance == null ) {
                Console.WriteLine(msg.Message);
                return;
            }
            ServerBase.Instance.Message(msg);
        }

        #region Clients
        public void RegisterClient(CallbackClient client) {
            // Forward only; what registration does with duplicates or clients whose callbacks fail
            // is decided by the server.
            ServerBase.Instance.RegisterClient(client);
        }
        public void UnRegisterClient(CallbackClient client) {
            ServerBase.Instance.UnRegisterClient(client);
        }
        /// <summary>
        /// RemotingTests expects a ping from an unknown client to register it and return
        /// ReConnected, and a repeat ping to return Successful.
        /// </summary>
        public ServerBase.PingReponse Ping(CallbackClient client) {
            return ServerBase.Instance.Ping(client);
        }
        public List<AssemblyProps> GetVersionInfo() {
            return ServerBase.Instance.GetVersionInfo();
        }
        #endregion

        #region Server
        public void Message(ServerMessage msg) {
            ServerBase.Instance.Message(msg);
        }
        /// <summary>
        /// Returns Object so one method can serve any property type; the caller casts to the type
        /// it asked for.
        /// </summary>
        public Object GetProperties(Type objectType) {
            return ServerBase.Instance.GetProperties(objectType);
        }
        public Boolean SaveProperties(BaseProperties properties) {
            return ServerBase.Instance.SaveProperties(properties);
        }
        public void SendSMS(String countryCode, String msg, String phoneNumber, String loggerType) {
            ServerBase.Instance.SendSMS(countryCode, msg, phoneNumber, loggerType);
        }
        public String[] GetAppLogMessages(int totalMessages) {
            return ServerBase.Instance.GetAppLogMessages(totalMessages);
        }
        /// <summary>
        /// The list holds one page while the out parameter carries the overall count, so a caller
        /// can work out how many pages exist.
        /// </summary>
        public List<ATSMSMessage> GetMessages(String strExpressionCondition, PageInfo info
                                             , out int intTotalMessages) {
            return ServerBase.Instance.GetMessages(strExpressionCondition, info, out intTotalMessages);
        }
        public List<ATSMSMessage> GetArchiveMessages(System.IO.FileInfo archiveFile, String strExpressionCondition, PageInfo info
                                                    , out int intTotalMessages) {
            return ServerBase.Instance.GetArchiveMessages(archiveFile, strExpressionCondition, info, out intTotalMessages);
        }
        public List<String> GetArchiveFiles() {
            return ServerBase.Instance.GetArchiveFiles();
        }
        public void UpdateSMSArchiveStatus(String file, List<ATSMSMessage> msgs, ATSMSMessage.MessageType type, ATSMSMessage.MessageStatus newStatus) {
            ServerBase.Instance.UpdateSMSArchiveStatus(file, msgs, type, newStatus);
        }
        public void UpdateSMSMessageStatus(List<ATSMSMessage> msgs, ATSMSMessage.MessageType type, ATSMSMessage.MessageStatus newStatus) {
            ServerBase.Instance.UpdateSMSMessageStatus(msgs, type, newStatus);
        }
        /// <summary>
        /// Start, Stop and Started pass on the server's answer; a plain TestServer is expected to
        /// throw NotImplementedException back through the portal.
        /// </summary>
        public Boolean Start() {
            return ServerBase.Instance.Start();
        }
        public Boolean Stop() {
            return ServerBase.Instance.Stop();
        }
        public Boolean Started() {
            return ServerBase.Instance.Started();
        }
        public void LogMessage(String type, String msg) {
            ServerBase.Instance.LogMessage(type, msg);
        }
        #endregion
    }
}
