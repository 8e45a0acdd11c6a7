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

        public String ID { get; private set; }

        public CallbackClient(String id) {
            this.ID = id;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void UpdateSMSStatus(ATSMSMessage.MessageType type, List<ATSMSMessage> msgs, ATSMSMessage.MessageStatus newStatus)
        {
            if( SMSStatusChanged != null )
            {
                SMSStatusChanged.BeginInvoke(type, msgs, newStatus, new AsyncCallback(EndSMSUpdate), null);
            }
        }
        public void UpdateModemStatus(String status)
        {
            if (ModemStatusChanged != null)
            {
                ModemStatusChanged.BeginInvoke(status, new AsyncCallback(EndModemStatusUpdate), null);
            }
        }
        public void Update(ServerProperties.BaseProperties properties)
        {
            if (UpdateProperties != null)
            {
                UpdateProperties.BeginInvoke(properties, new AsyncCallback(EndUpdate), null);
            }
        }
        
		public Boolean Send(ATSMSMessage.MessageType type, ATSMSMessage msg)
		{
            Boolean hasHandlers = false;
			if( SMSMessageReceived != null )
			{
                if (SMSMessageReceived != null)
                {
                    SMSMessageReceived.BeginInvoke(type, msg, new AsyncCallback(EndSMSSend), null);
                }
                hasHandlers = true;
            }

			return hasHandlers;
		}
        public Boolean SendArchive(String filename, ATSMSMessage.MessageType type, ATSMSMessage msg)
        {
            Boolean hasHandlers = false;
            if (ArchiveSMSMessageReceived != null)
            {
                ArchiveSMSMessageReceived.BeginInvoke(filename, type, msg, new AsyncCallback(EndArchiveSMSMessage), null);
                hasHandlers = true;
            }

            return hasHandlers;
        }

        public void Send(ServerMessage msg) 
        {
			if( MessageReceived != null )
			{
                MessageReceived.BeginInvoke(msg, new AsyncCallback(EndSend), null);
			}
		}

        public void UpdateSignalStrength(Single signalStrength) 
        {
            if (SignalStrengthChanged != null) {
                SignalStrengthChanged.BeginInvoke(signalStrength, new AsyncCallback(EndSignalStrength), null);
			}
        }
        public void UpdateNetworOperator(String operatorName) {
            if (NetworkOperatorChanged != null) {
                NetworkOperatorChanged.BeginInvoke(operatorName, new AsyncCallback(EndNetworOperator), null);
			}
        }
        public void UpdateRegistrationStatus(String status, Boolean isRegistered) {
            if (RegistrationStatusChanged != null) {
                RegistrationStatusChanged.BeginInvoke(status, isRegistered, new AsyncCallback(EndRegistrationStatus), null);
            }
        }
        #region private end
        private void EndSMSUpdate(IAsyncResult ar)
        {
            if (SMSStatusChanged == null)
                return;
            if (SMSStatusChanged.GetInvocationList().Length == 0)
                return;
            SMSStatusChanged.EndInvoke(ar);
        }
        private void EndUpdate(IAsyncResult ar)
        {
            if (UpdateProperties == null)
                return;
            UpdateProperties.EndInvoke(ar);
        }
        private void EndModemStatusUpdate(IAsyncResult ar)
        {
            if (ModemStatusChanged == null)
                return;
            ModemStatusChanged.EndInvoke(ar);
        }
        private void EndSend(IAsyncResult ar)
        {
            if( MessageReceived == null )
	            return;
            MessageReceived.EndInvoke(ar);                
        }
        private void EndSMSSend(IAsyncResult ar)
        {
			if( SMSMessageReceived == null )
				return;
			SMSMessageReceived.EndInvoke(ar);
        }
        private void EndArchiveSMSMessage(IAsyncResult ar)
        {
            if (ArchiveSMSMessageReceived == null)
                return;
            ArchiveSMSMessageReceived.EndInvoke(ar);
        }
        private void EndSignalStrength(IAsyncResult ar) {
            if (SignalStrengthChanged == null)
                return;
            SignalStrengthChanged.EndInvoke(ar);
        }
        private void EndNetworOperator(IAsyncResult ar) {
            if (NetworkOperatorChanged == null)
                return;
            NetworkOperatorChanged.EndInvoke(ar);
        }
        private void EndRegistrationStatus(IAsyncResult ar) {
            if (RegistrationStatusChanged == null)
                return;
            RegistrationStatusChanged.EndInvoke(ar);
        }
        #endregion
    }
}
