/*
 * Tests that start and stop the service through its protected OnStart and OnStop, then call it as
 * an HTTP client. Each test gets a fresh temporary folder holding a two-line a.txt, and saved
 * settings that point at that folder with autorun off. The tests rely on the Email Parser program
 * printing one line per file in sorted order, followed by a file count.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;
using AutomatedEmailParserService;
using EmailParserService;
using Xunit;

// All tests share State's static fields and its one settings file, so they stay in one class and run one at a time.
public class ServiceTests : IDisposable
{
    /// <summary>
    /// The tests read and overwrite this file, expecting State to save its settings here.
    /// </summary>
    static readonly string settings_file = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\FrozenFrog Software\AutomatedEmailParser\ServiceSettings.xml";

    readonly Service service = new Service();
    readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    EmailParserServiceDefinition client;

    public ServiceTests()
    {
        State.configuration_folder_path = folder;
        State.autorun = false;
        // Int32.MaxValue * 1000L is larger than Int32.MaxValue, so ResumeScheduler clamps the
        // period to 2147483647 ms, about 24.8 days; a resume then yields only the immediate run.
        State.autorun_seconds_interval = Int32.MaxValue;
        State.SaveSettings();
        // ReadAllLines gives two lines here, so the program prints "a.txt: 2 lines".
        File.WriteAllText(Path.Combine(folder, "a.txt"), "1\n2\n");
    }

    // Calls OnStart or OnStop as mono-service does.
    void Call(string name, params object[] args) => typeof(ServiceBase).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, args);

    void Start()
    {
        // The wrapping passes the empty string array as OnStart's one argument; without it, the
        // array itself would become an empty argument list.
        Call("OnStart", new object[] { new string[0] });
        client = ChannelFactory<EmailParserServiceDefinition>.CreateChannel(new BasicHttpBinding(), new EndpointAddress("http://localhost:8733/EmailParser"));
    }

    public void Dispose()
    {
        // A null client means Start never ran, so there is no implementation or host to stop.
        if (client != null) Call("OnStop");
    }

    // Waits up to ten seconds for the output to hold the line.
    string[] OutputWith(string line)
    {
        // If the line never appears, the last snapshot is still returned, so the assertion shows
        // what was printed.
        for (int i = 0; i < 100 && !client.GetMostRecentOutput().Contains(line); i++) Thread.Sleep(100);
        return client.GetMostRecentOutput();
    }

    [Fact]
    public void Configure_saves_the_folder_for_the_next_start()
    {
        Start();
        client.Configure("/tmp/configured");
        Assert.Contains("<configuration_folder_path>/tmp/configured</configuration_folder_path>", File.ReadAllText(settings_file));
        State.configuration_folder_path = "";
        // Clearing the field first proves the value comes back from the file.
        State.LoadSettings();
        Assert.Equal("/tmp/configured", State.configuration_folder_path);
    }

    [Fact]
    public void LoadSettings_keeps_the_fields_when_the_file_is_not_a_SerializableState()
    {
        File.WriteAllText(settings_file, "<other><configuration_folder_path>x</configuration_folder_path></other>");
        State.LoadSettings();
        Assert.Equal(folder, State.configuration_folder_path);
    }

    [Fact]
    public void Run_collects_the_email_parsers_lines()
    {
        File.WriteAllText(Path.Combine(folder, "b.txt"), "1\n");
        Start();
        client.Run();
        // Waiting for "2 files", the last line, means the run has finished.
        Assert.Equal(new[] { "a.txt: 2 lines", "b.txt: 1 lines", "2 files" }, OutputWith("2 files"));
    }

    [Fact]
    public void Stop_ends_a_run_that_is_still_going()
    {
        // A named pipe with no writer blocks the read, so the program hangs after printing a.txt,
        // which sorts first.
        Process.Start("mkfifo", Path.Combine(folder, "b.fifo")).WaitForExit();
        Start();
        client.Run();
        OutputWith("a.txt: 2 lines");
        client.Stop();
        Thread.Sleep(1000);
        Assert.Equal(new[] { "a.txt: 2 lines" }, client.GetMostRecentOutput());
        // pgrep exits with 1 when no command line contains the folder, meaning the killed program
        // is gone.
        Process pgrep = Process.Start("pgrep", "-f " + folder);
        pgrep.WaitForExit();
        Assert.Equal(1, pgrep.ExitCode);
    }

    [Fact]
    public void ResumeScheduler_repeats_runs_until_PauseScheduler()
    {
        State.autorun_seconds_interval = 1;
        State.SaveSettings();
        Start();
        client.ResumeScheduler();
        OutputWith("1 files");
        State.LoadSettings();
        Assert.True(State.autorun);
        // Each run replaces the output list, so "2 files" can only come from a later scheduled
        // tick.
        File.WriteAllText(Path.Combine(folder, "b.txt"), "1\n");
        Assert.Contains("2 files", OutputWith("2 files"));
        client.PauseScheduler();
        State.LoadSettings();
        Assert.False(State.autorun);
    }

    [Fact]
    public void Start_with_autorun_runs_the_email_parser_with_no_call()
    {
        // With autorun saved as on, OnStart itself resumes the scheduler, which runs at once.
        State.autorun = true;
        State.SaveSettings();
        Start();
        Assert.Contains("1 files", OutputWith("1 files"));
    }
}
