// Stand-in for System.ServiceProcess.ServiceController, the Windows service manager's view of the
// machine's services, which these machines lack (Mono's GetServices throws
// NotImplementedException): the members this library calls. On this machine a service is a running
// process: GetServices lists one ServiceController per running process, named by the process's
// name.
using System.Collections.Generic;
using System.Diagnostics;

namespace System.ServiceProcess
{
    internal sealed class ServiceController
    {
        private ServiceController(string strServiceName)
        {
            ServiceName = strServiceName;
        }

        public string ServiceName { get; }

        /// <summary>
        /// The services of this machine (the only machine name the library passes is "."): one per
        /// running process. A process that ends while the list is read is left out.
        /// </summary>
        public static ServiceController[] GetServices(string machineName)
        {
            List<ServiceController> lstServices = new List<ServiceController>();
            foreach (Process objProcess in Process.GetProcesses())
            {
                try
                {
                    lstServices.Add(new ServiceController(objProcess.ProcessName));
                }
                catch (InvalidOperationException)
                {
                }
            }
            return lstServices.ToArray();
        }
    }
}
