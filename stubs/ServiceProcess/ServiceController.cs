// Stand-in for System.ServiceProcess.ServiceController, the Windows service manager's view of the
// machine's services, which these machines lack (Mono's GetServices throws
// NotImplementedException): the members this library calls. On this machine a service is a
// process: GetServices lists one ServiceController per process, named by the process's name, Running,
// or Stopped while the process is stopped (SIGSTOP, state T in /proc/<pid>/stat).
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace System.ServiceProcess
{
    internal sealed class ServiceController
    {
        private ServiceController(string strServiceName, ServiceControllerStatus eStatus)
        {
            ServiceName = strServiceName;
            Status = eStatus;
        }

        public string ServiceName { get; }

        public ServiceControllerStatus Status { get; }

        /// <summary>
        /// The services of this machine (the only machine name the library passes is "."): one per
        /// process. A process that ends while the list is read is left out.
        /// </summary>
        public static ServiceController[] GetServices(string machineName)
        {
            List<ServiceController> lstServices = new List<ServiceController>();
            foreach (Process objProcess in Process.GetProcesses())
            {
                try
                {
                    string strStat = File.ReadAllText("/proc/" + objProcess.Id + "/stat");
                    bool bStopped = strStat.Substring(strStat.LastIndexOf(')') + 2, 1) == "T";
                    lstServices.Add(new ServiceController(objProcess.ProcessName, bStopped ? ServiceControllerStatus.Stopped : ServiceControllerStatus.Running));
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is IOException)
                {
                }
            }
            return lstServices.ToArray();
        }
    }
}
