/*
 * Every public call funnels into SendAsync. It serialises the optional JObject body, sends it on
 * one shared HttpClient and turns the answer into T. A success status yields the deserialised
 * body. An error status is logged and, on request, recorded in the database, and its body is still
 * returned as T when it parses. A thrown error (network, timeout, bad JSON) is logged, recorded on
 * request and gives default(T). Only cancellation through the caller's own token escapes as an
 * exception.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// JSON calls over HTTP to the cache service and the scheduler API. A call that gets no
    /// answer or an error status answers null (or the error body the service sent); when the
    /// caller asks for it, the failed request is written to the admin database.
    /// </summary>
    public static class RestClientHelper
    {
        /// <summary>
        /// One client serves every call for the life of the process, so this 30-second timeout
        /// applies to each request.
        /// </summary>
        private static readonly HttpClient objClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// POSTs the body and returns the answer as T, waiting for it.
        /// </summary>
        public static T Post<T>(string strUrl, JObject objBody, bool bWriteFailedRequestInDB)
        {
            // Task.Run starts the async work on the thread pool, so blocking here does not wait on
            // a caller's synchronisation context that an await would try to resume on.
            return Task.Run(() => PostAsync<T>(strUrl, objBody, bWriteFailedRequestInDB)).GetAwaiter().GetResult();
        }

        public static Task<T> PostAsync<T>(string strUrl, JObject objBody, bool bWriteFailedRequestInDB = false)
        {
            return SendAsync<T>(HttpMethod.Post, strUrl, objBody, bWriteFailedRequestInDB, CancellationToken.None);
        }

        /// <summary>
        /// DELETEs the resource and returns the answer as T, waiting for it.
        /// </summary>
        public static T Delete<T>(string strUrl, bool bWriteFailedRequestInDB)
        {
            return Task.Run(() => SendAsync<T>(HttpMethod.Delete, strUrl, null, bWriteFailedRequestInDB, CancellationToken.None)).GetAwaiter().GetResult();
        }

        public static Task<NodeResponse> CacheServiceGetAsync(string strUrl)
        {
            return CacheServiceGetAsync(strUrl, CancellationToken.None);
        }

        public static Task<NodeResponse> CacheServiceGetAsync(string strUrl, CancellationToken cancellationToken)
        {
            return SendAsync<NodeResponse>(HttpMethod.Get, strUrl, null, false, cancellationToken);
        }

        private static async Task<T> SendAsync<T>(HttpMethod objMethod, string strUrl, JObject objBody, bool bWriteFailedRequestInDB, CancellationToken cancellationToken)
        {
            string strBody = objBody == null ? null : objBody.ToString(Formatting.None);
            string strError;
            try
            {
                using (HttpRequestMessage objRequest = new HttpRequestMessage(objMethod, strUrl))
                {
                    if (strBody != null)
                        objRequest.Content = new StringContent(strBody, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage objResponse = await objClient.SendAsync(objRequest, cancellationToken).ConfigureAwait(false))
                    {
                        string strAnswer = await objResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (objResponse.IsSuccessStatusCode)
                            return JsonConvert.DeserializeObject<T>(strAnswer);
                        strError = "HTTP " + (int)objResponse.StatusCode + ": " + strAnswer;
                        ErrorLog.WriteLog("RestClientHelper.cs", objMethod.Method + " " + strUrl, strError);
                        WriteFailedRequest(bWriteFailedRequestInDB, objMethod, strUrl, strBody, strError);
                        // The error body is handed back when it parses as T, so a caller can get a
                        // non-null object carrying the service's own failure details; otherwise it
                        // gets default(T).
                        try { return JsonConvert.DeserializeObject<T>(strAnswer); }
                        catch (JsonException) { return default(T); }
                    }
                }
            }
            catch (Exception ex)
            {
                // HttpClient reports its own timeout as an OperationCanceledException as well. It
                // is rethrown only when the caller's token was cancelled, so a timeout is logged
                // and answers default(T).
                if (ex is OperationCanceledException && cancellationToken.IsCancellationRequested)
                    throw;
                strError = ex.GetBaseException().Message;
            }
            ErrorLog.WriteLog("RestClientHelper.cs", objMethod.Method + " " + strUrl, strError);
            WriteFailedRequest(bWriteFailedRequestInDB, objMethod, strUrl, strBody, strError);
            return default(T);
        }

        private static void WriteFailedRequest(bool bWriteFailedRequestInDB, HttpMethod objMethod, string strUrl, string strBody, string strError)
        {
            if (!bWriteFailedRequestInDB)
                return;
            // Recording the failure is opt-in per call, and errors while recording only reach the
            // log, so they never replace the original failure for the caller.
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                objDB.ExecuteNonQuery("stp_WAInsertFailedCacheRequest", objMethod.Method, strUrl, strBody, strError);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("RestClientHelper.cs", "WriteFailedRequest", ex.Message);
            }
        }
    }
}
