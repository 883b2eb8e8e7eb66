using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading;

namespace EmailParserService
{
    /// <summary>
    /// Carries out what clients ask through EmailParserServiceDefinition: runs the Email Parser
    /// program on the configuration folder, by hand or on a schedule, and keeps its output.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class EmailParserServiceImplementation : EmailParserServiceDefinition
    {
        #region Attributes

        /// <summary>
        /// The Email Parser program of the most recent run.
        /// </summary>
        private Process email_parser;

        /// <summary>
        /// The lines that the most recent run has printed so far.
        /// </summary>
        private List<string> most_recent_output = new List<string>();

        /// <summary>
        /// Starts a run every State.autorun_seconds_interval seconds while autorun is on.
        /// </summary>
        private Timer scheduler;

        #endregion

        public void Configure(string configuration_folder_path)
        {
            State.configuration_folder_path = configuration_folder_path;
            State.SaveSettings();
        }

        /// <summary>
        /// Starts the Email Parser program beside this service on the configuration folder and
        /// returns at once; its output lines are collected as they come.
        /// </summary>
        public void Run()
        {
            List<string> output = new List<string>();
            Process parser = new Process();
            parser.StartInfo = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmailParser.exe"), "\"" + State.configuration_folder_path + "\"");
            parser.StartInfo.UseShellExecute = false;
            parser.StartInfo.RedirectStandardOutput = true;
            parser.OutputDataReceived += (sender, line) =>
            {
                if (line.Data != null)
                {
                    lock (output) output.Add(line.Data);
                }
            };
            parser.Start();
            parser.BeginOutputReadLine();
            most_recent_output = output;
            email_parser = parser;
        }

        /// <summary>
        /// Ends the run in progress, if any.
        /// </summary>
        public void Stop()
        {
            if (email_parser != null && !email_parser.HasExited)
            {
                email_parser.Kill();
            }
        }

        public void PauseScheduler()
        {
            if (scheduler != null)
            {
                scheduler.Dispose();
            }
            State.autorun = false;
            State.SaveSettings();
        }

        /// <summary>
        /// Turns autorun on, starts a run at once and then one every autorun_seconds_interval
        /// seconds; a timer takes at most Int32.MaxValue milliseconds.
        /// </summary>
        public void ResumeScheduler()
        {
            State.autorun = true;
            State.SaveSettings();
            if (scheduler != null)
            {
                scheduler.Dispose();
            }
            scheduler = new Timer(tick => Run(), null, 0, (int)Math.Min(State.autorun_seconds_interval * 1000L, Int32.MaxValue));
        }

        public string[] GetMostRecentOutput()
        {
            List<string> output = most_recent_output;
            lock (output) return output.ToArray();
        }
    }
}
