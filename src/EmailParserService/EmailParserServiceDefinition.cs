/*
 * Declares a WCF service contract with six remotely callable operations: configuring from a folder
 * path, running, stopping, pausing and resuming a scheduler, and fetching the most recent output
 * as strings.
 */
using System.ServiceModel;

namespace EmailParserService
{
    [ServiceContract(Namespace = "http://EmailParser")]
    public interface EmailParserServiceDefinition
    {
        [OperationContract]
        void Configure(string configuration_folder_path);

        [OperationContract]
        void Run();

        [OperationContract]
        void Stop();

        [OperationContract]
        void PauseScheduler();

        [OperationContract]
        void ResumeScheduler();

        [OperationContract]
        string[] GetMostRecentOutput();
    }
}
