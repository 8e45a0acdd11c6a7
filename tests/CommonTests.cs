/*
 * Tests the client-side helpers: the Settings singleton's round trip of typed values and its
 * handling of stored values in the wrong form. Also tests the property control's designer
 * defaults, the starting state of modem properties, and the image resources. TestModem pins
 * GetPortNames to one fixed name, so it serves as a concrete ModemProperties here and in
 * RemotingTests.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Valmebex.ATSMS.Remote.Client;
using Valmebex.ATSMS.Remote.Common;
using Valmebex.ATSMS.Remote.ServerProperties;
using Xunit;

namespace Valmebex.ATSMS.Remote.Tests
{
    public class TestModem : ModemProperties
    {
        public override string[] GetPortNames() {
            return new[] { "COM1" };
        }
    }

    public class CommonTests
    {
        /// <summary>
        /// Assigned as AppName before any read or write, so every test's keys live under this one
        /// name.
        /// </summary>
        private const String AppName = "ATSMSRemoteTests";

        [Fact]
        public void SettingsReadBackWhatIsWritten() {
            Settings settings = Settings.Instance;
            settings.AppName = AppName;
            settings.Write("Main/Count", 3);
            settings.Write("Main/Ratio", 0.5f);
            settings.Write("Main/Visible", true);
            settings.Write("Main/Title", "SMS");
            settings.Write("Main/Size", new Size(800, 600));
            settings.Write("Main/Location", new Point(10, 20));
            // Assigning the same name a second time must not lose what was just written, which the
            // reads below check.
            settings.AppName = AppName;

            Assert.Equal(3, settings.Get("Main/Count", 0));
            Assert.Equal(0.5f, settings.Get("Main/Ratio", 0f));
            Assert.True(settings.Get("Main/Visible", false));
            Assert.Equal("SMS", settings.Get("Main/Title", ""));
            Assert.Equal(new Size(800, 600), settings.Get("Main/Size", Size.Empty));
            Assert.Equal(new Point(10, 20), settings.Get("Main/Location", Point.Empty));
            // A key that was never written yields the supplied default.
            Assert.Equal("none", settings.Get("Main/Missing", "none"));
        }

        [Fact]
        public void SettingsBadStoredValues() {
            Settings settings = Settings.Instance;
            settings.AppName = AppName;
            settings.Write("Bad/Size", "800");
            settings.Write("Bad/Visible", "yes");
            // The two types fail differently: a stored string that can't become a Size gives back
            // the default, while a stored "yes" read as Boolean is expected to throw
            // FormatException.
            Assert.Equal(new Size(1, 1), settings.Get("Bad/Size", new Size(1, 1)));
            Assert.Throws<FormatException>(() => settings.Get("Bad/Visible", false));
        }

        [Fact]
        public void SettingsWriteBeforeAnyGet() {
            // Builds a fresh Settings through its non-public constructor and sets the private
            // m_AppName by reflection, skipping the AppName setter, so Write runs on an instance
            // nothing has read from yet.
            Settings settings = (Settings)Activator.CreateInstance(typeof(Settings), true);
            typeof(Settings).GetField("m_AppName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, AppName);
            settings.Write("Main/Size", new Size(640, 480));
            Assert.Equal(new Size(640, 480), settings.Get("Main/Size", Size.Empty));
        }

        [Fact]
        public void PropertiesCtrlHasItsDesignerLookAndKeepsItsClient() {
            using (PropertiesCtrl ctrl = new PropertiesCtrl()) {
                // These values pin the control's designer look; changing them in the designer
                // breaks this test.
                Assert.Equal(Color.FromArgb(153, 180, 209), ctrl.BackColor);
                Assert.Equal(BorderStyle.FixedSingle, ctrl.BorderStyle);
                Assert.Equal(new Size(126, 131), ctrl.Size);
                Assert.Equal("PropertiesCtrl", ctrl.Name);
                SMSClient client = new SMSClient();
                ctrl.LoadProps(client);
                // LoadProps is expected to keep the very object it was given, not a copy.
                Assert.Same(client, ctrl.Client);
            }
        }

        [Fact]
        public void ModemPropertiesStartDisconnected() {
            TestModem modem = new TestModem();
            // Before any modem update a new ModemProperties is expected to report disconnected,
            // not registered and an unknown operator.
            Assert.Equal("Disconnected", modem.ModemState);
            Assert.Equal("Not Registered", modem.RegistrationStatus);
            Assert.Equal("Unknown", modem.Operator);
        }

        [Fact]
        public void ImagesLoadTheirBitmaps() {
            foreach (Bitmap image in new[] { Images.CopyOne, Images.DeleteOne, Images.Move_Back, Images.Move_Next, Images.Status }) {
                // Each image resource is expected to be a 16 by 16 bitmap.
                Assert.Equal(new Size(16, 16), image.Size);
            }
        }
    }
}
