using System;
using System.IO;
using Xunit;

namespace InstallTools.Tests
{
    /// <summary>
    /// Every test here reads one shared log file that other tests also write to, so the checks look
    /// at its end or at substrings rather than its whole text.
    /// </summary>
    public class LogTests
    {
        // Where Logging.Log writes under Mono without MONO_IOMAP: a file of that name in the working folder.
        public static string Contents()
        {
            // FileShare.ReadWrite lets this read succeed while the log is still held open for
            // writing, and OpenOrCreate gives an empty text instead of an error before any write.
            using (var stream = new FileStream("c:\\pg_IEAdIn_install.log", FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        [Fact]
        public void AppendsLinesWithTheCategoryPaddedOrCutToSeven()
        {
            Logging.Log.Write("Installer", "first");
            Logging.Log.Write("Err", "second");
            Logging.Log.Write("third");
            // Each line ends in " \r\n" and a missing category becomes seven spaces; the $ anchor
            // requires these three to be the last lines.
            Assert.Matches(":Install first \r\n[^\n]*:Err     second \r\n[^\n]*:        third \r\n$", Contents());
        }

        [Fact]
        public void ReopensTheFileAfter5000WritesKeepingItsLines()
        {
            Logging.Log.Write("mark", "before the reopen");
            // The loop makes 5001 writes, one past 5000.
            for (int i = 0; i <= 5000; i++)
                Logging.Log.Write("count " + i);
            Logging.Log.Write("mark", "after the reopen");
            string log = Contents();
            Assert.Contains(":mark    before the reopen \r\n", log);
            Assert.Contains(" ... continued from previous file \r\n", log);
            Assert.Contains(":mark    after the reopen \r\n", log);
        }

        [Fact]
        public void AnExceptionReplacesTheLogAndLaterLinesAppend()
        {
            Logging.Log.Write("mark", "to be replaced");
            Exception caught;
            try { throw new InvalidOperationException("setup failed"); }
            catch (Exception e) { caught = e; }

            Logging.Log.Write(caught);
            Logging.Log.Write("mark", "after the exception");
            string log = Contents();
            // Writing an exception starts the file over with the exception text, so earlier lines
            // are gone.
            Assert.StartsWith(caught.ToString(), log);
            Assert.DoesNotContain("to be replaced", log);
            Assert.EndsWith(":mark    after the exception \r\n", log);
        }
    }
}
