/*
 * Receives server notifications on the client side and turns each one into an event raised
 * asynchronously. Because the class derives from MarshalByRefObject, a server that holds a
 * reference calls these Update and Send methods through a remoting proxy, and they run in the
 * client's process. Each public method walks the matching event's invocation list and starts every
 * handler with BeginInvoke, so the call returns without waiting for subscribers. A private End
 * method per event later completes each handler with EndInvoke. ID is fixed at construction and is
 * what the server compares in Ping to tell whether this client is still registered.
 */
using System;
using System.Collections.Generic;
using Valmebex.ATSMS.Remote.SMS;

namespace Valmebex.ATSMS.Remote
{
	public class CallbackClient : MarshalByRefObject
	{
		public event MessageHandler MessageReceived;
		public event SMSMessageHandler SMSMessageReceived;
        public event ArchiveSMSMessageHandler ArchiveSMSMessageReceived;
        public event SignalStrengthChangedHandler SignalStrengthChanged;
        public event UpdatePropertiesHandler UpdateProperties;
        public event NetworOperatorChangedHandler NetworkOperatorChanged;
        public event RegistrationStatusChangedHandler RegistrationStatusChanged;
        public event SMSStatusChangedHandler SMSStatusChanged;
        public event ModemStatusChangedHandler ModemStatusChanged;

        /// <summary>
        /// Set only by the constructor; ServerBase.Ping matches clients on this value rather than
        /// on object reference.
        /// </summary>
        public String ID { get; private set; }

        public CallbackClient(String id) {
            this.ID = id;
        }

        /// <summary>
        /// Returning null gives the object an unlimited remoting lease, so the server's proxy stays
        /// connected however long the client is idle instead of being cut off when a lease expires.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        // BeginInvoke takes a delegate with a single target, so each handler is started on its
        // own and hands itself on to its EndInvoke.
        public void UpdateSMSStatus(ATSMSMessage.MessageType type, List<ATSMSMessage> msgs, ATSMSMessage.MessageStatus newStatus)
        {
            if( SMSStatusChanged != null )
            {
                foreach (SMSStatusChangedHandler handler in SMSStatusChanged.GetInvocationList())
                    handler.BeginInvoke(type, msgs, newStatus, new AsyncCallback(EndSMSUpdate), handler);
            }
        }
        public void UpdateModemStatus(String status)
        {
            if (ModemStatusChanged != null)
            {
                foreach (ModemStatusChangedHandler handler in ModemStatusChanged.GetInvocationList())
                    handler.BeginInvoke(status, new AsyncCallback(EndModemStatusUpdate), handler);
            }
        }
        public void Update(ServerProperties.BaseProperties properties)
        {
            if (UpdateProperties != null)
            {
                foreach (UpdatePropertiesHandler handler in UpdateProperties.GetInvocationList())
                    handler.BeginInvoke(properties, new AsyncCallback(EndUpdate), handler);
            }
        }
        
		/// <summary>
		/// Reports true when at least one subscriber was attached at call time. The handlers have
		/// only been started, so true says nothing about whether they succeeded.
		/// </summary>
		public Boolean Send(ATSMSMessage.MessageType type, ATSMSMessage msg)
		{
            Boolean hasHandlers = false;
			// hasHandlers is set only inside this block, so false means the event had no
			// subscribers and nothing was started.
			if( SMSMessageReceived != null )
			{
                if (SMSMessageReceived != null)
                {
                    foreach (SMSMessageHandler handler in SMSMessageReceived.GetInvocationList())
                        handler.BeginInvoke(type, msg, new AsyncCallback(EndSMSSend), handler);
                }
                hasHandlers = true;
            }

			return hasHandlers;
		}
        /// <summary>
        /// Follows the same contract as Send: true means handlers were started, and false means
        /// nobody had subscribed, so the message reached no one.
        /// </summary>
        public Boolean SendArchive(String filename, ATSMSMessage.MessageType type, ATSMSMessage msg)
        {
            Boolean hasHandlers = false;
            if (ArchiveSMSMessageReceived != null)
            {
                foreach (ArchiveSMSMessageHandler handler in ArchiveSMSMessageReceived.GetInvocationList())
                    handler.BeginInvoke(filename, type, msg, new AsyncCallback(EndArchiveSMSMessage), handler);
                hasHandlers = true;
            }

            return hasHandlers;
        }

        public void Send(ServerMessage msg) 
        {
			if( MessageReceived != null )
			{
                foreach (MessageHandler handler in MessageReceived.GetInvocationList())
                    handler.BeginInvoke(msg, new AsyncCallback(EndSend), handler);
			}
		}

        public void UpdateSignalStrength(Single signalStrength) 
        {
            if (SignalStrengthChanged != null) {
                foreach (SignalStrengthChangedHandler handler in SignalStrengthChanged.GetInvocationList())
                    handler.BeginInvoke(signalStrength, new AsyncCallback(EndSignalStrength), handler);
			}
        }
        public void UpdateNetworOperator(String operatorName) {
            if (NetworkOperatorChanged != null) {
                foreach (NetworOperatorChangedHandler handler in NetworkOperatorChanged.GetInvocationList())
                    handler.BeginInvoke(operatorName, new AsyncCallback(EndNetworOperator), handler);
			}
        }
        public void UpdateRegistrationStatus(String status, Boolean isRegistered) {
            if (RegistrationStatusChanged != null) {
                foreach (RegistrationStatusChangedHandler handler in RegistrationStatusChanged.GetInvocationList())
                    handler.BeginInvoke(status, isRegistered, new AsyncCallback(EndRegistrationStatus), handler);
            }
        }
        #region private end
        /// <summary>
        /// Skips EndInvoke when the event has lost all its subscribers since the call began.
        /// Otherwise EndInvoke on the handler carried in AsyncState completes the call and rethrows
        /// any exception that handler threw, here on the callback's thread-pool thread.
        /// </summary>
        private void EndSMSUpdate(IAsyncResult ar)
        {
            if (SMSStatusChanged == null)
                return;
            if (SMSStatusChanged.GetInvocationList().Length == 0)
                return;
            ((SMSStatusChangedHandler)ar.AsyncState).EndInvoke(ar);
        }
        /// <summary>
        /// Uses the same pattern as EndSMSUpdate, but checks only for a null event before
        /// completing the handler.
        /// </summary>
        private void EndUpdate(IAsyncResult ar)
        {
            if (UpdateProperties == null)
                return;
            ((UpdatePropertiesHandler)ar.AsyncState).EndInvoke(ar);
        }
        private void EndModemStatusUpdate(IAsyncResult ar)
        {
            if (ModemStatusChanged == null)
                return;
            ((ModemStatusChangedHandler)ar.AsyncState).EndInvoke(ar);
        }
        private void EndSend(IAsyncResult ar)
        {
            if( MessageReceived == null )
	            return;
            ((MessageHandler)ar.AsyncState).EndInvoke(ar);                
        }
        /// <summary>
        /// Completes the handlers started by the SMS overload of Send; the overload that takes a
        /// ServerMessage is completed by EndSend instead.
        /// </summary>
        private void EndSMSSend(IAsyncResult ar)
        {
			if( SMSMessageReceived == null )
				return;
			((SMSMessageHandler)ar.AsyncState).EndInvoke(ar);
        }
        private void EndArchiveSMSMessage(IAsyncResult ar)
        {
            if (ArchiveSMSMessageReceived == null)
                return;
            ((ArchiveSMSMessageHandler)ar.AsyncState).EndInvoke(ar);
        }
        private void EndSignalStrength(IAsyncResult ar) {
            if (SignalStrengthChanged == null)
                return;
            ((SignalStrengthChangedHandler)ar.AsyncState).EndInvoke(ar);
        }
        private void EndNetworOperator(IAsyncResult ar) {
            if (NetworkOperatorChanged == null)
                return;
            ((NetworOperatorChangedHandler)ar.AsyncState).EndInvoke(ar);
        }
        private void EndRegistrationStatus(IAsyncResult ar) {
            if (RegistrationStatusChanged == null)
                return;
            ((RegistrationStatusChangedHandler)ar.AsyncState).EndInvoke(ar);
        }
        #endregion
    }
}
