/*
 * Runs as an operating-system service that, on start, loads the saved settings, hosts one shared
 * EmailParserServiceImplementation over plain HTTP and resumes the schedule if autorun was saved
 * as on. On stop, it ends any run in progress and then closes the host. Settings must load before
 * the autorun check, because that check reads State.
 */
using System.ServiceModel;
using System.ServiceProcess;
using EmailParserService;

namespace AutomatedEmailParserService
{
    /// <summary>
    /// The service that ProjectInstaller registers: it hosts EmailParserServiceDefinition for
    /// clients at http://localhost:8733/EmailParser.
    /// </summary>
    public class Service : ServiceBase
    {
        #region Attributes

        private EmailParserServiceImplementation implementation;
        private ServiceHost host;

        #endregion

        public Service()
        {
            // The name that ProjectInstaller registers
            this.ServiceName = "EmailParser";
        }

        public static void Main()
        {
            ServiceBase.Run(new Service());
        }

        protected override void OnStart(string[] args)
        {
            State.LoadSettings();

            this.implementation = new EmailParserServiceImplementation();
            // Handing over the instance makes every client call and the scheduler share one object
            // and its fields, which the implementation's Single instance mode allows.
            this.host = new ServiceHost(implementation);
            this.host.AddServiceEndpoint(typeof(EmailParserServiceDefinition), new BasicHttpBinding(), "http://localhost:8733/EmailParser");
            this.host.Open();

            // The schedule outlives a restart
            if (State.autorun)
            {
                // The run starts at once, because the timer's first due time is zero.
                implementation.ResumeScheduler();
            }
        }

        protected override void OnStop()
        {
            implementation.Stop();
            host.Close();
        }
    }
}
