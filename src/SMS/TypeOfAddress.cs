using System;

namespace Valmebex.ATSMS.Remote.SMS
{
	/// <summary>
	/// Type-of-address octet of a phone number.
	/// </summary>
	[Serializable]
	public class TypeOfAddress
	{
		private byte m_bytValue = 0x91; // international number, ISDN numbering plan

		public TypeOfAddress()
		{
		}

		public TypeOfAddress(byte a_byte)
		{
			m_bytValue = a_byte;
		}

		public string GetValue()
		{
			return string.Format("{0:X2}", m_bytValue);
		}
	}
}
