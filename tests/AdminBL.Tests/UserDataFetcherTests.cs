/*
 * Drives the UserData.ashx handler of the example web application through an in-process ASP.NET
 * host. The tests check that front-office user, manager and template requests update the web-admin
 * tables and the cache service. WebHostFixture seeds the database and cache, copies the site and
 * the test binaries into a temporary directory, and starts the host once for every test in the
 * AspNetHost collection. AspNetHost and PostWorkerRequest carry each JSON POST across the
 * AppDomain boundary and wait for its response. Tests share that one host and its data, so each
 * uses its own user ids, and a setting changed with SetSetting is restored in finally.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminBL.Tests
{
    /// <summary>
    /// An ASP.NET application over a copy of example/web, run in its own AppDomain. It is started
    /// from a throw-away launcher domain, so System.Web's hosting code never runs in the tests' own
    /// domain (under Mono that would leave ConfigurationManager.AppSettings null there).
    /// </summary>
    public class WebHostFixture : IDisposable
    {
        /// <summary>
        /// This is a remoting proxy to the object in the ASP.NET domain; calls on it run in that
        /// domain.
        /// </summary>
        public readonly AspNetHost Host;
        /// <summary>
        /// Kept only so Dispose can unload it.
        /// </summary>
        private readonly AppDomain objLauncherDomain;
        /// <summary>
        /// Unique per fixture through a GUID, so separate runs never share a site directory.
        /// </summary>
        private readonly string strSiteDir;

        public WebHostFixture()
        {
            // The rows the web application reads once, made before it starts: the "MIG" migration
            // template for managers 10.14.0.1 (with its database row) and 10.14.0.2, categories 904
            // and 905; connection templates UDF1 (also pushed to the cache service) and UDF2, the
            // latter as user UDFU1's template.
            Assert.True(UserMigrationTemplate.InsertUpdateMigrationTemplate("A", 0, "MIG", "ops@adminbl.test", 0, false, false, false, false,
                false, false, true, true, "10.14.0.1,10.14.0.2", "904,905", "UDF", false, false).ResponseStatus);
            TestDb.Execute(GenericConfigManager.WEBADMIN_CONN_STRING, "INSERT INTO tbl_WAOdinManagerSettings (sManagerIP, sStatus, sDBIP, sDBName, " +
                "sDBLoginId, sDBPassword, sMode) VALUES ('10.14.0.1', 'Y', '127.0.0.1', 'odin', 'odinmgr', 'fkIoInc2ZsA=', 'ACTIVE')");
            TemplateMasterRedisTests.AddTemplate("UDF1", 9601, (int)FrontendType.DIET, "{\"ManagerInstanceId\":\"UDF-MID1\",\"OMSRedisPassword\":\"pw1\"}");
            TemplateMasterRedisTests.AddTemplate("UDF2", 9602, (int)FrontendType.DIET, "{\"ManagerInstanceId\":\"UDF-MID2\",\"OMSRedisPassword\":\"pw2\"}");
            // A failed seed throws here, so no test in the collection runs against half-seeded
            // data.
            Assert.True(TemplateMasterRedis.SyncRedisTemplateMaster("UDF1"));
            Assert.True(new TemplateMaster(GenericConfigManager.ODINCONFIG_CONN_STRING) { sUserId = "UDFU1", strTemplateId = "UDF2", strEnteredBy = "UDF" }
                .SaveTemplateMaster().ResponseStatus);

            string strBase = AppDomain.CurrentDomain.BaseDirectory;
            string strWeb = strBase;
            // Walks up from the test binaries' directory until a folder holding
            // example/web/web.config is found. TrimEnd drops a trailing separator so
            // GetDirectoryName returns the parent rather than the same directory. If no folder is
            // found, strWeb ends as null and Path.Combine below throws ArgumentNullException.
            while (strWeb != null && !File.Exists(Path.Combine(strWeb, "example", "web", "web.config")))
                strWeb = Path.GetDirectoryName(strWeb.TrimEnd(Path.DirectorySeparatorChar));
            strWeb = Path.Combine(strWeb, "example", "web");
            strSiteDir = Path.Combine(Path.GetTempPath(), "adminbl-web-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(strSiteDir, "bin"));
            // Only the site's top-level files are copied, not subfolders. The test assemblies and
            // their dependencies go into bin so the web application can load ConfigManager and the
            // business layer.
            foreach (string strFile in Directory.GetFiles(strWeb))
                File.Copy(strFile, Path.Combine(strSiteDir, Path.GetFileName(strFile)));
            foreach (string strFile in Directory.GetFiles(strBase, "*.dll"))
                File.Copy(strFile, Path.Combine(strSiteDir, "bin", Path.GetFileName(strFile)));

            // The launcher domain reuses the test domain's setup, so it can resolve the test
            // assembly and create HostLauncher.
            objLauncherDomain = AppDomain.CreateDomain("aspnet-launcher", null, AppDomain.CurrentDomain.SetupInformation);
            HostLauncher objLauncher = (HostLauncher)objLauncherDomain.CreateInstanceAndUnwrap(typeof(HostLauncher).Assembly.FullName, typeof(HostLauncher).FullName);
            // Start runs inside the launcher domain, so System.Web's hosting calls happen there;
            // the returned AspNetHost is a proxy into the new ASP.NET domain.
            Host = objLauncher.Start(strSiteDir);
        }

        /// <summary>POSTs the body as JSON to UserData.ashx?method=..., answers the JSON written back.</summary>
        public JObject Post(string strMethod, object objBody)
        {
            // A null body is sent as an empty one, which the handler answers with its
            // invalid-request message (see the unknown-manager test).
            string strAnswer = Host.Post("UserData.ashx", "method=" + strMethod, objBody == null ? "" : JsonConvert.SerializeObject(objBody));
            // Anything that is not JSON, such as an error page, is rethrown with the raw text, so
            // the failing test shows what the server wrote.
            try { return JObject.Parse(strAnswer); }
            catch (JsonException) { throw new InvalidOperationException("Not JSON: " + strAnswer); }
        }

        public void Dispose()
        {
            // A directory delete that fails with IOException is ignored and leaves the temporary
            // site behind.
            AppDomain.Unload(objLauncherDomain);
            try { Directory.Delete(strSiteDir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Created in the launcher domain and called through a proxy, which needs MarshalByRefObject.
    /// CreateApplicationHost makes a new domain rooted at the site directory and returns a proxy to
    /// an AspNetHost in it.
    /// </summary>
    public class HostLauncher : MarshalByRefObject
    {
        public AspNetHost Start(string strSiteDir)
        {
            return (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", strSiteDir);
        }
    }

    /// <summary>Lives in the ASP.NET domain: runs requests there and sets its settings.</summary>
    public class AspNetHost : MarshalByRefObject
    {
        /// <summary>
        /// A null lease keeps this object alive for the whole run; under the default remoting lease
        /// an idle host could be disconnected between tests.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }

        public string Post(string strPage, string strQuery, string strBody)
        {
            StringWriter objOutput = new StringWriter();
            PostWorkerRequest objRequest = new PostWorkerRequest(strPage, strQuery, Encoding.UTF8.GetBytes(strBody), objOutput);
            // ProcessRequest may finish asynchronously, so the output is read only after
            // EndOfRequest sets Done.
            HttpRuntime.ProcessRequest(objRequest);
            // The wait result is ignored. After 120 seconds, whatever has been written so far is
            // returned, and a partial answer then fails JSON parsing in Post.
            objRequest.Done.Wait(TimeSpan.FromSeconds(120));
            return objOutput.ToString();
        }

        /// <summary>Sets a ConfigManager setting of the web application.</summary>
        public void SetSetting(string strName, string strValue)
        {
            // Sets the static property on the ASP.NET domain's ConfigManager, which the handler
            // reads; the test domain's copy is untouched. An unknown name makes GetProperty return
            // null, and SetValue then throws NullReferenceException.
            typeof(ConfigManager).GetProperty(strName).SetValue(null, strValue);
        }
    }

    /// <summary>A request with a JSON body; Done is set once the response has been written.</summary>
    public class PostWorkerRequest : SimpleWorkerRequest
    {
        /// <summary>
        /// The whole body, already UTF-8 encoded, is handed to ASP.NET as the preloaded entity
        /// body.
        /// </summary>
        private readonly byte[] arrBody;
        public readonly ManualResetEventSlim Done = new ManualResetEventSlim();

        public PostWorkerRequest(string strPage, string strQuery, byte[] arrBody, TextWriter objOutput) : base(strPage, strQuery, objOutput)
        {
            this.arrBody = arrBody;
        }

        public override string GetHttpVerbName() { return "POST"; }
        public override byte[] GetPreloadedEntityBody() { return arrBody; }
        public override int GetPreloadedEntityBodyLength() { return arrBody.Length; }
        /// <summary>
        /// The body is declared fully preloaded and ReadEntityBody returns 0, so ASP.NET takes the
        /// body only from the preloaded bytes.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override string GetKnownRequestHeader(int index)
        {
            // Content-Length and Content-Type describe the preloaded body so the handler reads it
            // as JSON; every other header falls back to the base request.
            if (index == HeaderContentLength) return arrBody.Length.ToString();
            if (index == HeaderContentType) return "application/json";
            return base.GetKnownRequestHeader(index);
        }

        public override void EndOfRequest()
        {
            // Done is set only after the base has finished, so Post reads the complete output.
            base.EndOfRequest();
            Done.Set();
        }
    }

    /// <summary>
    /// Every test class in this collection shares one WebHostFixture, so the site starts and the
    /// seed rows are inserted once per run.
    /// </summary>
    [CollectionDefinition("AspNetHost")]
    public class AspNetHostCollection : ICollectionFixture<WebHostFixture> { }

    [Collection("AspNetHost")]
    public class UserDataFetcherTests
    {
        private readonly WebHostFixture objWeb;

        public UserDataFetcherTests(WebHostFixture objWeb)
        {
            this.objWeb = objWeb;
        }

        private static object User(string strColumn, string strUserId)
        {
            // The column name is concatenated into the SQL, so only fixed names from these tests
            // are passed. The unknown-manager test expects null when no user row exists.
            return TestDb.Scalar(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT " + strColumn + " FROM tbl_WAODINUsers WHERE sUserId = @p0", strUserId);
        }

        // A front-office user of manager 10.14.0.2 as the front office posts it.
        private static JObject UserRequest(string strUserId, string strPassword)
        {
            // The manager and category 905 are ones the MIG template covers, which is what lets
            // SyncUserData accept the user.
            return new JObject { ["OdinPassord"] = strPassword, ["TenantId"] = "T1", ["ManagerIP"] = "10.14.0.2", ["POAFlag"] = 1,
                ["sState"] = "KA", ["UserID"] = strUserId, ["GroupId"] = "UDFG", ["DealerCode"] = "UDFD", ["GroupCode"] = "UDFGC",
                ["Category"] = "905", ["Status"] = "ACTIVE", ["UserName"] = "Ira Menon", ["Address1"] = "8 Park Road", ["City"] = "Bengaluru",
                ["Pin"] = "560001", ["TelephoneNo"] = "0801234567", ["Email"] = "ira@example.com", ["PAN"] = "ABCDE0905A",
                ["Operation"] = "A", ["EnteredBy"] = "CHIEF" };
        }

        [Fact]
        public void SyncUserData_MigratesTheUser_AndSavesItToTheCacheService()
        {
            // The password is stored as ODIN bytes and the email compressed, so the test compares
            // against bytes from the same GenericMethods helpers rather than plain text.
            JObject synced = objWeb.Post("SyncUserData", UserRequest("UDF905A", "Sync@905a"));
            Assert.True((bool)synced["ResponseStatus"], synced.ToString());
            Assert.Equal("10.14.0.2", User("sManagerIP", "UDF905A"));
            Assert.Equal(1, User("nPOA", "UDF905A"));
            Assert.Equal(GenericMethods.ConvertODINPwdToBytes("Sync@905a"), (byte[])User("sODINPassword", "UDF905A"));
            Assert.Equal(GenericMethods.Compress("ira@example.com"), (byte[])User("sEmail", "UDF905A"));

            // The sync also saved the user to the cache service, which this lookup reads back.
            JObject cached = objWeb.Post("GetUserDetailsFromRedis", new { UserId = "UDF905A" });
            Assert.True((bool)cached["ResponseStatus"]);
            Assert.Equal("Ira Menon", (string)cached["ResponseObject"]["sName"]);
        }

        [Fact]
        public void SyncUserData_RefusesAnUnknownManager_AndMigratesAUserWithoutPOAFlag()
        {
            JObject unknown = UserRequest("UDF905B", "x");
            unknown["ManagerIP"] = "10.14.9.9";
            // An unknown manager is refused before any write, so no user row appears.
            Assert.Equal("Manager IP:10.14.9.9 does not exist in General Config Template", (string)objWeb.Post("SyncUserData", unknown)["Messages"][0]);
            Assert.Null(User("sUserId", "UDF905B"));

            JObject noPOA = UserRequest("UDF905B", "x");
            // Without POAFlag the user is still migrated, and nPOA is stored as database null
            // rather than 0.
            noPOA.Remove("POAFlag");
            JObject synced = objWeb.Post("SyncUserData", noPOA);
            Assert.True((bool)synced["ResponseStatus"], synced.ToString());
            Assert.Equal("10.14.0.2", User("sManagerIP", "UDF905B"));
            Assert.Equal(DBNull.Value, User("nPOA", "UDF905B"));

            Assert.Equal("Invalid Json Request SyncUserData", (string)objWeb.Post("SyncUserData", null)["Messages"][0]);
        }

        [Fact]
        public void SyncUserAdditionalDataAndPassword_UpdateTheRow_ThenTheCacheService()
        {
            // The user must exist before its additional data or password can be updated.
            Assert.True((bool)objWeb.Post("SyncUserData", UserRequest("UDF905C", "Sync@905c"))["ResponseStatus"]);

            JObject additional = objWeb.Post("SyncUserAdditionalData", new { ManagerIP = "10.14.0.2", UserID = "UDF905C", DOB = "09/09/1989", Address3 = "Block C", Mobile = "9800000905" });
            Assert.True((bool)additional["ResponseStatus"], additional.ToString());
            Assert.Equal("09/09/1989", User("sDOB", "UDF905C"));
            Assert.Equal("Block C", User("sAddress3", "UDF905C"));
            Assert.Equal(GenericMethods.Compress("9800000905"), (byte[])User("sMobile", "UDF905C"));

            JObject password = objWeb.Post("SyncUserPassword", new { Password = "New@905c", UserID = "UDF905C", GroupId = "UDFG" });
            Assert.True((bool)password["ResponseStatus"], password.ToString());
            Assert.Equal(GenericMethods.ConvertODINPwdToBytes("New@905c"), (byte[])User("sODINPassword", "UDF905C"));

            // The cached entry holds the new DOB, the compressed mobile number as Base64 and the
            // new password under Col178, so both updates also rewrote the cache entry.
            JToken cached = objWeb.Post("GetUserDetailsFromRedis", new { UserId = "UDF905C" })["ResponseObject"];
            Assert.Equal("09/09/1989", (string)cached["DOB"]);
            Assert.Equal(Convert.ToBase64String(GenericMethods.Compress("9800000905")), (string)cached["MobileNo"]);
            Assert.Equal("New@905c", (string)cached["Col178"]);

            // An unknown user id makes the update change no row, which is reported as a database
            // failure.
            Assert.Equal("ManagerIP 10.14.0.2 UserId UDF905X Updation Failed in Database",
                (string)objWeb.Post("SyncUserAdditionalData", new { ManagerIP = "10.14.0.2", UserID = "UDF905X", DOB = "", Mobile = "1" })["Messages"][0]);
            // The password update is matched on both user and group, so a wrong group id fails the
            // same way.
            Assert.Equal("User UDF905C Password Updation Failed in Database",
                (string)objWeb.Post("SyncUserPassword", new { Password = "x", UserID = "UDF905C", GroupId = "OTHER" })["Messages"][0]);
        }

        [Fact]
        public void SyncManagerData_WritesTheControlRow_ThenAsksTheScheduler()
        {
            JObject synced = objWeb.Post("SyncManagerData", new { ManagerIP = "10.14.0.1" });
            Assert.True((bool)synced["ResponseStatus"], synced.ToString());
            // The returned transaction id, prefixed CHIEF_, names the control row written for that
            // manager with nStatus 1.
            string strTxn = (string)synced["ResponseObject"];
            Assert.StartsWith("CHIEF_", strTxn);
            Assert.Equal(1, TestDb.Scalar(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT nStatus FROM tbl_WAUserMigrationControl WHERE sTransactionId = @p0 AND sManagerIP = '10.14.0.1'", strTxn));

            JObject unknown = objWeb.Post("SyncManagerData", new { ManagerIP = "10.14.9.9" });
            Assert.False((bool)unknown["ResponseStatus"]);
            Assert.Equal("Manager IP:10.14.9.9 does not exist in General Config Template", (string)unknown["Messages"][0]);
        }

        [Fact]
        public void MigrateUserDataManagerWise_BulkForm_MigratesTheManagersUsers()
        {
            // The scheduler's call: the template the manager is in, not through a request.
            MigrationTemplate template = new MigrationTemplate(UserMigrationTemplate.GetUserDataMigrationTemplateDetails("MIG").ResponseDataset, "10.14.0.1");
            // Called directly and awaited through Result; the given transaction id is stamped on
            // the migrated user rows and returned as ResponseObject.
            NetNetSL.RestGenericResponse migrated = UserDataFetcher.MigrateUserDataManagerWise(template, "10.14.0.1", false, "UDFTXN1").Result;
            Assert.True(migrated.ResponseStatus, string.Join(";", migrated.Messages));
            Assert.Equal("UDFTXN1", migrated.ResponseObject);
            Assert.Equal("10.14.0.1", User("sManagerIP", "L904A"));
            Assert.Equal("UDFTXN1", User("sTransactionId", "L904A"));
        }

        [Fact]
        public void TemplateDetailsByMgrInstanceId_FromTheCacheService_ElseTheLocalCache()
        {
            // UDF-MID1 belongs to UDF1, which the fixture pushed to the cache service; UDF-MID2
            // belongs to UDF2, which was not pushed, so its answer comes from the local cache.
            JObject cached = objWeb.Post("TemplateDetailsByMgrInstanceId", new { MgrInstanceId = "UDF-MID1" });
            Assert.True((bool)cached["ResponseStatus"]);
            Assert.Equal("pw1", (string)cached["ResponseObject"]["OMSRedisPassword"]);

            JObject local = objWeb.Post("TemplateDetailsByMgrInstanceId", new { MgrInstanceId = "UDF-MID2" });
            Assert.True((bool)local["ResponseStatus"]);
            Assert.Equal("pw2", (string)local["ResponseObject"]["OMSRedisPassword"]);

            Assert.Equal("Data not found.", (string)objWeb.Post("TemplateDetailsByMgrInstanceId", new { MgrInstanceId = "UDF-NONE" })["Messages"][0]);
        }

        [Fact]
        public void UserTemplateDetails_FallsBackToTheDealersTemplateInTheLocalCache()
        {
            // UDFU1 has no cache entry, so the answer is the template the fixture saved for that
            // user, UDF2.
            JObject ibt = objWeb.Post("UserTemplateDetails", new { UserId = "UDFU1", FEType = "1" });
            Assert.True((bool)ibt["ResponseStatus"], ibt.ToString());
            Assert.Equal("UDF2", (string)ibt["ResponseObject"]["TemplateId"]);

            JObject none = objWeb.Post("UserTemplateDetails", new { UserId = "UDFU9", FEType = "1" });
            // With no template at all, the message names the stored procedure that returned no
            // row.
            Assert.Equal("Data not return from stp: stp_WAGetTemplateIdByDealerId.", (string)none["Messages"][0]);
        }

        [Fact]
        public void UserTemplateDetails_UserIdWithASlash_IsFoundInTheCacheService()
        {
            // The key contains a slash; saving it directly through the cache service checks that
            // the lookup below finds such ids.
            Assert.True(RestClientHelper.Post<NodeResponse>(ConfigManager.CACHE_SERVICE_URL + "saveUserData",
                new JObject { ["key"] = "UDF/U3", ["value"] = "{\"UserId\":\"UDF/U3\",\"sTemplateId\":\"UDF1\"}" }, false).isSuccess);
            JObject cached = objWeb.Post("UserTemplateDetails", new { UserId = "UDF/U3", FEType = "1" });
            Assert.True((bool)cached["ResponseStatus"], cached.ToString());
            Assert.Equal("UDF1", (string)cached["ResponseObject"]["TemplateId"]);
        }

        [Fact]
        public void GetUserDetailsFromRedis_FlagOff_Refuses()
        {
            // The setting lives in the ASP.NET domain and is shared by all tests, so it is set
            // back to ON in finally even when an assert fails.
            objWeb.Host.SetSetting("USER_DATA_IN_REDIS_FLAG", "OFF");
            try
            {
                JObject off = objWeb.Post("GetUserDetailsFromRedis", new { UserId = "UDF905A" });
                Assert.False((bool)off["ResponseStatus"]);
                Assert.Equal("Unable to fetch User details as Redis Flag is Off.", (string)off["Messages"][0]);
            }
            finally { objWeb.Host.SetSetting("USER_DATA_IN_REDIS_FLAG", "ON"); }
            // With the flag on, an id absent from the cache fails with a shorter message than the
            // flag-off refusal.
            Assert.Equal("Unable to fetch User details", (string)objWeb.Post("GetUserDetailsFromRedis", new { UserId = "UDF-NOBODY" })["Messages"][0]);
        }

    }
}
