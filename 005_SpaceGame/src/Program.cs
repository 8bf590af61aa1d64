/*
 * Entry point that parses launch switches, runs the game until it exits, and relaunches the
 * process when a restart was requested. Outside a debugger, any escaping exception is reported to
 * a remote tracker and shown in a message box. A failure while reporting is swallowed, so the box
 * still appears.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using torravan.Awards;

namespace SpaceGame
{
    static class Program
    {
        #region Core

        static void Main(string[] args)
        {
            // When we are in Debug mode, we do not want to swallow the exception,
            // which hinders debugging, otherwise we send an error report to the
            // error_report server.
            if (Debugger.IsAttached)
            {
                RunProgram(args);
            }
            else
            {
                try
                {
                    RunProgram(args);
                }
                catch (Exception error)
                {
                    try
                    {
                        // send error message to server
                        using (dotgametracker.Tracker t = new dotgametracker.Tracker(4, "gametracker.example", 80, "tracker/", "YOUR_TRACKER_KEY"))
                        {

                            // The report carries the exception's type name, message, stack trace
                            // and source.
                            Dictionary<string, object> report = new Dictionary<string, object>();
                            report["type"] = error.GetType().ToString();
                            report["message"] = error.Message;
                            report["stack"] = error.StackTrace;
                            report["source"] = error.Source;

                            t.track(14, report);
                        }
                    }
                    catch (Exception)
                    {
                        // if an error occurs while we try to send the report,
                        // there is nothing we can do
                    }

                    // alert user that an error has occured
                    MessageBox.Show(error.Message + "\n\n" + error.StackTrace);
                }
            }
        }

        static void RunProgram(string[] args)
		{
            // Switches are matched by prefix: "-lde" and "-len" set the language, and any other
            // "-l" suffix is ignored. "-x" turns on simulated trial mode and "-d" the debug menu.
            // If a switch repeats, the later one wins.
            foreach (string curArg in args)
            {
                if (curArg.StartsWith("-l", StringComparison.Ordinal))
                {
                    string language = curArg.Substring(2);
                    if (language == "de")
                        globals.language = Languages.German;
                    else if (language == "en")
                        globals.language = Languages.English;
                }
                else if (curArg.StartsWith("-x", StringComparison.Ordinal))
                {
                    Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = true;
                }
                else if (curArg.StartsWith("-d", StringComparison.Ordinal))
                {
                    globals.debug_enableDebugMenu = true;
                }
            }
            // The game is stored globally before running, and the using block disposes it once Run
            // returns.
            globals.game = new GameLocic();
            using (GameLocic game = globals.game)
            {
                game.Run();
            }
            if (globals.restartGame)
            {
                Process program2 = new Process();
                program2.StartInfo.FileName = Environment.ProcessPath;
                // When the process is the dotnet host, the assembly path must come first so the
                // relaunch loads the same program, followed by the original arguments.
                if (System.IO.Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet") // started as "dotnet SolarStruggle.dll"
                    program2.StartInfo.ArgumentList.Add(typeof(Program).Assembly.Location);
                foreach (string arg in args)
                    program2.StartInfo.ArgumentList.Add(arg);
                // ArgumentList can only be used with UseShellExecute set to false.
                program2.StartInfo.UseShellExecute = false;
                program2.Start();
            }
		}

        #endregion
    }
}
