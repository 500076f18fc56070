using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace InstallTools.Tests
{
    public class CloseAllIETests : Machine
    {
        [Fact]
        public void ClosesIEAfterTheBoxOnlyOnAnExistingInstall()
        {
            Process ie = StartIE();
            Process answer = AnswerBox();
            new CloseAllIE.CloseAllIEClass();
            Assert.False(ie.WaitForExit(1000), "not installed: IEXPLORE must live on");

            Set(Registry.LocalMachine, Preferences, "Version", "2.0.0.21");
            new CloseAllIE.CloseAllIEClass();
            Assert.True(answer.WaitForExit(10000) && answer.ExitCode == 0, "the myTellelin box was not shown");
            Assert.True(ie.WaitForExit(10000), "IEXPLORE was not killed");
        }

        [Fact]
        public void ZeroesTheMediaBarBytesOfTheLayoutThatIsThere()
        {
            Set(Registry.CurrentUser, WebBrowser, "ITBar7Layout", Filled(600, 0xff));
            new CloseAllIE.CloseAllIEClass();
            byte[] layout = (byte[])Get(Registry.CurrentUser, WebBrowser, "ITBar7Layout");
            for (int i = 0; i < 600; i++)
                Assert.Equal(i >= 532 && i <= 547 ? 0 : 0xff, layout[i]);

            Registry.CurrentUser.DeleteSubKeyTree(WebBrowser);
            Set(Registry.CurrentUser, WebBrowser, "ITBarLayout", Filled(548, 0xff));
            new CloseAllIE.CloseAllIEClass();
            Assert.Equal(new byte[16], ((byte[])Get(Registry.CurrentUser, WebBrowser, "ITBarLayout")).Skip(532));
            Assert.Null(Get(Registry.CurrentUser, WebBrowser, "ITBar7Layout"));
        }

        [Fact]
        public void TheProgramDeletesPageowebUnderTempLow()
        {
            string pageoweb = Path.Combine(Folder, "Low", "pageoweb");
            Directory.CreateDirectory(Path.Combine(pageoweb, "cache"));
            File.WriteAllText(Path.Combine(pageoweb, "cache", "page.htm"), "<html/>");

            Assert.Equal(0, RunExe("CloseAllIE.exe", "", "MONO_IOMAP=all", "TMPDIR=" + Folder));
            Assert.False(Directory.Exists(pageoweb));
            Assert.True(Directory.Exists(Path.Combine(Folder, "Low")));
        }

        [Fact]
        public void TheFormVariantZeroesITBar7Layout()
        {
            Set(Registry.CurrentUser, WebBrowser, "ITBar7Layout", Filled(548, 0xff));
            new CloseAllIE.CloseAllIE();
            byte[] layout = (byte[])Get(Registry.CurrentUser, WebBrowser, "ITBar7Layout");
            Assert.Equal(new byte[16], layout.Skip(532));
            Assert.Equal(0xff, layout[531]);
        }
    }
}
