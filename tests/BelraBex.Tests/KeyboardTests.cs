/*
 * Runs Keyboard.exe under mono as a child process with a chosen PATH and an OSK_LOG file, then
 * checks its exit code, its standard output and the log. Putting the stubs/osk folder first on
 * PATH makes the keyboard available, and leaving it out makes it missing.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace BelraBex.Tests
{
    public class KeyboardTests
    {
        /// <summary>
        /// Walks up from the test binaries' folder until it reaches the folder that holds
        /// Suite.slnx.
        /// </summary>
        private static string mRoot
        {
            get
            {
                string vFolder = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(vFolder, "Suite.slnx")))
                    vFolder = Path.GetDirectoryName(vFolder);
                return vFolder;
            }
        }

        private static int runKeyboard(string pPath, string pLog, out string pOutput)
        {
            ProcessStartInfo vStart = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Keyboard.exe"));
            vStart.UseShellExecute = false;
            vStart.RedirectStandardOutput = true;
            vStart.EnvironmentVariables["PATH"] = pPath;
            vStart.EnvironmentVariables["OSK_LOG"] = pLog;
            using (Process vProcess = Process.Start(vStart))
            {
                // Output is read to the end before WaitForExit, so a full output pipe cannot stop
                // the child before it exits.
                pOutput = vProcess.StandardOutput.ReadToEnd();
                vProcess.WaitForExit();
                return vProcess.ExitCode;
            }
        }

        [Fact]
        public void TheKeyboardIsStartedAndItsProcessIdReturned()
        {
            string vLog = Path.GetTempFileName();
            string vOutput;

            int vExitCode = runKeyboard(Path.Combine(mRoot, "stubs", "osk") + ":/usr/bin:/bin", vLog, out vOutput);

            // A non-zero exit code is taken as the returned process ID. The stub's log line shows
            // it was really started.
            Assert.NotEqual(0, vExitCode);
            Assert.Contains("osk.exe started", File.ReadAllText(vLog));
        }

        [Fact]
        public void WithoutTheKeyboardTheErrorIsPrintedAndZeroReturned()
        {
            string vLog = Path.GetTempFileName();
            string vOutput;

            // With no stub on PATH the program should print an error, return 0 and leave the log
            // file empty as GetTempFileName created it.
            Assert.Equal(0, runKeyboard("/usr/bin:/bin", vLog, out vOutput));
            Assert.NotEqual("", vOutput.Trim());
            Assert.Equal("", File.ReadAllText(vLog));
        }
    }
}
