using System.ComponentModel;
using System.IO.Ports;

namespace Valmebex.ATSMS.Remote.ServerProperties
{
    /// <summary>
    /// Modem status and serial port settings shown to the user; subclasses supply the list of
    /// ports.
    /// </summary>
    public abstract class ModemProperties : BaseProperties
    {
        private float m_SignalStrength;
        private string m_strOperatorName = ""; // eg: CellCom, Pelephone
        private string m_strRegistrationStatus = ""; // Searching/Registered/Denied
        public ModemProperties()
        {
            // Status text comes from Language strings, so it is localized and starts as
            // disconnected, not registered, unknown operator.
            this.ModemState = Language.srDisconnected; // The modem is working or not
            this.RegistrationStatus = Language.srNotRegistered; // Network service status
            this.Operator = Language.srUnknown;
        }

        public string ModemState { get; set; }
        /// <summary>
        /// DefaultValue attributes only tell designers and property grids the default; they do not
        /// set the value, so Port, Baudrate and DataBits start as null or zero unless assigned.
        /// </summary>
        [DefaultValue(false)]
        public bool IsConnected { get; set; }
        [DefaultValue(false)]
        public bool IsRegistered { get; set; }

        /// <summary>
        /// Gets or sets the registration status.
        /// </summary>
        /// <value>The registration status.</value>
        public string RegistrationStatus
        {
            get { return m_strRegistrationStatus; }
            set { m_strRegistrationStatus = value; }
        }

        /// <summary>
        /// Gets or sets the operator.
        /// </summary>
        /// <value>The operator.</value>
        public string Operator
        {
            get { return m_strOperatorName; }
            set { m_strOperatorName = value; }
        }

        /// <summary>
        /// Gets or sets the signal strength.
        /// </summary>
        /// <value>The signal strength.</value>
        [DefaultValue(0)]
        public float SignalStrength
        {
            get { return m_SignalStrength; }
            set { m_SignalStrength = value; }
        }

        [DefaultValue("COM1")]
        public string Port { get; set; }
        [DefaultValue(38400)]
        public int Baudrate { get; set; }
        [DefaultValue(8)]
        public int DataBits { get; set; }
        /// <summary>
        /// StopBits, Parity and Handshake are the System.IO.Ports types, so values can be passed to
        /// a SerialPort as they stand.
        /// </summary>
        [DefaultValue(StopBits.One)]
        public StopBits StopBit { get; set; }
        [DefaultValue(Parity.None)]
        public Parity ParityBit { get; set; }
        [DefaultValue(Handshake.None)]
        public Handshake FlowControl { get; set; }
        [DefaultValue(true)]
        public bool DeleteMessages { get; set; }
        [DefaultValue(false)]
        public bool LogReceivedSMS { get; set; }
        /// <summary>
        /// Gets the names of the ports.
        /// </summary>
        /// <returns>A string array containing all port names</returns>
        public abstract string[] GetPortNames();
    }
}
