using System;

namespace Valmebex.ATSMS.Remote.SMS
{
	/// <summary>
	/// Splits a received first octet into its flags by subtracting each higher flag before
	/// isolating the next.
	/// </summary>
	[Serializable]
	internal class Deliver : FirstOctet
	{
		private byte m_bytNoMoreMsgsToSend = 1;

		public Deliver(byte a_byte)
		{
			byte b;
			// initialize the reply path
			b = (byte)(a_byte >> 7);
			// Each flag keeps its bit in place, for example a reply path set is stored as 128 and
			// not as 1.
			b = (byte)(b << 7);
			m_bytReplyPath = b;

			// initialize the user data header
			b = (byte)(a_byte - m_bytReplyPath);
			b = (byte)(b >> 6);
			b = (byte)(b << 6);
			m_bytUserDataHeader = b;

			// initialize the status report
			b = (byte)(a_byte - m_bytReplyPath - m_bytUserDataHeader);
			b = (byte)(b >> 5);
			b = (byte)(b << 5);
			m_bytStatusReport = b;

			// initialize the more message to send flag
			b = (byte)(a_byte - m_bytReplyPath - m_bytUserDataHeader - m_bytStatusReport);
			// Bit 2 alone; bits 3 and 4 belong to neither this flag nor the message type.
			b = (byte)(b & 0x04);
			m_bytNoMoreMsgsToSend = b;

			// initialize the message type flag
			m_byteMessageType = (byte)((a_byte - m_bytReplyPath - m_bytUserDataHeader - m_bytStatusReport - m_bytNoMoreMsgsToSend) & 0x03);
		}
	}
}
