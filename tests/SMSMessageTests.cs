/*
 * Tests ATSMSMessage both ways. It builds a PDU from a number and text, decodes a received PDU
 * into sender, time and text, and handles binary payloads and malformed input. It also covers
 * saving to and loading from XML, status texts, and change notification. The first-octet and
 * validity-period helpers of Submit, Deliver and FirstOctet are tested too. The decode tests share
 * one PDU constant and make variants by keeping its first 36 characters and appending a different
 * tail. Errors the code reports instead of throwing are detected by capturing console output with
 * TestServer.ConsoleOutput.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Valmebex.ATSMS.Remote.SMS;
using Xunit;
using MessageStatus = Valmebex.ATSMS.Remote.SMS.ATSMSMessage.MessageStatus;

namespace Valmebex.ATSMS.Remote.Tests
{
    public class SMSMessageTests
    {
        private const String PDU = "07911326040000F0040B911346610089F60000208062917314080CC8329BFD065DDF72363904";

        [Fact]
        public void ConvertToPDUEncodesNumberAndText() {
            ATSMSMessage msg = new ATSMSMessage("+12345", "hello", MessageStatus.Send);
            // The whole PDU string is compared, so any change to the encoder's output shows up
            // here.
            Assert.Equal("00110005912143F50000B405E8329BFD06", msg.ConvertToPDU());
        }

        [Fact]
        public void PDUDecodesSenderTimeAndText() {
            ATSMSMessage msg = new ATSMSMessage(PDU, 0, MessageStatus.Received);
            Assert.Equal("+31641600986", msg.PhoneNumber);
            Assert.Equal(new DateTime(2002, 8, 26, 19, 37, 41), msg.DateTime);
            Assert.Equal("Hello World!", msg.Message);
            // The same 36-character prefix with a new tail, so any change in the result comes from
            // the tail alone.
            Assert.Equal("Hi", new ATSMSMessage(PDU.Substring(0, 36) + "08208062917314080400480069", 0, MessageStatus.Received).Message);
        }

        [Fact]
        public void BinaryPayloadComesBackAsBytes() {
            // A tail that marks the payload as binary: IsBinary should be set and the raw bytes
            // returned as given.
            ATSMSMessage msg = new ATSMSMessage(PDU.Substring(0, 36) + "04208062917314080548656C6C6F", 0, MessageStatus.Received);
            Assert.True(msg.IsBinary);
            Assert.Equal(new byte[] { 0x48, 0x65, 0x6C, 0x6C, 0x6F }, msg.GetBinaryMessage());
            // PDUStringToArray is expected to ignore trailing newlines; a string of only newlines
            // gives an empty array.
            Assert.Equal(new byte[] { 0x48, 0x65, 0x6C, 0x6C, 0x6F }, ATSMSMessage.PDUStringToArray("48656C6C6F\n\n"));
            Assert.Empty(ATSMSMessage.PDUStringToArray("\n\n"));
        }

        [Fact]
        public void BadPDULeavesMessageEmptyAndReportsTheError() {
            ATSMSMessage msg = null;
            // A PDU cut short is not expected to throw: the constructor reports to the console and
            // leaves Message empty.
            Assert.NotEmpty(TestServer.ConsoleOutput(() => msg = new ATSMSMessage(PDU.Substring(0, 30), 0, MessageStatus.Received)));
            Assert.Equal("", msg.Message);
        }

        [Fact]
        public void SavedXMLLoadsBack() {
            ATSMSMessage msg = new ATSMSMessage("+12345", "hello", new DateTime(2020, 1, 2, 3, 4, 5), MessageStatus.Sent) { Note = "ok", LoggerType = "GUI" };
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("Messages"));
            XmlNode node;
            Assert.True(msg.Save(doc.DocumentElement, out node));
            StringWriter text = new StringWriter();
            // Writing to text and reading back through XmlReader tests Load against what Save
            // really produced, not the in-memory nodes.
            doc.Save(text);

            ATSMSMessage loaded = new ATSMSMessage();
            Assert.True(loaded.Load(XmlReader.Create(new StringReader(text.ToString()))));
            Assert.Equal(new object[] { msg.PhoneNumber, msg.DateTime, msg.Message, msg.ID, msg.Status, msg.Note, msg.LoggerType },
                         new object[] { loaded.PhoneNumber, loaded.DateTime, loaded.Message, loaded.ID, loaded.Status, loaded.Note, loaded.LoggerType });
            loaded = new ATSMSMessage();
            // Loading from OuterXml, which lacks the XML declaration that doc.Save adds, is
            // expected to work too.
            Assert.True(loaded.Load(XmlReader.Create(new StringReader(doc.OuterXml))));
            Assert.Equal(new object[] { msg.DateTime, msg.ID, msg.Status, msg.LoggerType }, new object[] { loaded.DateTime, loaded.ID, loaded.Status, loaded.LoggerType });
            // An unknown status name makes Load return false instead of throwing.
            Assert.False(new ATSMSMessage().Load(XmlReader.Create(new StringReader(text.ToString().Replace(">Sent<", ">Lost<")))));
        }

        [Fact]
        public void StatusMessageGivesTheLanguageTextOfEachStatus() {
            // Enum.GetValues yields the statuses in ascending value order, and the expected texts
            // follow that order.
            Assert.Equal(new[] { "SMS Messages", "Send", "Sending", "Sent", "Received", "Processing", "Processed", "Error", "Fail", "Delete" },
                         Enum.GetValues(typeof(MessageStatus)).Cast<MessageStatus>().Select(status => new ATSMSMessage { Status = status }.StatusMessage));
        }

        [Fact]
        public void PropertyChangedFiresForStatusAndNote() {
            ATSMSMessage msg = new ATSMSMessage("+12345", "hello", MessageStatus.Send);
            List<String> changed = new List<String>();
            msg.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            msg.Status = MessageStatus.Sent;
            // Setting the same status again must not raise PropertyChanged, so only real changes
            // are reported.
            msg.Status = MessageStatus.Sent;
            msg.Note = "ok";
            Assert.Equal(new[] { "Status", "Note" }, changed);
        }

        [Fact]
        public void FirstOctetsOfSubmitAndDeliver() {
            Submit submit = new Submit();
            // GetValidityPeriod both returns the coded period and changes the first octet: after a
            // non-zero period it reads 11, after zero it reads 01.
            Assert.Equal("B4", submit.GetValidityPeriod(14));
            Assert.Equal("11", submit.GetFirstOctetValue());
            Assert.Equal("00", submit.GetValidityPeriod(0));
            Assert.Equal("01", submit.GetFirstOctetValue());
            Assert.Equal("C9", submit.GetValidityPeriod(63));
            // A value beyond the range is expected to saturate at FF.
            Assert.Equal("FF", submit.GetValidityPeriod(500));
            // Pack writes a comma-separated list, the same form FirstOctet.Unpack reads in the
            // next test.
            Assert.Equal("128,64,32,1", new Deliver(0xE5).Pack());
        }

        [Fact]
        public void FirstOctetUnpacksWhatPackWrites() {
            FirstOctet octet = new FirstOctet();
            octet.Unpack("128,64,32,1");
            Assert.Equal("128,64,32,1", octet.Pack());
            // Input with the wrong number of entries is reported on the console rather than
            // thrown.
            Assert.NotEmpty(TestServer.ConsoleOutput(() => octet.Unpack("1,2")));
        }
    }
}
