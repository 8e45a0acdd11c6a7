/*
 * Holds the reply-path, user-data-header, status-report and message-type bytes shared by the SMS
 * first-octet subclasses, and converts them to and from four comma-separated decimal numbers.
 */
using System;

namespace Valmebex.ATSMS.Remote.SMS
{
	[Serializable]
	public class FirstOctet
	{
		protected byte m_bytReplyPath;
		protected byte m_bytUserDataHeader;
		protected byte m_bytStatusReport;
		protected byte m_byteMessageType;

		public FirstOctet()
		{
		}

		public FirstOctet(FirstOctet rhs)
		{
			m_bytReplyPath = rhs.m_bytReplyPath;
			m_bytUserDataHeader = rhs.m_bytUserDataHeader;
			m_bytStatusReport = rhs.m_bytStatusReport;
			m_byteMessageType = rhs.m_byteMessageType;
		}

		public string Pack()
		{
			return string.Format("{0},{1},{2},{3}", m_bytReplyPath, m_bytUserDataHeader, m_bytStatusReport, m_byteMessageType);
		}

		public void Unpack(string s)
		{
			try
			{
				string[] vec = s.Split(',');
				// Fewer than four fields throws at the first missing index, which the catch
				// reports; fields already parsed keep their new values.
				if (vec.Length <= 4)
				{
					m_bytReplyPath = byte.Parse(vec[0]);
					m_bytUserDataHeader = byte.Parse(vec[1]);
					m_bytStatusReport = byte.Parse(vec[2]);
					m_byteMessageType = byte.Parse(vec[3]);
				}
			}
			catch (Exception ex)
			{
				ServerPortal.Instance.Error(ServerMessage.SourceType.Remoting, ex);
			}
		}

	}
}
