/*
 * Looks up and starts Windows services through ServiceController. StartService reports a failure
 * as false and logs the exception to LogError.log instead of throwing.
 */
using System.ServiceProcess;

namespace DeviceCMD.common
{
    /// <summary>
    /// Windows services.
    /// </summary>
    public class ServicesHelper
    {
        public static bool IsServiceExisted(string serviceName)
        {
            return ServiceController.GetServices().Any(x => x.ServiceName == serviceName);
        }

        /// <summary>
        /// Starts the service where it is not running, and waits until it runs.
        /// </summary>
        public static bool StartService(string serviceName)
        {
            try
            {
                using ServiceController service = new ServiceController(serviceName);
                // A service that is already running is left alone and counts as success.
                if (service.Status != ServiceControllerStatus.Running)
                {
                    service.Start();
                    // WaitForStatus throws a timeout exception after 30 seconds, and the catch
                    // turns that into false.
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex, "LogError");
                return false;
            }
        }
    }
}
