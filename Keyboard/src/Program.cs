/*
 * Launches the on-screen keyboard program and reports its process ID as the exit code, or 0 when
 * no process was obtained.
 */
using System;

namespace Keyboard
{
    class Program
    {
        static int Main(string[] args)
        {
            try
            {
                System.Diagnostics.Process Keyboard = null;
                try
                {
                    Keyboard = System.Diagnostics.Process.Start("osk.exe");
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
                // Null covers both a failed start, whose message was printed, and Process.Start
                // returning null when no new process is started.
                if (Keyboard == null)
                {
                    return 0;
                }
                else
                {
                    return Keyboard.Id;
                }
            }
            catch
            {
                return 0;
            }
        }
    }
}
