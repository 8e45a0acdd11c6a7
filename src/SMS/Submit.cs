using System;

namespace Valmebex.ATSMS.Remote.SMS
{
	[Serializable]
	public class Submit : FirstOctet
	{
		private byte m_bytRejectDuplicates;
		private VPF m_bytValidityPeriod = VPF.Releative;

		/// <summary>
		/// Values are the two bits the validity period format takes in the first octet, placed at
		/// bits 3-4 by GetFirstOctetValue.
		/// </summary>
		private enum VPF: byte
		{
			NotPresent=0,
			Releative=2,
			Enhanced=1,
			Absolute=3
		}

		public Submit()
		{
			m_byteMessageType = 1;
		}

		public string GetValidityPeriod(int intDays)
		{
			if (intDays > 0)
			{
				m_bytValidityPeriod = VPF.Releative;
				// Relative period with 166 plus the day count up to 30 days, for example 2 days
				// gives 168, written as "A8"; beyond that 192 plus the weeks, rounded up, at most 255.
				return string.Format("{0:X2}", intDays > 30 ? Math.Min(192 + (intDays + 6) / 7, 255) : 166 + intDays);
			}
			else
			{
				m_bytValidityPeriod = VPF.NotPresent;
				return "00";
			}
		}

		public string GetFirstOctetValue()
		{
			int iRet;
			// Bit layout, high to low: reply path 7, header 6, status report 5, validity format
			// 4-3, reject duplicates 2, type 1-0. With only the defaults set this gives 0x11.
			iRet = m_bytReplyPath << 7 |
				m_bytUserDataHeader << 6 |
				m_bytStatusReport << 5 |
				(byte)m_bytValidityPeriod << 3 |
				m_bytRejectDuplicates << 2 |
				m_byteMessageType;

			return string.Format("{0:X2}", iRet);
		}
	}
}
