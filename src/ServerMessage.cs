/*
 * Carries one log or status message (time, kind, source, logger type, text and extra info) and
 * converts it to and from a tab-separated line. Pack writes the seven-field form. Unpack also
 * accepts a two- or three-field short form, and any other shape keeps the whole line as the text.
 * GetDate parses the day-first time stamp that Pack writes.
 */
using System;

using System.Diagnostics;
using System.Globalization;

namespace Valmebex.ATSMS.Remote
{
	[Serializable]
	public class ServerMessage
	{
		private MessageType m_Type;
		private SourceType m_Source;

		/// <summary>
		/// Set when the object is built; Unpack overwrites it only when it parses a time field.
		/// </summary>
		private DateTime m_DateTime = DateTime.Now;
		private string m_Msg = "";
		private string m_LoggerType = "";
		private string m_AdditionalInfo = "";
		private bool m_JustLogIt = false;

		/// <summary>
		/// Used by Copy and Unpack, which fill the fields directly.
		/// </summary>
		private ServerMessage() {}

		/// <summary>
		/// The text is the exception message and stack trace joined by a space, and the type is
		/// Exception.
		/// </summary>
		public ServerMessage(SourceType type, Exception ex) : this(type, "", MessageType.Exception)
		{
			m_Msg = ex.Message + " " + ex.StackTrace;
		}

		public ServerMessage(SourceType source, string msg): this(source, msg, MessageType.Message) {}

		public ServerMessage(SourceType source, string msg, MessageType type)
		{
			m_Source = source;
			m_Msg = msg;
			m_Type = type;
		}

		public override string ToString()
		{
			return m_Msg;
		}

		public DateTime Time
		{
			get
			{
				return m_DateTime;
			}
			set
			{
				m_DateTime = value;
			}
		}

		public string Message
		{
			get
			{
				return m_Msg;
			}
			set
			{
				m_Msg = value;
			}
		}

		public MessageType MsgType
		{
			get
			{
				return m_Type;
			}
			set
			{
				m_Type = value;
			}
		}

		public string LoggerType
		{
			get
			{
				return m_LoggerType;
			}
			set
			{
				m_LoggerType = value;
			}
		}

		public SourceType Source
		{
			get
			{
				return m_Source;
			}
		}

		public string AdditionalInfo
		{
			get
			{
				return m_AdditionalInfo;
			}
			set
			{
				m_AdditionalInfo = value;
			}
		}

		public bool JustLogIt
		{
			get
			{
				return m_JustLogIt;
			}
			set
			{
				m_JustLogIt = value;
			}
		}

		public enum MessageType
		{
			Message = 0,
			Error,
			Warning,
			Exception,
			Information,
			Debug

		}

		public enum SourceType
		{
			Service = 0,
			Remoting,
			SMSMessage,
			Modem,
			Internet,
			Listener,
			Client
		}

		public static ServerMessage Copy(ServerMessage src)
		{
			ServerMessage msg = new ServerMessage();
			msg.m_DateTime = src.m_DateTime;
			msg.m_Msg = src.m_Msg;
			msg.m_LoggerType = src.m_LoggerType;
			msg.m_Type = src.m_Type;
			msg.m_Source = src.m_Source;
			msg.m_AdditionalInfo = src.m_AdditionalInfo;
			return msg;
		}

		public static string Pack(ServerMessage msg)
		{
			// The full form that Unpack reads: time, type, an empty field, source, logger type, text
			// and extra info. A tab inside any field shifts the fields on the reading side.
			return string.Format("{0}\t{1}\t\t{2}\t{3}\t{4}\t{5}",
				msg.m_DateTime.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture),
				msg.m_Type.ToString(),
				msg.m_Source.ToString(),
				msg.m_LoggerType,
				msg.m_Msg,
				msg.m_AdditionalInfo);
		}
		/// <summary>
		/// Two or three tab-separated parts give the short form, and seven or more give the full
		/// form, with parts past the seventh ignored. One part or four to six parts keep src whole
		/// as the text, and the time stays as set at construction.
		/// </summary>
		public static ServerMessage Unpack(string src)
		{
			ServerMessage msg = new ServerMessage();
			try
			{
				string[] s = src.Split('\t');
				// Two or three fields is the short form: time, type and, with three, text.
				if (s.Length < 4 & s.Length > 1) // first version of logger and client messages
				{
					msg.m_DateTime = GetDate(s[0]);
					// An unknown type name makes Enum.Parse throw; the catch then keeps src as the
					// text, and fields already set keep their values.
					msg.m_Type = (MessageType)Enum.Parse(typeof(MessageType), s[1]);
					msg.m_Msg = s.Length > 2 ? s[2] : "";
					return msg;
				}
				if (s.Length >= 7)
				{
					msg.m_DateTime = GetDate(s[0]);
					msg.m_Type = (MessageType)Enum.Parse(typeof(MessageType), s[1]);
					msg.m_Source = (SourceType)Enum.Parse(typeof(SourceType), s[3]);
					msg.m_LoggerType = s[4];
					msg.m_Msg = s[5];
					msg.m_AdditionalInfo = s[6];
					return msg;
				}
				msg.m_Msg = src;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				msg.m_Msg = src;
			}
			return msg;
		}

		/// <summary>
		/// Expects day/month/year, one space, then hour:minute:second, as Pack writes; the day
		/// comes from the first date part and the year from the third. A malformed part is
		/// reported, and the current time is returned instead.
		/// </summary>
		private static DateTime GetDate(string strDate)
		{
			try
			{
				string[] part = strDate.Split(' ');

				string[] dt = part[0].Split('/');
				string[] time = part[1].Split(':');

				DateTime ret = new DateTime(
					int.Parse(dt[2]),
					int.Parse(dt[1]),
					int.Parse(dt[0]),
					int.Parse(time[0]),
					int.Parse(time[1]),
					int.Parse(time[2]),
					0);

				return ret;
			}
			catch (Exception ex)
			{
				ServerPortal.Instance.Error(ServerMessage.SourceType.Remoting, ex);
			}
			return DateTime.Now;
		}
	}
}
