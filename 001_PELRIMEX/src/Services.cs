/*
 * Starts, stops and checks Windows services by name. A private lookup scans every installed
 * service, matching names case-insensitively, and each public method disposes the controller it
 * gets back. Errors are caught and shown through Interface.UI.Say unless silent is true. A service
 * that is not found is skipped quietly, or reported as not running.
 */
using System;
using System.ServiceProcess;
using System.Windows.Forms;

namespace PELRIMEX
{
    //--------------------------------------------------------------------------//

    public static class Services
    {
        #region do not call directly, everything should be handled by class functions

        /// <summary>
        /// Returns null when no service matches, so callers must check for null; the caller owns
        /// and disposes the controller it receives.
        /// </summary>
        static ServiceController GetService(string serviceName)
        {
            var services = ServiceController.GetServices();

            for (int i = 0, n = services.Length; i < n; i++)
            {
                if (services[i].ServiceName.Equals(serviceName, StringComparison.OrdinalIgnoreCase))
                {
                    return services[i];
                }
            }

            return null;
        }

        #endregion

        //--------------------------------------------------------------------------//

        public static bool IsRunning(string serviceName, bool silent = false)
        {
            try
            {
                ServiceControllerStatus status;

                // Each pass looks the service up again, so Status is current. The loop ends once
                // the service is Running or Stopped, or after the pass with i = 30 (31 passes in
                // all). A state still pending then, such as StartPending, gives false.
                for (uint i = 0; ; i++)
                {
                    // If the service disappears while polling, the method returns false.
                    using var service = GetService(serviceName); if (service == null) return false;

                    Threads.Th.Wait(100);

                    status = service.Status;

                    if (status == ServiceControllerStatus.Running || status == ServiceControllerStatus.Stopped) { break; }
                    else if (i >= 30) { break; }
                }

                return (status == ServiceControllerStatus.Running);
            }
            catch (Exception e) { if (!silent) Interface.UI.Say(e.Message, true, true); }

            return false;
        }

        //--------------------------------------------------------------------------//
        //--------------------------------------------------------------------------//

        public static void Start(string serviceName, bool silent = false)
        {
            try
            {
                using var service = GetService(serviceName); if (service == null) return;

                service.Start();
                // WaitForStatus throws a TimeoutException if Running is not reached within 5
                // seconds; the catch reports it like any other error.
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(5));
            }
            catch (Exception e) { if (!silent) Interface.UI.Say(e.Message, true, true); }
        }

        public static void Stop(string serviceName, bool silent = false)
        {
            try
            {
                using var service = GetService(serviceName); if (service == null) return;

                service.Stop();
                // As in Start, a service not Stopped within 5 seconds ends in a caught timeout.
                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(5));
            }
            catch (Exception e) { if (!silent) Interface.UI.Say(e.Message, true, true); }
        }

        //--------------------------------------------------------------------------//
    }

    //--------------------------------------------------------------------------//
    //--------------------------------------------------------------------------//
}
