/*
 * Drives the built ActualizaFM.exe end to end and checks what it shows and sends. Start prepares a
 * fresh Mono registry directory and, if asked, a replaced config. It then launches
 * SqlServerStandIn.exe, waits for it to print "listening", and runs the program, answering every
 * window named with "Formulaci" through Answer until the program exits or time runs out. Server
 * stdout, gathered under a lock by the handler set in Mono, is split afterwards into login lines
 * and batches. The tests assert on those lists and on the dialog texts in order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace ActualizaFM.Tests
{
    // Runs the built ActualizaFM.exe under Mono on the X display in DISPLAY, answering each of its
    // message boxes through xdotool and reading their text with Ctrl+C and xclip. The tests stay in
    // one class so that they run one at a time: the stand-in needs UDP port 1434 to itself.
    public class UpdateRunTests
    {
        /// <summary>
        /// Key path under the directory passed as MONO_REGISTRY_PATH. Start creates it so a
        /// values.xml can be placed there, and the LoginMode test reads that file back after the
        /// run.
        /// </summary>
        const string RegistryKey = "LocalMachine/software/microsoft/microsoft sql server/mssql.1/mssqlserver";

        [Fact]
        public void WithoutServerWarnsOnceAndEnds()
        {
            // With no server process, the program must show exactly one warning and exit by
            // itself. Ended being false would mean it was killed at the deadline.
            Run run = Start(null, false);

            Assert.True(run.Ended);
            Assert.Collection(run.Dialogs, text => Assert.StartsWith("Asegurese de terner instalado", text));
        }

        [Fact]
        public void UpdateRunSendsEveryStepInOrderAndEnds()
        {
            Run run = Start(null, true);

            Assert.True(run.Ended);
            Assert.Equal("login: user=sa database=Formulacion", run.Logins.Single());
            // A batch is the text after "batch: " plus every following unprefixed line, so
            // multi-line scripts are checked with Contains.
            Assert.Collection(run.Batches,
                batch => Assert.StartsWith("RESTORE DATABASE [Formutmp]", batch),
                batch => Assert.True(batch.Contains("where artcod < 2000") && batch.Contains("where artcod = @i"), batch),
                batch => Assert.True(batch.Contains("where artcod >= 2000 and artcod < 2027") && batch.Contains("where artdes = @nombre"), batch),
                batch => Assert.Contains("CHARINDEX('Solución laca de uñas'", batch),
                batch => Assert.Contains("CHARINDEX('Suspensión laca de uñas'", batch),
                batch => Assert.Equal("drop database  formutmp", batch));
            Assert.Collection(run.Dialogs,
                text => Assert.StartsWith("Asegurese de tener cerrado", text),
                text => Assert.StartsWith("Proceso de actualización realizado correctamente", text));
        }

        [Fact]
        public void LoginModeOneSwitchesToMixedAndEnablesSaWithTheSetPassword()
        {
            // LoginMode 1 is written before the run. The assertions expect two batches ahead of
            // the restore and the stored value rewritten to 2.
            Run run = Start(1, true, "Clave de esta farmacia");

            Assert.True(run.Ended);
            Assert.Equal("ALTER LOGIN sa ENABLE", run.Batches[0]);
            // The parameter arrives on its own output line after the batch line, so Start has
            // joined it with a newline.
            Assert.EndsWith("\n@clave=Clave de esta farmacia", run.Batches[1]);
            Assert.StartsWith("RESTORE DATABASE [Formutmp]", run.Batches[2]);
            Assert.Contains("type=\"int\">2</value>", File.ReadAllText(Path.Combine(run.Registry, RegistryKey, "values.xml")));
        }

        class Run
        {
            public string Registry;
            public bool Ended;
            public List<string> Dialogs = new List<string>();
            public List<string> Logins = new List<string>();
            public List<string> Batches = new List<string>();
        }

        // claveSa, when given, is set in ActualizaFM.exe.config for this run only.
        static Run Start(int? loginMode, bool withServer, string claveSa = null)
        {
            // A random temp directory per run keeps registry values from one test out of the next.
            var run = new Run { Registry = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) };
            Directory.CreateDirectory(Path.Combine(run.Registry, RegistryKey));
            if (loginMode != null)
                File.WriteAllText(Path.Combine(run.Registry, RegistryKey, "values.xml"),
                    "<values>\n<value name=\"LoginMode\"\ntype=\"int\">" + loginMode + "</value>\n</values>\n");
            string config = Path.Combine(AppContext.BaseDirectory, "ActualizaFM.exe.config");
            // The built config is kept here and written back in finally, so a claveSa override
            // lasts only for this run even if the program hangs.
            string built = File.ReadAllText(config);
            if (claveSa != null)
                File.WriteAllText(config, "<configuration><configSections><sectionGroup name=\"applicationSettings\" type=\"System.Configuration.ApplicationSettingsGroup, System\">" +
                    "<section name=\"ActualizaFM.My.MySettings\" type=\"System.Configuration.ClientSettingsSection, System\" /></sectionGroup></configSections>" +
                    "<applicationSettings><ActualizaFM.My.MySettings><setting name=\"ClaveSa\" serializeAs=\"String\"><value>" + claveSa +
                    "</value></setting></ActualizaFM.My.MySettings></applicationSettings></configuration>");
            var output = new List<string>();
            Process server = withServer ? Mono("SqlServerStandIn.exe", output) : null;
            try
            {
                // One deadline bounds both waits. Start-up may take up to 60 s, and the program
                // loop ends at deadline plus 60 s, at most 120 s from here. If "listening" never
                // appears, the program is still started.
                var deadline = DateTime.Now.AddSeconds(60);
                while (server != null && !Seen(output, "listening") && DateTime.Now < deadline)
                    System.Threading.Thread.Sleep(100);
                Process program = Mono("ActualizaFM.exe", null, run.Registry);
                while (!program.HasExited && DateTime.Now < deadline.AddSeconds(60))
                {
                    // xdotool prints one window id per line, or nothing when none match, and only
                    // the first is answered per pass.
                    string window = Tool("xdotool", "search --name Formulaci").Split('\n')[0];
                    if (window != "")
                        run.Dialogs.Add(Answer(window, run.Dialogs.LastOrDefault()));
                    System.Threading.Thread.Sleep(200);
                }
                run.Ended = program.HasExited;
                if (!run.Ended)
                    program.Kill();
            }
            finally
            {
                File.WriteAllText(config, built);
                if (server != null)
                {
                    // WaitForExit makes sure the server process is gone before the next test
                    // starts its own.
                    server.Kill();
                    server.WaitForExit();
                }
            }
            // Parsing happens only after WaitForExit, when the redirected output has been drained
            // and the handler no longer adds lines.
            foreach (string line in output)
            {
                if (line.StartsWith("login: "))
                    run.Logins.Add(line);
                else if (line.StartsWith("batch: "))
                    run.Batches.Add(line.Substring(7));
                else if (run.Batches.Count > 0)
                    run.Batches[run.Batches.Count - 1] += "\n" + line;
            }
            return run;
        }

        // Copies the box's text with Ctrl+C, reads it back from the clipboard once it differs from the
        // box before, then presses OK and waits for the box to go.
        static string Answer(string window, string previous)
        {
            Tool("xdotool", "windowfocus --sync " + window);
            string text = previous;
            for (int tries = 0; text == previous && tries < 50; tries++)
            {
                Tool("xdotool", "key ctrl+c");
                // The copied text is split on dash rules and part 2 is taken as the message. With
                // fewer than three parts the previous text is kept, so the loop retries, up to 50
                // times.
                string[] parts = Tool("xclip", "-selection clipboard -o").Split(new[] { "---------------------------" }, StringSplitOptions.None);
                text = parts.Length > 2 ? parts[2].Trim() : previous;
            }
            Tool("xdotool", "key Return");
            // getwindowname gives empty output once the window is gone, because Tool returns only
            // trimmed stdout. Polling stops after 50 × 100 ms.
            for (int tries = 0; Tool("xdotool", "getwindowname " + window) != "" && tries < 50; tries++)
                System.Threading.Thread.Sleep(100);
            return text;
        }

        static bool Seen(List<string> output, string text)
        {
            // Same lock as the OutputDataReceived handler, which adds lines on another thread
            // while Start polls.
            lock (output)
                return output.Any(line => line.Contains(text));
        }

        static Process Mono(string exe, List<string> output, string registry = null)
        {
            var info = new ProcessStartInfo("mono", Path.Combine(AppContext.BaseDirectory, exe))
            {
                UseShellExecute = false,
                RedirectStandardOutput = output != null
            };
            if (registry != null)
                info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            Process process = Process.Start(info);
            if (output != null)
            {
                // Null Data marks the end of the stream and is skipped.
                process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
                process.BeginOutputReadLine();
            }
            return process;
        }

        static string Tool(string name, string arguments)
        {
            var info = new ProcessStartInfo(name, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                // Stdout is read to the end before waiting. A tool still running after 10 s is
                // killed.
                string text = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(10000))
                    process.Kill();
                return text.Trim();
            }
        }
    }
}
