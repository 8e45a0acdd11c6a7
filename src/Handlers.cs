/*
 * Gives the signatures that client code subscribes to, one for each kind of server broadcast.
 * RemotingTests fires every broadcast and checks that the matching handler runs.
 */
using System;
using System.Collections.Generic;
using Valmebex.ATSMS.Remote.SMS;

namespace Valmebex.ATSMS.Remote
{
    // The events a CallbackClient raises on the client side.
    public delegate void MessageHandler(ServerMessage msg);
    public delegate void SMSMessageHandler(ATSMSMessage.MessageType type, ATSMSMessage msg);
    public delegate void ArchiveSMSMessageHandler(String filename, ATSMSMessage.MessageType type, ATSMSMessage msg);
    public delegate void SignalStrengthChangedHandler(Single signalStrength);
    public delegate void UpdatePropertiesHandler(ServerProperties.BaseProperties properties);
    public delegate void NetworOperatorChangedHandler(String operatorName);
    public delegate void RegistrationStatusChangedHandler(String status, Boolean isRegistered);
    /// <summary>
    /// One call carries a whole batch of messages of one type that all moved to the same new
    /// status.
    /// </summary>
    public delegate void SMSStatusChangedHandler(ATSMSMessage.MessageType type, List<ATSMSMessage> msgs, ATSMSMessage.MessageStatus newStatus);
    public delegate void ModemStatusChangedHandler(String status);
}
