using System;

namespace Valmebex.ATSMS.Remote.SMS
{
	/// <summary>
	/// Converts text to and from the codes of the GSM 03.38 7-bit default alphabet, one byte a
	/// character.
	/// </summary>
	public class ASCII7Bit
	{
		// The basic table, indexed by code; 0x1B is the escape to the extension table.
		private const string m_strAlphabet =
			"@\u00A3$\u00A5\u00E8\u00E9\u00F9\u00EC\u00F2\u00C7\n\u00D8\u00F8\r\u00C5\u00E5" +
			"\u0394_\u03A6\u0393\u039B\u03A9\u03A0\u03A8\u03A3\u0398\u039E\u001B\u00C6\u00E6\u00DF\u00C9" +
			" !\"#\u00A4%&'()*+,-./0123456789:;<=>?" +
			"\u00A1ABCDEFGHIJKLMNOPQRSTUVWXYZ\u00C4\u00D6\u00D1\u00DC\u00A7" +
			"\u00BFabcdefghijklmnopqrstuvwxyz\u00E4\u00F6\u00F1\u00FC\u00E0";

		public byte[] EncodeBytes(string strData)
		{
			byte[] bytes = new byte[strData.Length];
			for (int i = 0; i < strData.Length; i++)
			{
				// A character outside the table is sent as '?'.
				int code = m_strAlphabet.IndexOf(strData[i]);
				bytes[i] = (byte)(code < 0 ? m_strAlphabet.IndexOf('?') : code);
			}
			return bytes;
		}

		public string DecodeBytes(byte[] bytes)
		{
			char[] chars = new char[bytes.Length];
			for (int i = 0; i < bytes.Length; i++)
				chars[i] = m_strAlphabet[bytes[i]];
			return new string(chars);
		}
	}
}
