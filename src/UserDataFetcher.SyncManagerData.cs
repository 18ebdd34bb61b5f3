/*
 * Handles a request to sync one manager's data by checking the manager IP, recording a migration
 * control row under a new transaction id, and forwarding the IP and id to the scheduler API. The
 * scheduler's reply becomes the result. Every failure path sets ResponseStatus false and adds a
 * message. Exceptions are caught and turned into a generic error response.
 */
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json.Linq;
using System;
using System.Data.Common;
using System.ServiceProcess;
using System.Data.SqlClient;
using NetNetSL;

namespace LORVETRO.AdminBL
{
    public partial class UserDataFetcher
    {
        public static RestGenericResponse SyncManagerData(dynamic request)
        {
            RestGenericResponse response = new RestGenericResponse();
            try
            {
                string err = string.Empty;
                if (request != null)
                {
                    if (ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON")
                        ErrorLog.WriteLog("UserDataFetcher.cs", "SyncManagerData", "Requested Json:" + Convert.ToString(request) + "\n");

                    // A missing ManagerIP becomes an empty string, so validation always gets a
                    // non-null value.
                    string managerIp = request.ManagerIP == null ? string.Empty : request.ManagerIP;
                    // The id is the CHIEF_ prefix followed by 20 timestamp digits: day, month,
                    // year, hour, minute, second and six fractional-second digits.
                    string transactionId = "CHIEF_" + DateTime.Now.ToString("ddMMyyyyHHmmssffffff");
                    MigrationTemplate ManagerInfo = null;

                    if (ValidateUserDataRequest(managerIp, out ManagerInfo) && ManagerInfo != null)
                    {
                        Database _database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
                        // This write runs before the scheduler call, so the control row exists
                        // even if the post fails or returns null.
                        _database.ExecuteNonQuery("stp_WAInsertUpdateMigrationControl", transactionId, managerIp, 1, 'A');
                        //Sending call to SchedulerAPI
                        JObject schedulerAPIRequest = new JObject();
                        schedulerAPIRequest.Add("ManagerIP", managerIp);
                        schedulerAPIRequest.Add("TransactionId", transactionId);

                        string uri = ConfigManager.NETNETADMIN_SCHEDULER_API_URL + "/API/UserData/SyncManagerDataBOD";

                        // A non-null reply from the scheduler is returned unchanged, including its
                        // own status and messages.
                        response = RestClientHelper.Post<RestGenericResponse>(uri, schedulerAPIRequest, false);
                        if (response == null)
                        {
                            response = new RestGenericResponse();
                            response.ResponseStatus = false;
                            err = string.Format("Request failed for ManagerIP: {0} as NetNetScheduler API Service is not Running or threw an Exception", managerIp);
                            response.Messages.Add(err);
                        }
                    }
                    else
                    {
                        response.ResponseStatus = false;
                        err = string.Format("Manager IP:{0} does not exist in General Config Template", managerIp);
                        response.Messages.Add(err);
                    }
                }
                else
                {
                    response.ResponseStatus = false;
                    err = "Invalid Json Request SyncManagerData";
                    response.Messages.Add(err);
                }
                // Only the local failure branches set err, so a failure reported inside a non-null
                // scheduler reply is not logged here.
                if (ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON" && err.Length > 0)
                    ErrorLog.WriteLog("UserDataFetcher.cs", "SyncManagerData", string.Format("{0}:{1}", "Response Failed", err));
            }
            catch (Exception ex)
            {
                // The response keeps any messages it already held, and the generic error is
                // appended after them.
                response.ResponseStatus = false;
                response.Messages.Add("Error Occured While Processing Your Request.");
                ErrorLog.WriteLog("UserDataFetcher.cs", "SyncManagerData", string.Format("{0}:{1}", "Exception", ex.ToString()));
            }
            return response;
        }
    }
}
