using System;
using System.ServiceProcess;
using System.Configuration.Install;
using System.ComponentModel;

namespace AutomatedEmailParserService
{
    /// <summary>
    /// This class sets the necessary attributes for this service.
    /// When installing: Run InstallUtil [path_to_service_executible]
    /// To uninstall: Run InstallUtil /u [path_to_service_executible]
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        #region Attributes

        private ServiceProcessInstaller process;
        private ServiceInstaller service;

        #endregion

        #region Constructor

        /// <summary>
        /// This constructor is the entry point for this class
        /// </summary>
        public ProjectInstaller()
        {
            // Sets the privileges
            this.process = new ServiceProcessInstaller();
            // Runs under LocalSystem, which can read and write the machine-wide settings folder
            // under CommonApplicationData.
            this.process.Account = ServiceAccount.LocalSystem;

            // Sets the Name, Description and Start Type of the Service
            this.service = new ServiceInstaller();
            // The name used by InstallUtil, ServiceController and the service control manager;
            // changing it registers a different service.
            this.service.ServiceName = "EmailParser";
            this.service.Description = "Allows Email Parser to process emails in the background";
            this.service.StartType = ServiceStartMode.Automatic;

            // Starts the service right after registration, so no reboot or manual start is needed;
            // this runs only after the service is installed, and a start failure here surfaces
            // during install.
            service.AfterInstall += (sender, args) => { new ServiceController(service.ServiceName).Start(); };

            // Adds the Installers to the Collection
            Installers.Add(process);
            // Both installers must be in the collection; the process installer sets the account
            // and the service installer registers the service.
            Installers.Add(service);
        }

        #endregion
    }
}
