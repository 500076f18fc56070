using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AxSHDocVw;
using Microsoft.Win32;
using TalreBex;
using Xunit;

namespace InstallTools.Tests
{
    public class TalreBexTests : Machine
    {
        const string Prod = "http://prod.portal.example/portalapp_v2/";
        const string Extensions = @"Software\Microsoft\Internet Explorer\Extensions";
        const string CommandBar = @"Software\Microsoft\Internet Explorer\LowRegistry\CommandBar";
        const string Bar = @"SOFTWARE\Microsoft\Internet Explorer\Explorer Bars\{8A2DEAAB-6886-4BFC-B7CA-095BC326E807}";
        /// <summary>
        /// These are the bytes expected at offset 532 of ITBar7Layout.
        /// </summary>
        static readonly byte[] Clsid = { 0xab, 0xea, 0x2d, 0x8a, 0x86, 0x68, 0xfc, 0x4b, 0xb7, 0xca, 0x09, 0x5b, 0xc3, 0x26, 0xe8, 0x07 };

        static TellelinRegForm Started(string customerId)
        {
            TellelinRegForm form = new TellelinRegForm();
            form.SetCustomerId(customerId);
            form.Init();
            return form;
        }

        // The page the browser is at, as its address box shows it.
        static string Address(TellelinRegForm form)
        {
            return form.Controls[0].Controls[0].Text;
        }

        static void Go(TellelinRegForm form, string page)
        {
            object none = null;
            ((AxWebBrowser)form.Controls[0]).Navigate(Prod + page, ref none, ref none, ref none, ref none);
        }

        /// <summary>
        /// A null argument leaves ButtonLayout unset before the run.
        /// </summary>
        static byte[] ButtonLayoutAfterB(byte[] before)
        {
            if (before != null)
                Set(Registry.CurrentUser, CommandBar, "ButtonLayout", before);
            Assert.Equal(0, RunExe("TalreBex.exe", "-b"));
            byte[] after = (byte[])Get(Registry.CurrentUser, CommandBar, "ButtonLayout");
            // The key is removed after each run so the next call starts without a CommandBar key.
            Registry.CurrentUser.DeleteSubKeyTree(CommandBar, false);
            return after;
        }

        [Fact]
        public void ButtonLayoutAndBarSizeOfTheProgramsBOption()
        {
            // Two visible extensions count; one the user has settings for and a hidden one do not: id 17.
            Set(Registry.LocalMachine, Extensions + @"\{A1}", "Default Visible", "Yes");
            Set(Registry.LocalMachine, Extensions + @"\{B2}", "Default Visible", "Yes");
            Set(Registry.LocalMachine, Extensions + @"\{C3}", "Default Visible", "Yes");
            Set(Registry.LocalMachine, Extensions + @"\{D4}", "Default Visible", "No");
            Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Ext\Settings\{C3}").Close();
            Set(Registry.LocalMachine, Bar, "BarSize", Filled(8, 0xff));
            Registry.CurrentUser.CreateSubKey(Bar).Close();

            // With no prior layout, the result is the 7,0,0,0 header, then 17 and the entries 1,
            // 3, 4, 5, 6, 7, each four bytes.
            Assert.Equal(new byte[] { 7, 0, 0, 0, 17, 1, 0, 0, 1, 1, 0, 0, 3, 1, 0, 0, 4, 1, 0, 0, 5, 1, 0, 0, 6, 1, 0, 0, 7, 1, 0, 0 },
                ButtonLayoutAfterB(null));
            // An existing 17 is moved to the front and the other entries keep their order.
            Assert.Equal(new byte[] { 7, 0, 0, 0, 17, 1, 0, 0, 1, 1, 0, 0, 3, 1, 0, 0, 4, 1, 0, 0 },
                ButtonLayoutAfterB(new byte[] { 7, 0, 0, 0, 1, 1, 0, 0, 3, 1, 0, 0, 17, 1, 0, 0, 4, 1, 0, 0 }));
            // A missing 17 is put at the front without dropping any entry.
            Assert.Equal(new byte[] { 7, 0, 0, 0, 17, 1, 0, 0, 1, 1, 0, 0, 3, 1, 0, 0 },
                ButtonLayoutAfterB(new byte[] { 7, 0, 0, 0, 1, 1, 0, 0, 3, 1, 0, 0 }));

            Rectangle screen = Screen.PrimaryScreen.Bounds;
            // The bounds are inclusive, so a 1024x768 screen counts as small. These are the same
            // limits Init stores as SmallScreenWidth and SmallScreenHeight.
            bool small = screen.Width <= 1024 || screen.Height <= 768;
            // Only the first two bytes change; the other six keep the 0xff that Filled wrote.
            byte[] expected = { (byte)(small ? 0x85 : 0x4b), (byte)(small ? 0x00 : 0x01), 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
            Assert.Equal(expected, Get(Registry.LocalMachine, Bar, "BarSize"));
            // The user key created empty above gets the same value.
            Assert.Equal(expected, Get(Registry.CurrentUser, Bar, "BarSize"));
        }

        [Fact]
        public void WithoutExtensionsNothingIsWritten()
        {
            // With no extensions listed, the -b run still exits 0 but writes no ButtonLayout.
            Assert.Null(ButtonLayoutAfterB(null));
        }

        [Fact]
        public void InitWritesTheSettingsAndOpensTheStartPage()
        {
            Set(Registry.LocalMachine, Preferences, "GUID", "guid-2");
            // The length is taken first so that only lines written during this test are searched
            // below.
            int logged = LogTests.Contents().Length;
            using (TellelinRegForm form = Started("ACME42"))
            {
                Assert.Equal(Prod + "Default_2.aspx?GUID=guid-2&Version=2.0.0.21&CId=ACME42", Address(form));
                Assert.Equal(new Size(585, 460), form.Size);
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Preferences))
            {
                Assert.Equal("ProdSite", key.GetValue("CurrentSet"));
                Assert.Equal("OFF", key.GetValue("DEBUG"));
                Assert.Equal("2.0.0.21", key.GetValue("Version"));
                Assert.Equal(1024, key.GetValue("SmallScreenWidth"));
                Assert.Equal(768, key.GetValue("SmallScreenHeight"));
                Assert.Equal("ACME42", key.GetValue("CustomerId"));
            }
            foreach (string site in new[] { "StagingSite", "ProProdSite", "ProdSite" })
            {
                Assert.EndsWith("/portalapp_v2/", (string)Get(Registry.LocalMachine, Preferences + "\\" + site, "BaseURL"));
                Assert.Equal("AdDisplay2.aspx?", Get(Registry.LocalMachine, Preferences + "\\" + site, "AddInPage"));
                Assert.Equal("AddToPrefWidget.aspx?Keyword=", Get(Registry.LocalMachine, Preferences + "\\" + site, "AddToLPPage"));
            }
            Assert.Contains("AddInPage = AdDisplay2.aspx? \r\n", LogTests.Contents().Substring(logged));
        }

        [Fact]
        public void On64BitWindowsTheSettingsGoUnderWow6432NodeWithANewGuid()
        {
            // This key alone must decide where the settings go, because Machine removes it before
            // every test.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WOW6432Node").Close();
            using (TellelinRegForm form = Started(""))
            {
                // The GUID is the text between the first '=' and '&'. Comparing it with
                // Guid.Parse's output checks that it is a real GUID in lower-case hyphenated form.
                string guid = Address(form).Split('=')[1].Split('&')[0];
                Assert.Equal(Prod + "Default_2.aspx?GUID=" + Guid.Parse(guid) + "&Version=2.0.0.21&CId=", Address(form));
            }
            Assert.Equal("ProdSite", Get(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Tellelin\Preferences", "CurrentSet"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(Preferences));
        }

        [Fact]
        public void EachKnownPageSizesTheWindow()
        {
            using (TellelinRegForm form = Started("ACME42"))
            {
                Go(form, "register_2.aspx?GUID=g");
                Assert.Equal(new Size(565, 725), form.Size);
                Go(form, "RegisterStep3.aspx");
                Assert.Equal(new Size(585, 690), form.Size);
                Go(form, "AddPrefWidget.aspx?Keyword=k");
                Assert.Equal(new Size(560, 635), form.Size);
            }
        }

        [Fact]
        public void TheLoginDonePageSavesItsGuid()
        {
            using (TellelinRegForm form = Started("ACME42"))
            {
                Go(form, "RegisterStep5_2.aspx?Step=5&GUID=guid-3");
                Assert.Equal("guid-3", Get(Registry.LocalMachine, Preferences, "GUID"));
                Assert.Equal(new Size(485, 475), form.Size);
            }
        }

        [Fact]
        public void TheClosePageSavesTheGuidWritesTheToolbarAndClosesIE()
        {
            Set(Registry.CurrentUser, WebBrowser, "ITBar7Layout", new byte[600]);
            // The form is not in a using block because the close page disposes it.
            TellelinRegForm form = Started("ACME42");
            Process ie = StartIE();
            // The answerer is started before navigating so it is already polling when the box
            // shows.
            Process answer = AnswerBox();

            Go(form, "close.aspx?GUID=guid-4");
            Assert.True(form.GetStatus());
            Assert.True(form.IsDisposed);
            Assert.Equal("guid-4", Get(Registry.LocalMachine, Preferences, "GUID"));
            byte[] layout = (byte[])Get(Registry.CurrentUser, WebBrowser, "ITBar7Layout");
            // ITBar7Layout is 600 bytes: the 16 from 532 must match Clsid, and the 52 from 548 to
            // the end must be zero.
            Assert.Equal(Clsid, layout.Skip(532).Take(16));
            Assert.Equal(new byte[52], layout.Skip(548));
            Assert.True(answer.WaitForExit(10000) && answer.ExitCode == 0, "the myTellelin box was not shown");
            Assert.True(ie.WaitForExit(10000), "IEXPLORE was not killed");
        }

        [Fact]
        public void CancelOrErrorFailsOnlyAFirstInstall()
        {
            TellelinRegForm first = Started("ACME42");
            Go(first, "Cancel.aspx");
            Assert.False(first.GetStatus());
            Assert.True(first.IsDisposed);

            // The second run counts as a repeat install, so its Error page still reports success.
            TellelinRegForm again = Started("ACME42");
            Go(again, "Error.aspx?Code=1");
            Assert.True(again.GetStatus());
        }
    }
}
