using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace Valmebex.ATSMS.Remote.SMS
{
    /// <summary>
    /// SMS Message
    /// </summary>
    [Serializable]
    public class ATSMSMessage : IPersistXML, INotifyPropertyChanged
    {
        #region Static methods

        /// <summary>
        /// Message date time format to XML serialize.
        /// </summary>
        public static string DateTimeFormat
        {
            get
            {
                // Save and Load both use this exact pattern with the invariant culture. Changing
                // it makes existing XML fail ParseExact.
                return "MM/dd/yyyy HH:mm:ss";
            }
        }
        /// <summary>
        /// Max. retries before message delete automatically.
        /// </summary>
        public static int MaxRetries
        {
            get
            {
                return 5;
            }
        }
        #endregion

        #region Members

        /// <summary>
        /// These start empty so the getters' string checks work on a default-constructed instance.
        /// </summary>
        private string m_strMessage = "";
        private string m_strPhoneNumber = "";
        private DateTime m_dtMessage = DateTime.MinValue;
        private bool m_IsBinary;
        private string m_ID = "";
        private string m_Note = "";
        private MessageStatus m_Status;
        private string m_LoggerType = "";
        private int m_Retries;
        #endregion

        #region Properties

        public int Retries
        {
            get { return m_Retries; }
            set { m_Retries = value; }
        }

        /// <summary>
        /// Note information related to message status.
        /// </summary>
        public string Note
        {
            get
            {
                // Prevent infinite loop of error
                if (m_Note.Contains("\n"))
                    return string.Empty;
                return m_Note;
            }
            set
            {
                m_Note = value;
                NotifyPropertyChanged("Note");
            }
        }
        /// <summary>
        /// Message logged type.
        /// </summary>
        public string LoggerType
        {
            get
            {
                // Prevent infinite loop of error
                if (m_LoggerType.Contains("\n"))
                    return string.Empty;
                return m_LoggerType;
            }
            set
            {
                m_LoggerType = value;
            }
        }
        /// <summary>
        /// SMS Message is binary format or not.
        /// </summary>
        public bool IsBinary
        {
            get
            {
                return m_IsBinary;
            }
            set
            {
                m_IsBinary = value;
            }
        }
        /// <summary>
        /// SMS Message ID
        /// </summary>
        public string ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }
        /// <summary>
        /// SMS Message Status
        /// </summary>
        public MessageStatus Status
        {
            get
            {
                return m_Status;
            }
            set
            {
                try
                {
                    // Notifies only on an actual change. A handler exception is reported, but the
                    // new value stays assigned.
                    if (m_Status != value)
                    {
                        m_Status = value;
                        NotifyPropertyChanged("Status");
                    }
                }
                catch (Exception ex)
                {
                    ServerPortal.Instance.Error(ServerMessage.SourceType.Remoting, ex);
                }
            }
        }
        /// <summary>
        /// SMS Message Status Text.
        /// </summary>
        public string StatusMessage
        {
            get
            {
                switch (m_Status)
                {
                    case MessageStatus.Delete:
                        return Language.srDelete;
                    case MessageStatus.Processing:
                        return Language.srProcessing;
                    case MessageStatus.Processed:
                        return Language.srProcessed;
                    case MessageStatus.Received:
                        return Language.srReceived;
                    case MessageStatus.Send:
                        return Language.srSend;
                    case MessageStatus.Sending:
                        return Language.srSending;
                    case MessageStatus.Sent:
                        return Language.srSent;
                    case MessageStatus.Failed:
                        return Language.srFail;
                    case MessageStatus.Unknown:
                        return Language.srSMSMessages;
                    // Error has no case of its own, so it shows the enum name.
                    default:
                        return m_Status.ToString();

                }
            }
        }
        /// <summary>
        /// SMS Message content.
        /// </summary>
        public string Message
        {
            get { return m_strMessage; }
            set { m_strMessage = value; }
        }
        /// <summary>
        /// SMS Phone number.
        /// </summary>
        public string PhoneNumber
        {
            get
            {
                // Always returns the number with a leading "+", including "+" alone for an empty
                // number. ConvertToPDU works on the stored field and strips the "+" itself.
                if (!m_strPhoneNumber.StartsWith("+"))
                    return string.Format("+{0}", m_strPhoneNumber);
                return m_strPhoneNumber;
            }
            set { m_strPhoneNumber = value; }
        }
        /// <summary>
        /// SMS Message date/time (create or send).
        /// </summary>
        public DateTime DateTime
        {
            get { return m_dtMessage; }
            set { m_dtMessage = value; }
        }
        /// <summary>
        /// SMS Message is created by updating an existing message or not. 
        /// </summary>
        [DefaultValue(false)]
        public bool IsUpdatingExisting { get; set; }
        #endregion

        #region .ctors

        /// <summary>
        /// Constructor to create SMS message by string message content.
        /// </summary>
        /// <param name="strPhoneNumber"></param>
        /// <param name="strMessage"></param>
        /// <param name="dtMessage"></param>
        /// <param name="status"></param>
        public ATSMSMessage(string strPhoneNumber, string strMessage, DateTime dtMessage, MessageStatus status)
        {
            m_strMessage = strMessage;
            m_strPhoneNumber = strPhoneNumber;
            m_dtMessage = dtMessage;
            // Each new message gets a fresh GUID. The default constructor leaves ID empty until
            // Load sets it.
            m_ID = Guid.NewGuid().ToString();
            m_Status = status;
        }
        /// <summary>
        /// Constructor to create SMS message by string message content.
        /// </summary>
        /// <param name="strPhoneNumber"></param>
        /// <param name="strMessage"></param>
        /// <param name="status"></param>
        public ATSMSMessage(string strPhoneNumber, string strMessage, MessageStatus status)
            : this(strPhoneNumber, strMessage, DateTime.Now, status)
        {}
        /// <summary>
        /// Constructor to create SMS message by PDU.
        /// </summary>
        /// <param name="strPDU"></param>
        /// <param name="intLength"></param>
        public ATSMSMessage(string strPDU, int intLength, MessageStatus status)
            : this("", "", DateTime.Now, status)
        {
            // Starts from empty fields; ConvertToMessage overwrites them from the PDU.
            this.ConvertToMessage(strPDU, intLength);
        }
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ATSMSMessage()
        { }
        #endregion

        #region Methods
        /// <summary>
        /// Print message.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.Message;
        }

        /// <summary>
        /// Convert message content from ASCII to PDU message.
        /// </summary>
        /// <returns></returns>
        public String ConvertToPDU()
        {
            return ConvertToPDU(m_strPhoneNumber, m_strMessage);
        }
        /// <summary>
        /// Convert message content from ASCII to PDU message.
        /// </summary>
        /// <param name="strPhoneNumber"></param>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        private string ConvertToPDU(string strPhoneNumber, string strMessage)
        {
            // http://en.wikipedia.org/wiki/GSM_03.40
            string strPDU = "";
            TypeOfAddress typeOfAddress = new TypeOfAddress();
            Submit submitData = new Submit();

            String strValidityPeriod = submitData.GetValidityPeriod(14); // 14 days

            strPDU = "00"; // send to SMSC information, not needed for AT modem		
            // Message type Submit, No reply, user data header indicator false, Status report indication false, Validity period format = 10b
            strPDU += submitData.GetFirstOctetValue();
            strPDU += "00"; // Message reference (modem sets reference)
            // claculate PhoneNumber length and add them to pdu
            strPhoneNumber = strPhoneNumber.Replace("+", "");
            // The address length counts digits, not octets, so it is taken before the 'F' filler
            // is appended. Example: "+12345" becomes "12345", written as length 05, padded to
            // "12345F" and sent as "2143F5".
            strPDU += String.Format("{0:X2}", strPhoneNumber.Length);

            // Semi-octet swapping needs an even count, so an odd number gets the 'F' filler as its
            // last nibble.
            if ((strPhoneNumber.Length % 2) != 0)
                strPhoneNumber += "F";
            // add type of address
            strPDU += typeOfAddress.GetValue();
            // add switch phone number
            strPDU += SwitchPhoneNumber(strPhoneNumber, true);

            String strIdentifier = "00";
            strPDU += strIdentifier; // Tell the SMSC the ME is normal Mobile equipment 
            String strDSC = "00";
            strPDU += strDSC; // No compression
            // validity period
            strPDU += strValidityPeriod;
            int intLength = 0;
            string strPDUMessage = Encode7BitData(strMessage, out intLength);
            // With the 00 coding scheme, the user data length counts septets, not packed octets.
            // Eight characters give 08 even though only seven octets follow.
            strPDU += String.Format("{0:X2}", intLength);
            strPDU += strPDUMessage;

            return strPDU;
        }
        /// <summary>
        /// Switch phone number either ASCII to PDU or PDU to ASCII format.
        /// </summary>
        /// <param name="strPhoneNumber"></param>
        /// <param name="send"></param>
        /// <returns></returns>
        private string SwitchPhoneNumber(String strPhoneNumber, bool send)
        {
            string strEncode = "";
            for (int num = 0; num < strPhoneNumber.Length; num++)
            {
                // Swaps each pair of digits. The input must have even length: on odd input the
                // final character is dropped, because no odd index follows it.
                if ((num % 2) != 0)
                    strEncode += strPhoneNumber[num - 1];
                else
                {
                    if ((num + 1) < strPhoneNumber.Length)
                        strEncode += strPhoneNumber[num + 1];
                }
                // When decoding, once the result ends in the 'F' filler, every 'F' is removed from
                // it.
                if (!send)
                {
                    if (strEncode.EndsWith("F"))
                        strEncode = strEncode.Replace("F", "");
                }
            }
            return strEncode;
        }
		/// <summary>
		/// This function encodes a string array into the 7 bit bit format. 0s to fill the 
		/// remaining space per octet is added uf needed.
		/// </summary>
        /// <param name="strData">7 bit Character array to be encoded</param>
        /// <param name="length"></param>
		/// <returns>String of encoded 7-bit characters</returns>
		private String Encode7BitData(String strData, out int length)
		{
            length = 0;
			String strEncodedString="";

			// Mask of the low bits of the next septet that fit into this octet
			int mask=1;
			// Number of bits that need to be stored for next iteration
			int nb=1;

            ASCII7Bit ascii7Bit = new ASCII7Bit();
            byte[] bytes = ascii7Bit.EncodeBytes(strData);
            length = bytes.Length;
            for(int i=0; i < bytes.Length; i++)
            {
                if (i < bytes.Length - 1)
				{
					mask = 0;
					// Builds a mask of the low nb bits. For example, nb=3 gives 0b111.
					for (int g = 0; g < nb; g++)
						mask |= (1 << g);
					// Packs the low nb bits of the next septet into the free top bits of this
					// octet. The top nb bits here are always zero after the previous right shift,
					// so += gives the same result as |=. This holds only while every encoded value
					// fits in 7 bits. Example: septets 0x41, 0x42 with nb=1 give 0x41 + ((0x42 &
					// 1) << 7) = 0x41.
					bytes[i] += (byte)((bytes[i+1] & mask) << (8-nb));
					
					strEncodedString += String.Format("{0:X2}", bytes[i]);

					// Drops the bits just moved up, so the next octet starts with what remains. In
					// the example, 0x42 >> 1 = 0x21, so the pair encodes as "4121".
					bytes[i+1] = (byte)(bytes[i + 1] >> nb);
					
					nb++;
					// After seven octets the following septet has been fully spread into earlier
					// octets, so it is skipped. Eight septets therefore pack into seven octets.
					if (nb == 8)
					{
						nb = 1;
						i++; // Move Pointer passed already stored septet
					}
				}
				else
				{
					strEncodedString += String.Format("{0:X2}", bytes[i]);
				}
            }
			return strEncodedString;
		}

        /// <summary>
        /// Convert PDU string into byte array.
        /// </summary>
        /// <param name="strPDUData"></param>
        /// <returns></returns>
        public static byte[] PDUStringToArray(String strPDUData)
        {
            // Some clients add multiple '\n' to end... dunno why
            int len = 0;
            while (strPDUData.Length > len && strPDUData[strPDUData.Length - 1 - len] == '\n')
                len++;
            strPDUData = strPDUData.Substring(0, strPDUData.Length - len);

            byte pBAValue = 0; // keep high bits so we can apply them
            // Only whole hex pairs are converted; a trailing odd character is ignored.
            byte[] pData = new Byte[strPDUData.Length / 2]; // don't need to worry about truncation since % 2
            System.Array.Clear(pData, 0, pData.Length);
            // Loop the whole string; don't need to worry about count since high bits won't be set if ended prematurely
            int i = 0;
            while ((i < strPDUData.Length) && (i / 2 < pData.Length))
            {
                // A byte is stored only once its low nibble arrives, so a dangling high nibble is
                // never written.
                if (i % 2 == 1) // low chars
                {
                    pBAValue |= HexChar(strPDUData[i]);
                    pData[i / 2] = pBAValue;
                }
                else // high chars
                    pBAValue = Convert.ToByte(HexChar(strPDUData[i]) << 4);
                i++;
            }
            return pData;
        }
        /// <summary>
        /// Convert hex char into byte array.
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        private static byte HexChar(char ch)
        {
            // Lower-case hex digits are accepted by upper-casing first.
            ch = Char.ToUpper(ch);
            if ((ch >= '0') && (ch <= '9'))
                ch = (char)(ch - '0');
            else
                ch = Convert.ToChar(ch - 'A' + 10);
            return Convert.ToByte(ch);
        }

        /// <summary>
        /// Get SMS Message binary content in byte array.
        /// </summary>
        /// <returns></returns>
        public byte[] GetBinaryMessage()
        {
            try
            {
                // Any exception while parsing Message as hex yields null rather than propagating.
                return PDUStringToArray(this.Message);
            }
            catch { }
            return null;
        }
        /// <summary>
        /// 7 bit bit unpacking to decode PDU.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public string Decode7BitData(string source, int length)
        {
            string decoded="";

            int mask = 127;	/* mask starts as 01111111 */
			int pos = 7;
			byte high = 0;
			byte low = 0;

			byte[] bytes = GetBytes(source, 16);
            ASCII7Bit ascii7Bit = new ASCII7Bit();
            List<byte> ret = new List<byte>();

            int maskDecrease = 0;
			for (int i = 0; i < bytes.Length; i++) 
			{
				mask = 127; /* set the mask back 01111111 forevery iteration */
				// The mask loses one bit per step as pos falls: pos 7 masks 0x7F and pos 6 masks
				// 0x3F.
				for (int c = pos; c < 7; c++)
				{ 
					mask >>= 1; /* use the postion to determin how many bits to mas out */
				}
				// Because + binds tighter than >>, this shifts by pos + 1, taking the leftover top
				// bits of the previous octet. When pos is 7 the mask is 127 and there is no carry,
				// so high is 0.
				high = ((i - 1) < 0 || mask == 127) ? (byte)0 : (byte)(bytes[i-1] >> pos + 1);	/* calculate high bits*/
				low = (byte)(bytes[i] & mask);	/* calculate low bits */
				low = (byte)(low << maskDecrease);	/* shift the low bits by the mask decrease*/
				low += high; /* add the resulting bytes together */
				decoded += (char) low;	/* add the character to the decoded string */
                ret.Add(low);

				// When pos reaches 1, the top seven bits of this octet hold a complete extra
				// septet. So every seven octets yield eight characters. Decoding "4121" gives
				// 0x41, then ((0x21 & 0x3F) << 1) + 0 = 0x42, which reverses the encoder example.
				if (pos == 1)
                {
                    decoded += (char)(bytes[i] >> 1);	//get out the last 7 bit by shifting out the first bit we stored previously
                    ret.Add((byte)(bytes[i] >> 1));
                }

				if (pos == 1)
					pos = 7; /* reset the position back to the first postion */
				else
					pos--; /* go to the last next postion in each byte */

				if (maskDecrease == 6) /* reset the maskecrease back to 0 per 7 character */
					maskDecrease = 0;
				else
					maskDecrease++;
			}
            return ascii7Bit.DecodeBytes(ret.ToArray());
        }
        /// <summary>
        /// Get byte array.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="fromBase"></param>
        /// <returns></returns>
        private byte[] GetBytes(string source, int fromBase)
        {
            return GetBytes(source, 0, source.Length, fromBase);
        }
        /// <summary>
        /// Get byte array.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="intStart"></param>
        /// <param name="intCount"></param>
        /// <param name="fromBase"></param>
        /// <returns></returns>
        private byte[] GetBytes(string source, int intStart, int intCount, int fromBase)
        {
            List<byte> bytes = new List<byte>();
            // intStart and intCount/2 are counted in hex pairs, not characters, because each step
            // takes the two characters at num * 2.
            for (int num = intStart; num < intStart + intCount / 2; num++)
                bytes.Add(Convert.ToByte(source.Substring(num * 2, 2), fromBase));
            return bytes.ToArray();
        }

        /// <summary>
        /// Convert from PDU message into readable string message.
        /// </summary>
        /// <param name="strPDU"></param>
        /// <param name="intLength"></param>
        private void ConvertToMessage(String strPDU, int intLength)
        {
            try
            {
                int index = 0;
                // Modem responses carry line breaks. These are removed first so the fixed offsets
                // below line up.
                strPDU = strPDU.Replace("\n", "");
                strPDU = strPDU.Replace("\r", "");

                // The first octet is the SMSC length in octets, including the type-of-address
                // octet. So its digits take length*2-2 hex characters. Example: "07" followed by
                // "91" leaves 12 hex characters of number.
                int intCenterLength = Convert.ToInt32(strPDU.Substring(index, 2), 16);
                // The index = index + n inside each Substring moves the cursor before reading. The
                // fields must therefore be read in exactly this order.
                // A zero length means no centre information: no type-of-address octet and no
                // number follow it.
                byte ToA = intCenterLength == 0 ? (byte)0 : Convert.ToByte(strPDU.Substring(index = index + 2, 2), 16);
                TypeOfAddress typeOfAddress = new TypeOfAddress(ToA);
                intCenterLength = Math.Max((intCenterLength * 2) - 2, 0);

                if ((intCenterLength % 2) != 0)
                    intCenterLength++;

                String strCenter = strPDU.Substring(index = index + 2, intCenterLength);
                strCenter = SwitchPhoneNumber(strCenter, false);
                byte firstOctet = Convert.ToByte(strPDU.Substring(index = index + intCenterLength, 2), 16);
                Deliver deliverData = new Deliver(firstOctet);
                // The sender address length counts digits. An odd count is rounded up to take in
                // the 'F' filler nibble. Example: 0B (11 digits) reads 12 hex characters.
                int intSenderLength = Convert.ToInt32(strPDU.Substring(index = index + 2, 2), 16);
                byte senderType = Convert.ToByte(strPDU.Substring(index = index + 2, 2), 16);

                typeOfAddress = new TypeOfAddress(ToA);

                if ((intSenderLength % 2) != 0)
                    intSenderLength++;
                String sender = strPDU.Substring(index=index + 2, intSenderLength);
                m_strPhoneNumber = SwitchPhoneNumber(sender, false);
                string sProTo = strPDU.Substring(index=index + intSenderLength, 2);

                int nMsgCodingMode = Convert.ToInt32(strPDU.Substring(index=index + 2, 2), 16);
                // The coding groups 00xx, 01xx and 1111 give the alphabet in bits 3-2 (00 7-bit
                // default, 01 8-bit data, 10 UCS2); group 1110 is UCS2 and 1100-1101 the default.
                int nAlphabet = (nMsgCodingMode & 0xF0) == 0xE0 ? 2 : (nMsgCodingMode & 0xE0) == 0xC0 ? 0 : (nMsgCodingMode >> 2) & 3;
                m_IsBinary = (nAlphabet == 1);

                // The timestamp is 7 octets, which is 14 hex characters, and the length of the
                // user data follows it.
                string strDateTime = strPDU.Substring(index=index + 2, 14);
                GetMessageTime(strDateTime);
                int messageLength = Convert.ToInt32(strPDU.Substring(index=index + 14, 2), 16); // hex
                index += 2;
                // A binary payload is kept as its raw hex string. GetBinaryMessage turns that
                // string back into bytes.
                if (m_IsBinary)
                    m_strMessage = strPDU.Substring(index, strPDU.Length - index);
                else if (nAlphabet == 2)
                    m_strMessage = Encoding.BigEndianUnicode.GetString(GetBytes(strPDU.Substring(index), 16), 0, messageLength); // length in octets
                else
                {
                    m_strMessage = this.Decode7BitData(strPDU.Substring(index, strPDU.Length - index), messageLength);
                    // Decoding works in whole octets, so it can return more characters than the
                    // length field allows. The result is cut to that length, and trailing zero
                    // padding is trimmed.
                    int len = Math.Min(m_strMessage.Length, messageLength);
                    m_strMessage = m_strMessage.Substring(0, len).TrimEnd((char) 0);
                }
            }
            catch(Exception ex)
            {
                // Any parse failure leaves Message empty and reports the error. Fields assigned
                // before the failure, such as the phone number or the time, keep what they were
                // given.
                m_strMessage = "";
                ServerPortal.Instance.Error(ServerMessage.SourceType.Remoting, ex);
            }
        }
        /// <summary>
        /// Read SMS Message date time.
        /// </summary>
        /// <param name="strTimeStamp"></param>
        private void GetMessageTime(string strTimeStamp)
        {
            int[] intTimeStamp = new int[strTimeStamp.Length/2];
            int i=0;
            for (int cnt = 0; cnt < strTimeStamp.Length; cnt += 2)
            {
                try
                {
                    // Each pair is stored low digit first, so "21" reads as 12. A pair that does
                    // not parse stays 0.
                    intTimeStamp[i] = Convert.ToInt32(strTimeStamp[cnt + 1].ToString() + strTimeStamp[cnt]);
                }
                catch { }
                finally
                {
                    i++;
                }
            }
            // The year is read as an offset from 2000. The seventh pair is read but not applied. A
            // month or day of 0 makes the DateTime constructor throw, and ConvertToMessage catches
            // that.
            m_dtMessage = new DateTime(2000 + intTimeStamp[0], intTimeStamp[1], intTimeStamp[2], intTimeStamp[3], intTimeStamp[4], intTimeStamp[5], DateTimeKind.Local);
        }
        #endregion

        #region Implement IPersistXML interface
        /// <summary>
        /// Load message from XML data
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <returns></returns>
        public bool Load(XmlReader xmlReader)
        {
            bool bRet = true;
            try
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        // ReadString leaves the reader on the element's end tag, so the loop's
                        // Read reaches the next element with or without whitespace between.
                        switch (xmlReader.Name)
                        {
                            case "PhoneNumber":
                                this.PhoneNumber = xmlReader.ReadString();
                            break;
                            case "DateTime":
                                string strDate = xmlReader.ReadString();
                                this.DateTime = DateTime.ParseExact(strDate, DateTimeFormat, CultureInfo.InvariantCulture); 
                            break;
                            case "Message":
                                this.Message = xmlReader.ReadString();
                            break;
                            case "ID":
                                this.ID = xmlReader.ReadString();
                            break;
                            case "IsBinary":
                                this.IsBinary = Convert.ToBoolean(xmlReader.ReadString());
                            break;
                            case "Status":
                                // Status is stored by enum name, so renaming a MessageStatus
                                // member makes older XML fail to load. Setting it here also raises
                                // a change notification.
                                this.Status = (MessageStatus)Enum.Parse(typeof(MessageStatus), xmlReader.ReadString());
                            break;
                            case "Note":
                                this.Note = xmlReader.ReadString();
                            break;
                            case "LoggerType":
                                this.LoggerType = xmlReader.ReadString();
                            break;
                        }
                    }
                    // Stops at the closing SMSMessage tag. The finally block still runs on this
                    // return.
                    if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == this.XMLElementTag())
                        return bRet;
                }
            }
            catch (Exception)
            {
                // Any read or parse error returns false. Properties set before the error keep
                // their values.
                bRet = false;
            }
            finally
            {
                // The reader is closed on success and on failure alike, so the caller cannot keep
                // reading from it.
                xmlReader.Close();
            }
            return bRet;
        }

        /// <summary>
        /// Save message into XML data. 
        /// </summary>
        /// <param name="xmlParentElement"></param>
        /// <param name="newNode"></param>
        /// <returns></returns>
        public bool Save(XmlElement xmlParentElement, out XmlNode newNode)
        {
            bool bRet = true;
            try
            {
                // Retries and IsUpdatingExisting are not written to the XML.
                XmlElement newElement = xmlParentElement.OwnerDocument.CreateElement("SMSMessage");
                // phone
                XmlElement elePhone = xmlParentElement.OwnerDocument.CreateElement("PhoneNumber");
                elePhone.InnerText = this.PhoneNumber;
                newElement.AppendChild(elePhone);
                // date               
                XmlElement eleDate = xmlParentElement.OwnerDocument.CreateElement("DateTime");
                eleDate.InnerText = this.DateTime.ToString(ATSMSMessage.DateTimeFormat, CultureInfo.InvariantCulture.DateTimeFormat);
                newElement.AppendChild(eleDate);
				// message
				XmlElement eleMessage = xmlParentElement.OwnerDocument.CreateElement("Message");
                eleMessage.InnerText = this.Message;
				newElement.AppendChild(eleMessage);
                // ID
                XmlElement eleID = xmlParentElement.OwnerDocument.CreateElement("ID");
                eleID.InnerText = this.ID;
                newElement.AppendChild(eleID);
                // is binary
                XmlElement eleIsBinary = xmlParentElement.OwnerDocument.CreateElement("IsBinary");
                eleIsBinary.InnerText = this.IsBinary.ToString();
                newElement.AppendChild(eleIsBinary);
                //status
                XmlElement eleStatus = xmlParentElement.OwnerDocument.CreateElement("Status");
                eleStatus.InnerText = this.Status.ToString();
                newElement.AppendChild(eleStatus);
                // note
                XmlElement eleNote = xmlParentElement.OwnerDocument.CreateElement("Note");
                eleNote.InnerText = this.Note;
                newElement.AppendChild(eleNote);
                // logger type
                XmlElement eleLogger = xmlParentElement.OwnerDocument.CreateElement("LoggerType");
                eleLogger.InnerText = this.LoggerType;
                newElement.AppendChild(eleLogger);

                // On failure newNode is null and nothing is appended to the parent.
                newNode = newElement;
                xmlParentElement.AppendChild(newElement);
            }
            catch (Exception)
            {
                bRet = false;
                newNode = null;
            }
            return bRet;
        }
        /// <summary>
        /// Get ATSMSMessage XML element tag name.
        /// </summary>
        /// <returns></returns>
        public string XMLElementTag()
        {
            return "SMSMessage";
        }
        #endregion
        #region Members
        /// <summary>
        /// SMS Message status.
        /// </summary>
        public enum MessageStatus
        {
            Unknown=0,
            /// <summary>
            /// Set message as ready to send.
            /// </summary>
            Send,
            /// <summary>
            /// Set message as busy processing for sending.
            /// </summary>
            Sending,
            /// <summary>
            /// Set message as completed sent.
            /// </summary>
            Sent,
            /// <summary>
            /// Set message as received. (not ready to resolved)
            /// </summary>
            Received,
            Processing,
            Processed,
            Error,
            /// <summary>
            /// Set message as failed delivered because of network.
            /// </summary>
            Failed,
            /// <summary>
            /// Set message as delete.
            /// </summary>
            Delete,
        }
        /// <summary>
        /// SMS Message type.
        /// </summary>
        public enum MessageType
        {
			 Unknown=0,
            /// <summary>
            /// Sending message.
            /// </summary>
            Send,    
            /// <summary>
            /// Receive message.
            /// </summary>
            Received
        }
        #endregion
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notify event when a given property is changed.
        /// </summary>
        /// <param name="propertyName"></param>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
