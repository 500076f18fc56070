using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InstallTools.Tests
{
    /// <summary>
    /// Base of every test: the registry trees the programs touch are saved and emptied before a
    /// test and put back after it, and the IEXPLORE processes and the box answerer it started end.
    /// </summary>
    public abstract class Machine : IDisposable
    {
        public const string Preferences = @"SOFTWARE\Tellelin\Preferences";
        public const string WebBrowser = @"Software\Microsoft\Internet Explorer\Toolbar\WebBrowser";

        /// <summary>
        /// WOW6432Node is emptied before every test, so only a test that creates it sees a 64-bit
        /// layout.
        /// </summary>
        static readonly string[] MachineTrees = { @"SOFTWARE\Tellelin", @"SOFTWARE\WOW6432Node", @"SOFTWARE\Microsoft\Internet Explorer" };
        static readonly string[] UserTrees = { @"Software\Microsoft\Internet Explorer", @"Software\Microsoft\Windows\CurrentVersion\Ext\Settings" };

        readonly List<Action> restore = new List<Action>();
        readonly List<Process> started = new List<Process>();
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "installtools-" + Guid.NewGuid().ToString("N"));

        protected Machine()
        {
            Directory.CreateDirectory(Folder);
            foreach (string tree in MachineTrees)
                Save(Registry.LocalMachine, tree);
            foreach (string tree in UserTrees)
                Save(Registry.CurrentUser, tree);
        }

        public void Dispose()
        {
            foreach (Process p in started)
                if (!p.HasExited)
                    p.Kill();
            // Each tree is put back in the order it was saved.
            foreach (Action a in restore)
                a();
            Directory.Delete(Folder, true);
        }

        void Save(RegistryKey root, string tree)
        {
            Dictionary<string, object> saved = null;
            using (RegistryKey key = root.OpenSubKey(tree))
                if (key != null)
                    saved = Read(key);
            // The false argument means a missing tree is not an error, so each tree starts absent
            // either way.
            root.DeleteSubKeyTree(tree, false);
            restore.Add(() =>
            {
                // The tree is deleted again before the rewrite, so keys a test added never
                // survive, and a tree that was absent before stays absent.
                root.DeleteSubKeyTree(tree, false);
                if (saved != null)
                    using (RegistryKey key = root.CreateSubKey(tree))
                        Write(key, saved);
            });
        }

        // Values by name, and subkeys under "\" + name.
        static Dictionary<string, object> Read(RegistryKey key)
        {
            var tree = new Dictionary<string, object>();
            foreach (string name in key.GetValueNames())
                tree[name] = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
            foreach (string name in key.GetSubKeyNames())
                using (RegistryKey sub = key.OpenSubKey(name))
                    tree["\\" + name] = Read(sub);
            return tree;
        }

        static void Write(RegistryKey key, Dictionary<string, object> tree)
        {
            foreach (KeyValuePair<string, object> item in tree)
                if (!item.Key.StartsWith("\\"))
                    key.SetValue(item.Key, item.Value);
                else
                    using (RegistryKey sub = key.CreateSubKey(item.Key.Substring(1)))
                        Write(sub, (Dictionary<string, object>)item.Value);
        }

        protected static void Set(RegistryKey root, string path, string name, object value)
        {
            using (RegistryKey key = root.CreateSubKey(path))
                key.SetValue(name, value);
        }

        protected static object Get(RegistryKey root, string path, string name)
        {
            using (RegistryKey key = root.OpenSubKey(path))
                return key == null ? null : key.GetValue(name);
        }

        /// <summary>
        /// For example, Filled(8, 0xff) gives eight bytes of 0xff.
        /// </summary>
        protected static byte[] Filled(int length, byte value)
        {
            byte[] bytes = new byte[length];
            for (int i = 0; i < length; i++)
                bytes[i] = value;
            return bytes;
        }

        protected Process Start(string file, string arguments)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false };
            Process p = Process.Start(info);
            // Every started process is recorded so that Dispose kills any still running.
            started.Add(p);
            return p;
        }

        /// <summary>A long-running program under the name IEXPLORE, as the programs look for it.</summary>
        protected Process StartIE()
        {
            string ie = Path.Combine(Folder, "IEXPLORE");
            // A copy of sleep named IEXPLORE gives a process with that name, and the argument 300
            // keeps it alive for 300 seconds.
            Process.Start("cp", "/bin/sleep " + ie).WaitForExit();
            return Start(ie, "300");
        }

        /// <summary>
        /// Answers the myTellelin box with Return as a person would, once it shows; the process
        /// exits 0 when it answered one.
        /// </summary>
        protected Process AnswerBox()
        {
            // The script polls 150 times at 0.2 s, about 30 s. It waits 0.5 s after finding the
            // window before pressing Return, and exits 1 if the box never appears.
            return Start("bash", "-c \"for i in $(seq 150); do w=$(xdotool search --name '^myTellelin$' 2>/dev/null | head -1); "
                + "if [ -n \\\"$w\\\" ]; then sleep 0.5; xdotool key --window $w Return; exit 0; fi; sleep 0.2; done; exit 1\"");
        }

        /// <summary>Runs a built program with mono, as users start it; environment holds NAME=value pairs.</summary>
        protected static int RunExe(string exe, string arguments, params string[] environment)
        {
            var info = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + " " + arguments) { UseShellExecute = false };
            foreach (string pair in environment)
                info.EnvironmentVariables[pair.Split('=')[0]] = pair.Split('=')[1];
            using (Process p = Process.Start(info))
            {
                // After 60 s the test fails instead of hanging.
                Assert.True(p.WaitForExit(60000), exe + " did not end");
                return p.ExitCode;
            }
        }
    }
}
