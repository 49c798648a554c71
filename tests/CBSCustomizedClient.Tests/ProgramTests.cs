/*
 * Runs the built client as a child process and checks two results: the lines the recording script
 * logs for each launcher or browser call, and the LiveUpdate.ini file in the base directory. xUnit
 * makes a new instance for each test, so each test gets its own temporary directory holding the
 * script and its log, removed in Dispose. LiveUpdate.ini sits in the shared base directory, so the
 * constructor deletes it first. Parallel runs are disabled, so one test's file never shows in
 * another's checks.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: System.Runtime.Versioning.SupportedOSPlatform("linux")]

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Syromex.CBSCustomizedClient.Tests
{
    // Runs the built customizeclient as the product does. The launcher (WS_LAUNCHER) and the
    // system's browser (BROWSER, through xdg-open) are a script that records its arguments.
    public class ProgramTests : IDisposable
    {
        static readonly string Client = Path.Combine(AppContext.BaseDirectory, "customizeclient");
        static readonly string Sample = Path.Combine(AppContext.BaseDirectory, "Customize.xml");
        static readonly string LiveUpdate = Path.Combine(AppContext.BaseDirectory, "LiveUpdate.ini");
        /// <summary>
        /// Unique for each instance, so log lines from earlier tests never mix in.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory().FullName;
        readonly string recorder;

        public ProgramTests()
        {
            File.Delete(LiveUpdate);
            recorder = Path.Combine(dir, "record");
            // Each call appends all its arguments as one line to the opened log, so two openings
            // in one test give two lines in call order.
            File.WriteAllText(recorder, $"#!/bin/sh\necho \"$@\" >> {dir}/opened\n");
            // Read and execute for the owner only are enough for the OS to run the script directly
            // as a program.
            File.SetUnixFileMode(recorder, UnixFileMode.UserRead | UnixFileMode.UserExecute);
        }

        public void Dispose() => Directory.Delete(dir, true);

        // Runs the command and returns what the launcher and the browser were asked to open.
        string Run(string launcher, params string[] command)
        {
            // The first element is the program. The rest go through ArgumentList, so each is
            // passed as a single argument with no shell quoting.
            var start = new ProcessStartInfo(command[0]) { RedirectStandardOutput = true };
            foreach (string arg in command[1..])
                start.ArgumentList.Add(arg);
            start.Environment["WS_LAUNCHER"] = launcher;
            start.Environment["BROWSER"] = recorder;
            // With no display or desktop set, xdg-open falls back to the program named in BROWSER,
            // which is the recorder.
            start.Environment.Remove("DISPLAY");
            start.Environment.Remove("XDG_CURRENT_DESKTOP");
            using Process process = Process.Start(start);
            process.StandardOutput.ReadToEnd(); // ends when the browser that xdg-open starts has ended too
            process.WaitForExit();
            string opened = Path.Combine(dir, "opened");
            // An empty string means neither the launcher nor the browser was called.
            return File.Exists(opened) ? File.ReadAllText(opened) : "";
        }

        [Fact]
        public void OpenUrlGoesToLauncherAsHiddenJumpOnlyWhenOnline()
        {
            // unshare -n gives the client a network namespace with no connections, so the offline
            // run must open nothing. The online run must pass the launcher the URL and 1.
            Assert.Equal("", Run(recorder, "unshare", "-n", Client, "/OpenURL", "http://a.example/"));
            Assert.Equal("http://a.example/ 1\n", Run(recorder, Client, "/OpenURL", "http://a.example/"));
        }

        [Fact]
        public void FilePathWritesLiveUpdateAndOpensAgentTypePageInLanguage()
        {
            // Runs twice with the same log, once for AgentType 4 and once for 13, so the expected
            // text below holds both lines in that order.
            Run(recorder, Client, "/FilePath", Sample, "/Language", "FRA", "/AgentType", "4");
            string opened = Run(recorder, Client, "/FilePath", Sample, "/Language", "FRA", "/AgentType", "13");

            Assert.Equal("https://www.product.example/fr/buy.html 0\nhttp://cbs.example/go.php?pid=3050&m=C7 0\n", opened);
            Assert.Equal("[System]\nProductID=3050\nEnableUpdate=1\n", File.ReadAllText(LiveUpdate));
        }

        [Fact]
        public void MissingCustomizeFileWritesAndOpensNothing()
        {
            // The file does not exist, so the client must neither write LiveUpdate.ini nor open
            // anything.
            Assert.Equal("", Run(recorder, Client, "/FilePath", Path.Combine(dir, "none.xml"), "/Language", "FRA", "/AgentType", "4"));
            Assert.False(File.Exists(LiveUpdate));
        }

        [Fact]
        public void FailedLauncherFallsBackToBrowserUnlessJumpIsHidden()
        {
            string hidden = Path.Combine(dir, "hidden.xml");
            // A copy of the sample with each quoted "Jump" turned into "Hide".
            File.WriteAllText(hidden, File.ReadAllText(Sample).Replace("\"Jump\"", "\"Hide\""));

            // The false program always exits with failure, so the launcher fails. The hidden copy
            // then opens nothing, while the sample falls back to the browser, which gets only the
            // URL.
            Assert.Equal("", Run("false", Client, "/FilePath", hidden, "/Language", "ENG", "/AgentType", "4"));
            Assert.Equal("https://www.product.example/buy.html\n", Run("false", Client, "/FilePath", Sample, "/Language", "ENG", "/AgentType", "4"));
        }
    }
}
