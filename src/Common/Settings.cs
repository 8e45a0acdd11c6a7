/*
 * Keeps application settings in one XML document under a settings root. The document is read on
 * the first Get or Write and saved to disk after each Write. Instance gives the single shared
 * object, and setting AppName switches the folder and reloads at once. Typed Write overloads turn
 * values into text (numbers and pairs in en-GB form, pairs as "a|b") and pass it to the string
 * Write. Typed Get overloads read through the string Get and parse the text back. Paths are
 * relative to the root, and Write builds any missing elements on the way through
 * CreateMissingNode.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Valmebex.ATSMS.Remote.Common
{
	/// <summary>
	/// Process-wide settings store kept as one XML document under
	/// CommonApplicationData\Valmebex\&lt;AppName&gt;\Settings.xml, shared by every caller.
	/// </summary>
	public class Settings
	{
		#region Singleton Operations

		// Create only a new instance of Settings
		private static Settings m_Instance = null;
		private static object m_SyncRoot = new object();

		/// <summary>
		/// Double-checked locking: the outer test skips the lock once the instance exists, and the
		/// inner test stops two threads that both saw null from each creating one.
		/// </summary>
		public static Settings Instance
		{
			get
			{
				if (m_Instance == null)
				{
					lock (m_SyncRoot)
					{
						if (m_Instance == null)
						{
							m_Instance = new Settings();
						}
					}
				}
				return m_Instance;
			}
		}
		#endregion

        #region Properties

		public string AppName
		{
			get
			{
				return m_AppName;
			}
			// Replaces the whole in-memory document with the new application's file, so values
			// read before this belong to the old folder.
			set
			{
				m_AppName = value;
				Load();
			}
		}

        #endregion

		#region Static Part

		private XmlDocument m_XMLDocument = new XmlDocument();
		/// <summary>
		/// Replaced by the full path once Load gets past creating the folder.
		/// </summary>
		private string m_DocumentPath = "\\Settings.xml";
		/// <summary>
		/// Stays false when Load fails, so the next Get or Write tries Load again.
		/// </summary>
		private bool m_Loaded = false;
		private string m_AppName = "SMSService";

		private Settings()
		{
			// With no resolver, external DTDs and entities referenced by a loaded file are not
			// fetched.
			m_XMLDocument.XmlResolver = null;
		}

		private void Load()
		{
			try
			{
				string CommonAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
				CommonAppDataFolder = Path.Combine(CommonAppDataFolder, @"Valmebex\" + m_AppName);
				if (!Directory.Exists(CommonAppDataFolder))
					Directory.CreateDirectory(CommonAppDataFolder);

				m_DocumentPath = Path.Combine(CommonAppDataFolder, "Settings.xml");

				if (File.Exists(m_DocumentPath))
				{
					m_XMLDocument.Load(m_DocumentPath);
				}
				else
				{
					m_XMLDocument.LoadXml("<settings></settings>");
				}
				m_Loaded = true;
			}
			catch(Exception ex)
			{
				// After a failure, reads return their defaults from the empty root, and the error
				// is reported, not rethrown.
				m_XMLDocument.LoadXml("<settings></settings>");
				ServerPortal.Instance.Error(ServerMessage.SourceType.Remoting, ex);
			}
		}

		public void Write(string xPath, int value)
		{
			Write(xPath, Convert.ToString(value));
		}
		public void Write(string xPath, float value)
		{
			// en-GB keeps a dot as the decimal separator, so 1.5 is stored as "1.5" whatever the
			// machine culture, matching what the float Get parses.
			Write(xPath, Convert.ToString(value, new CultureInfo("en-GB")));
		}
		public void Write(string xPath, System.Drawing.Size value)
		{
			CultureInfo culture=new CultureInfo("en-GB");
			string data = string.Format("{0}|{1}",
				value.Width.ToString(culture),
				value.Height.ToString(culture));
			Write(xPath, data);
		}
		public void Write(string xPath, System.Drawing.Point value)
		{
			CultureInfo culture=new CultureInfo("en-GB");
			string data = string.Format("{0}|{1}",
				value.X.ToString(culture),
				value.Y.ToString(culture));
			Write(xPath, data);
		}
		public void Write(string xPath, bool value)
		{
			Write(xPath, Convert.ToString(value));
		}
		public void Write(string xPath, String value)
		{
			if (!m_Loaded)
				Load();

			XmlNode node = m_XMLDocument.SelectSingleNode("settings/" + xPath);
			if (node == null)
			{
				node = CreateMissingNode("settings/" + xPath);
			}
			node.InnerText = value;
			// Each call writes the whole document to the file.
			m_XMLDocument.Save(m_DocumentPath);
		}

		public int Get(string xPath, int defaultValue)
		{
			// Stored text that is not a whole number makes Convert.ToInt32 throw here; there is no
			// fallback to the default.
			return Convert.ToInt32(Get(xPath, Convert.ToString(defaultValue)));
		}
		public System.Drawing.Size Get(string xPath, System.Drawing.Size defaultValue)
		{
			// A missing or empty node gives the default. For example, "640|480" gives
			// Size(640,480), while "640" or "a|b" falls back to the default.
			string data = Get(xPath, "");
			if (data.Length == 0)
				return defaultValue;

			try
			{
				string[] value = data.Split('|');
				if (value.Length == 2)
				{
					CultureInfo culture=new CultureInfo("en-GB");
					System.Drawing.Size ret = new System.Drawing.Size(
						int.Parse(value[0], culture),
						int.Parse(value[1], culture));
					return ret;
				}
			}
			catch
			{
			}
			return defaultValue;
		}
		public System.Drawing.Point Get(string xPath, System.Drawing.Point defaultValue)
		{
			string data = Get(xPath, "");
			if (data.Length == 0)
				return defaultValue;

			try
			{
				string[] value = data.Split('|');
				if (value.Length == 2)
				{
					CultureInfo culture=new CultureInfo("en-GB");
					System.Drawing.Point ret = new System.Drawing.Point(
						int.Parse(value[0], culture),
						int.Parse(value[1], culture));
					return ret;
				}
			}
			catch
			{
			}
			return defaultValue;
		}

		public bool Get(string xPath, bool defaultValue)
		{
			return  Convert.ToBoolean(Get(xPath, Convert.ToString(defaultValue)));
		}
		public float Get(string xPath, float defaultValue)
		{
			CultureInfo culture=new CultureInfo("en-GB");
            return Convert.ToSingle(Get(xPath, Convert.ToString(defaultValue, culture)), culture);
		}
		/// <summary>
		/// A node that exists but has empty text returns an empty string, not the default; only a
		/// missing node yields the default.
		/// </summary>
		public string Get(string xPath, string defaultValue)
		{
			if (!m_Loaded)
				Load();

			string ret = "";
			XmlNode node = m_XMLDocument.SelectSingleNode("settings/" + xPath);
			if (node != null)
			{
				ret = node.InnerText;
			}
			else // missing node
			{
				ret = defaultValue;
			}
			return ret;
		}

		private XmlNode CreateMissingNode(string xPath)
		{
			// For "settings/Modem/Port" on an empty root, "settings" is found, then Modem is added
			// under the root, then Port under Modem, and the Port node is returned.
			string[] nodes = xPath.Split('/');
			string temp = "";
			XmlNode newNode = null;

			XmlNode parentNode = m_XMLDocument.SelectSingleNode("settings");

			foreach(string node in nodes)
			{
				temp += node;
				newNode = m_XMLDocument.SelectSingleNode(temp);
				if (newNode == null)
				{
					// Appending to InnerXml reparses the parent's children, so each segment must
					// be a plain element name; the new child is then found by selecting the same
					// prefix again.
					parentNode.InnerXml += "<" + node + "></" + node + ">";
				}			
				parentNode = m_XMLDocument.SelectSingleNode(temp);
				temp += "/";
			}
			return parentNode;
		}
		#endregion
	}
}
