/*
 * Hosts the server side of a .NET Remoting link and fans notifications out to every registered
 * CallbackClient. Register opens a TCP channel and publishes ServerPortal as a singleton, and
 * Unregister closes the channel. RegisterClient, UnRegisterClient and Ping maintain the client
 * list under LockRegister. Each public GUI callback pairs with a private overload that unpacks an
 * object array and calls one CallbackClient method, and ClientRegisteringVoid runs that overload
 * for each client and drops the clients that fail. The virtual server operations throw
 * NotImplementedException until a subclass overrides them, and the constructor publishes the
 * newest instance through the static Instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters;
using System.Collections;
using System.Runtime.Remoting.Channels.Tcp;
using System.Net.Sockets;

using Valmebex.ATSMS.Remote.SMS;
using Valmebex.ATSMS.Remote.ServerProperties;
using Valmebex.ATSMS.Remote.Props;

namespace Valmebex.ATSMS.Remote
{
	public class ServerBase
	{
        /// <summary>
        /// Each construction overwrites the shared instance, so Instance refers to the server
        /// created most recently.
        /// </summary>
        public ServerBase() {
            m_Instance = this;
        }

        #region Overridable (Server properties)
        /// <summary>
        /// Message and LogMessage are also called by the registration and broadcast code below,
        /// which therefore relies on a subclass overriding them.
        /// </summary>
        public virtual void Message(ServerMessage msg) {
            throw Exception(MethodBase.GetCurrentMethod());
        }
        public virtual Object GetProperties(Type objectType) {
            throw Exception(MethodBase.GetCurrentMethod());
        }
        public virtual Boolean SaveProperties(BaseProperties properties) {
            throw Exception(MethodBase.GetCurrentMethod());
        }
        public virtual void SendSMS(String countryCode, String msg, String phoneNumber, String loggerType) {
            throw Exception(MethodBase.GetCurrentMethod());
        }
        public virtual String[] GetAppLogMessages(int totalMessages) {
            throw Exception(MethodBase.GetCurrentMethod());
        }
        public virtual List<ATSMSMessage> GetMessages(String strExpressionCondition, PageInfo info
                                                     , out int intTotalMessages) {
            throw Exception(MethodBase.GetCurrentMethod());
        }
        public virtual List<ATSMSMessage> GetArchiveMessages(System.IO.FileInfo archiveFile, String strExpressionCondition, PageInfo info
                                                            , out int intTotalMessages) {
            throw Exception(MethodBase.GetCurrentMethod());
        }
        public virtual List<String> GetArchiveFiles() {
            throw Exception(MethodBase.GetCurrentMethod());
        }
        public virtual void UpdateSMSArchiveStatus(String file, List<ATSMSMessage> msgs, ATSMSMessage.MessageType type, ATSMSMessage.MessageStatus newStatus) {
            throw Exception(MethodBase.GetCurrentMethod());
        }
        public virtual void UpdateSMSMessageStatus(List<ATSMSMessage> msgs, ATSMSMessage.MessageType type, ATSMSMessage.MessageStatus newStatus) {
            throw Exception(MethodBase.GetCurrentMethod());            
        }
        public virtual Boolean Start() {
            throw Exception(MethodBase.GetCurrentMethod());
        }
        public virtual Boolean Stop() {
            throw Exception(MethodBase.GetCurrentMethod());
        }
        public virtual Boolean Started() {
            throw Exception(MethodBase.GetCurrentMethod());
        }
        public virtual void LogMessage(String type, String msg) {
            throw Exception(MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// MethodBase.ToString yields the signature, e.g. "Boolean Start()", so the exception names
        /// the member that has no override.
        /// </summary>
        private NotImplementedException Exception(MethodBase method) {
            return new NotImplementedException(method.ToString());
        }
        #endregion

        #region Register & Unregister
        /// <summary>
        /// Uses binary formatters on both sides. Setting TypeFilterLevel.Full on the server sink
        /// lets remoting deserialize object references that clients pass in, such as the
        /// CallbackClient given to RegisterClient; the default Low level refuses them.
        /// </summary>
        protected void Register() {
            try {
                BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
                BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
                serverProvider.TypeFilterLevel = TypeFilterLevel.Full;

                IDictionary channelProperties = new Hashtable();
                channelProperties["port"] = GetServicePort();
                channelProperties["typeFilterLevel"] = serverProvider.TypeFilterLevel;

                m_Channel = new TcpChannel(channelProperties, clientProvider, serverProvider);
                // Registering a channel under a name already in use throws, so a second Register
                // needs Unregister to run first; the broadcast helper calls them in that order.
                ChannelServices.RegisterChannel(m_Channel, false);
                // Mono refuses a second registration of the URI, as Unregister then Register again makes.
                if (!Array.Exists(RemotingConfiguration.GetRegisteredWellKnownServiceTypes(), entry => entry.ObjectUri == "ServerPortal"))
                    RemotingConfiguration.RegisterWellKnownServiceType(typeof(ServerPortal), "ServerPortal", WellKnownObjectMode.Singleton);
            }
            catch( Exception ex )
            {
                LogMessage(ServerMessage.MessageType.Exception.ToString(), ex.GetType().ToString() + " : " + MethodBase.GetCurrentMethod().Name + " : " + ex.Message );
                // After logging, the exception is rethrown, so the caller still sees the failure.
                throw ex;
            }
        }

        /// <summary>
        /// Failures are only logged, so a caller such as the broadcast helper always goes on to
        /// Register.
        /// </summary>
        protected void Unregister() {
            try
            {
                ChannelServices.UnregisterChannel(m_Channel);
            }
            catch( Exception ex )
            {
                LogMessage(ServerMessage.MessageType.Exception.ToString(), ex.GetType().ToString() + " : " + MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Subclasses override this to listen on a different port.
        /// </summary>
        protected virtual Int32 GetServicePort()
        {
            return 8082;
        }

        #endregion

        #region Client Delegate Helper

        /// <summary>
        /// Pairs a client with the exception its notification raised, so that its removal can wait
        /// until the client list is no longer being walked.
        /// </summary>
        protected class ClientException
        {
            public Exception Exception { get; private set; }
            public CallbackClient Client { get; private set; }
            public ClientException(Exception ex, CallbackClient client) {
                this.Exception = ex;
                this.Client = client;
            }
        }
        
        /// <summary>
        /// The params array is passed straight through, so objects[0] in a target is the first
        /// element the public wrapper packed.
        /// </summary>
        private delegate void ClientRegisteringVoidDelegate(CallbackClient client, params object[] objects);
        /// <summary>
        /// Broadcasts one notification by calling del once per registered client under
        /// LockRegister. A SocketException is logged, and the TCP channel is then re-created by
        /// Unregister followed by Register. Any failure marks the client for removal. Removal runs
        /// in finally, after the lock is released and the ForEach has finished, because changing
        /// m_CallbackClients inside List.ForEach makes it throw InvalidOperationException. If
        /// Register itself throws, the walk stops, the outer catch logs the error, and the clients
        /// marked so far are still removed.
        /// </summary>
        private void ClientRegisteringVoid(ClientRegisteringVoidDelegate del, params Object[] objects) {
            List<ClientException> removeClients = new List<ClientException>();
                    
            try {                                
                lock( LockRegister ) {                                        
                    m_CallbackClients.ForEach(delegate(CallbackClient client) {
                        try {
                            del(client, objects);
                        }
                        catch( SocketException ex ) {
                            LogMessage(ServerMessage.MessageType.Exception.ToString(), ex.GetType().ToString() + " : " + del.Method.Name + " : " + ex.Message);                                    
                            Unregister();
                            Register();
                            removeClients.Add(new ClientException(ex, client));
                        }
                        catch (Exception ex) {                                    
                            removeClients.Add(new ClientException(ex, client));                                                                        
                        }
                    });                
                }
            }
            catch (Exception ex) {
                LogMessage(ServerMessage.MessageType.Exception.ToString(), ex.GetType().ToString() + " : " + del.Method.Name + " : " + ex.Message);
            }
            finally {
                removeClients.ForEach(delegate(ClientException clientException) {
                    UnRegisterClient(clientException.Client);
                    LogMessage(ServerMessage.MessageType.Warning.ToString(), "Client Has Been Removed");
                    LogMessage(ServerMessage.MessageType.Exception.ToString(), clientException.Exception.GetType().ToString() + " : " + del.Method.Name + " : " + clientException.Exception.Message);
                });
                removeClients.Clear();
            }
        }
        #endregion

        #region GUI Callbacks
        /// <summary>
        /// Each public callback wraps its private namesake in the delegate; the compiler picks the
        /// overload whose parameters match ClientRegisteringVoidDelegate. The array order must
        /// match the casts in the target, here type, msgs and newStatus at indices 0 to 2.
        /// </summary>
        public void StatusChanged(ATSMSMessage.MessageType type, List<ATSMSMessage> msgs, ATSMSMessage.MessageStatus newStatus) {
                ClientRegisteringVoidDelegate del = new ClientRegisteringVoidDelegate(StatusChanged);
                ClientRegisteringVoid(del, new Object[]{type, msgs, newStatus});

        }
        /// <summary>
        /// A wrongly shaped array makes these casts throw, which the broadcast helper treats like a
        /// failed client and removes that client.
        /// </summary>
        private void StatusChanged(CallbackClient client, params object[] objects) {
            client.UpdateSMSStatus((ATSMSMessage.MessageType)objects[0],
                                   (List<ATSMSMessage>)objects[1],
                                   (ATSMSMessage.MessageStatus)objects[2]);
        }

        public void UpdateModemState(String modemState) {
                ClientRegisteringVoidDelegate del = new ClientRegisteringVoidDelegate(UpdateModemState);
                ClientRegisteringVoid(del, new Object[]{modemState});            
        }
        private void UpdateModemState(CallbackClient client, params object[] objects) {
            client.UpdateModemStatus((String)objects[0]);
        }

        public void UpdateProperties(BaseProperties controller) {
                ClientRegisteringVoidDelegate del = new ClientRegisteringVoidDelegate(UpdateProperties);
                ClientRegisteringVoid(del, new Object[] { controller });
        }
        private void UpdateProperties(CallbackClient client, params object[] objects) {
            client.Update((ServerProperties.BaseProperties)objects[0]);
        }

        public void ClientMessage(ServerMessage msg) {
                ClientRegisteringVoidDelegate del = new ClientRegisteringVoidDelegate(ClientMessage);
                ClientRegisteringVoid(del, new Object[]{msg});
        }
        private void ClientMessage(CallbackClient client, params object[] objects) {
            client.Send((ServerMessage)objects[0]);
        }

        /// <summary>
        /// This overload of ClientMessage targets ClientSMSMessage, because the private
        /// ClientMessage already takes the (CallbackClient, object[]) signature.
        /// </summary>
        public void ClientMessage(ATSMSMessage.MessageType type, ATSMSMessage msg) {
                ClientRegisteringVoidDelegate del = new ClientRegisteringVoidDelegate(ClientSMSMessage);
                ClientRegisteringVoid(del, new Object[]{type, msg});
        }
        private void ClientSMSMessage(CallbackClient client, params object[] objects) {
            // Send's Boolean result, which says whether any handler was subscribed, is discarded
            // here.
            client.Send((ATSMSMessage.MessageType)objects[0], (ATSMSMessage)objects[1]);
        }

        public void ClientArchiveMessage(String filename, ATSMSMessage.MessageType type, ATSMSMessage msg) {
                ClientRegisteringVoidDelegate del = new ClientRegisteringVoidDelegate(ClientArchiveMessage);
                ClientRegisteringVoid(del, new Object[]{filename, type, msg});
        }
        private void ClientArchiveMessage(CallbackClient client, params object[] objects) {
            client.SendArchive((String)objects[0], (ATSMSMessage.MessageType)objects[1], (ATSMSMessage)objects[2]);
        }

        public enum PingReponse { Successful, Failed, ReConnected }
        /// <summary>
        /// Matches on ID rather than on reference, unlike RegisterClient. If no registered client
        /// carries that ID, the given client is registered and ReConnected is returned; this method
        /// never returns Failed.
        /// </summary>
        public PingReponse Ping(CallbackClient client) {
            PingReponse response = PingReponse.Successful;

            bool exists = true;
            lock(LockRegister)
            {
                exists = m_CallbackClients.Exists(delegate(CallbackClient connectedClient){
                    return client.ID == connectedClient.ID;
                });
            }

            if( !exists ) {
                RegisterClient(client);
                response = PingReponse.ReConnected;
            }

            return response;
        }

        public void SendSignalStrength(Single signalStrength) {
            ClientRegisteringVoidDelegate del = new ClientRegisteringVoidDelegate(SendSignalStrength);
            ClientRegisteringVoid(del, new Object[] { signalStrength });
        }
        private void SendSignalStrength(CallbackClient client, params object[] objects) {
            client.UpdateSignalStrength((Single)objects[0]);
        }

        public void SendRegistrationState(String status, Boolean isRegistered) {
            ClientRegisteringVoidDelegate del = new ClientRegisteringVoidDelegate(SendRegistrationState);
            ClientRegisteringVoid(del, new Object[] { status, isRegistered });
        }
        private void SendRegistrationState(CallbackClient client, params object[] objects) {
            client.UpdateRegistrationStatus((String)objects[0], (Boolean)objects[1]);
        }

        public void SendNetworkOperator(String operatorName) {
            ClientRegisteringVoidDelegate del = new ClientRegisteringVoidDelegate(SendNetworkOperator);
            ClientRegisteringVoid(del, new Object[] { operatorName });
        }
        private void SendNetworkOperator(CallbackClient client, params object[] objects) {
            client.UpdateNetworOperator((String)objects[0]);
        }

        /// <summary>
        /// Ignores a client that is already in the list by reference and returns early. Otherwise
        /// it adds the client and reports it through Message while still holding the lock. If
        /// Message throws, the client stays added and the exception is only logged.
        /// </summary>
        public virtual void RegisterClient(CallbackClient client) {
            try {
                lock(LockRegister) {
                    foreach(CallbackClient clientItem in m_CallbackClients) {
                        if(clientItem == client) {
                            return;
                        }
                    }
                    m_CallbackClients.Add(client);
                    Message(new ServerMessage(ServerMessage.SourceType.Remoting, String.Format("Register Client ({0})", client.ID), ServerMessage.MessageType.Debug));                    
                }
            }
            catch( Exception ex ) {
                LogMessage(ServerMessage.MessageType.Exception.ToString(), MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
        /// <summary>
        /// Remove compares entries with Equals. If that throws, the fallback probes every entry
        /// with ToString and drops each one whose call fails, whether or not it is the given
        /// client.
        /// </summary>
        public void UnRegisterClient(CallbackClient client) {
            try {
                lock(LockRegister) {
                    try {
                        m_CallbackClients.Remove(client);
                    }
                    catch
                    {
                        for (int i = 0; i < m_CallbackClients.Count; i++)
                        {
                            try
                            {
                                m_CallbackClients[i].ToString();
                            }
                            catch
                            {
                                if (i < m_CallbackClients.Count)
                                {
                                    m_CallbackClients.RemoveAt(i);
                                    // Stepping i back makes the loop test the entry that RemoveAt
                                    // shifted into position i. For example, with entries 0 to 2
                                    // where entry 1 fails, the old entry 2 moves to index 1 and is
                                    // checked next.
                                    i--;
                                }
                            }
                        }
                    }
                }
                // Runs outside the lock and even when the client was not in the list. Reading
                // client.ID goes through the remoting proxy, and if it throws, the outer catch
                // logs the error.
                Message(new ServerMessage(ServerMessage.SourceType.Remoting, String.Format("Unregister Client ({0})", client.ID), ServerMessage.MessageType.Debug));
            }
            catch (Exception ex) {
                LogMessage(ServerMessage.MessageType.Exception.ToString(), MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
        #endregion
        
        /// <summary>
        /// Returns the list itself, not a copy, so changes made by the caller or by AddVersion show
        /// through.
        /// </summary>
        public List<AssemblyProps> GetVersionInfo() {
            return m_VersionInfo;
        }

        /// <summary>
        /// Adds the entry without taking LockRegister and without checking for duplicates.
        /// </summary>
        public void AddVersion(AssemblyProps info) {
            try {
                m_VersionInfo.Add(info);
            }
            catch( Exception ex ) {
                LogMessage(ServerMessage.MessageType.Exception.ToString(), MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
        

        #region Private Variables
        	
		/// <summary>
		/// Shared by all instances and set both by the constructor and by the internal setter.
		/// </summary>
		private static ServerBase m_Instance = null;
        internal static ServerBase Instance { 
            get { return m_Instance; }
            set { m_Instance = value; }
        }
        
        private TcpChannel m_Channel = null;       
        /// <summary>
        /// Every method that reads or changes this list holds LockRegister while doing so.
        /// </summary>
        private List<CallbackClient> m_CallbackClients = new List<CallbackClient>();
        private List<AssemblyProps> m_VersionInfo = new List<AssemblyProps>();
        /// <summary>
        /// Guards m_CallbackClients only; m_VersionInfo is not accessed under it.
        /// </summary>
        private Object LockRegister = new Object();
        #endregion
	}
}
