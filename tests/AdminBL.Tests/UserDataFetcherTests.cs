using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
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
        public readonly AspNetHost Host;
        private readonly AppDomain objLauncherDomain;
        private readonly string strSiteDir;

        public WebHostFixture()
        {
            string strBase = AppDomain.CurrentDomain.BaseDirectory;
            string strWeb = strBase;
            while (strWeb != null && !File.Exists(Path.Combine(strWeb, "example", "web", "web.config")))
                strWeb = Path.GetDirectoryName(strWeb.TrimEnd(Path.DirectorySeparatorChar));
            strWeb = Path.Combine(strWeb, "example", "web");
            strSiteDir = Path.Combine(Path.GetTempPath(), "adminbl-web-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(strSiteDir, "bin"));
            foreach (string strFile in Directory.GetFiles(strWeb))
                File.Copy(strFile, Path.Combine(strSiteDir, Path.GetFileName(strFile)));
            foreach (string strFile in Directory.GetFiles(strBase, "*.dll"))
                File.Copy(strFile, Path.Combine(strSiteDir, "bin", Path.GetFileName(strFile)));

            objLauncherDomain = AppDomain.CreateDomain("aspnet-launcher", null, AppDomain.CurrentDomain.SetupInformation);
            HostLauncher objLauncher = (HostLauncher)objLauncherDomain.CreateInstanceAndUnwrap(typeof(HostLauncher).Assembly.FullName, typeof(HostLauncher).FullName);
            Host = objLauncher.Start(strSiteDir);
        }

        /// <summary>POSTs the body as JSON to UserData.ashx?method=..., answers the JSON written back.</summary>
        public JObject Post(string strMethod, object objBody)
        {
            string strAnswer = Host.Post("UserData.ashx", "method=" + strMethod, objBody == null ? "" : JsonConvert.SerializeObject(objBody));
            try { return JObject.Parse(strAnswer); }
            catch (JsonException) { throw new InvalidOperationException("Not JSON: " + strAnswer); }
        }

        public void Dispose()
        {
            AppDomain.Unload(objLauncherDomain);
            try { Directory.Delete(strSiteDir, true); } catch (IOException) { }
        }
    }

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
        public override object InitializeLifetimeService() { return null; }

        public string Post(string strPage, string strQuery, string strBody)
        {
            StringWriter objOutput = new StringWriter();
            PostWorkerRequest objRequest = new PostWorkerRequest(strPage, strQuery, Encoding.UTF8.GetBytes(strBody), objOutput);
            HttpRuntime.ProcessRequest(objRequest);
            objRequest.Done.Wait(TimeSpan.FromSeconds(120));
            return objOutput.ToString();
        }

        /// <summary>Sets a ConfigManager setting of the web application.</summary>
        public void SetSetting(string strName, string strValue)
        {
            typeof(ConfigManager).GetProperty(strName).SetValue(null, strValue);
        }
    }

    /// <summary>A request with a JSON body; Done is set once the response has been written.</summary>
    public class PostWorkerRequest : SimpleWorkerRequest
    {
        private readonly byte[] arrBody;
        public readonly ManualResetEventSlim Done = new ManualResetEventSlim();

        public PostWorkerRequest(string strPage, string strQuery, byte[] arrBody, TextWriter objOutput) : base(strPage, strQuery, objOutput)
        {
            this.arrBody = arrBody;
        }

        public override string GetHttpVerbName() { return "POST"; }
        public override byte[] GetPreloadedEntityBody() { return arrBody; }
        public override int GetPreloadedEntityBodyLength() { return arrBody.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override string GetKnownRequestHeader(int index)
        {
            if (index == HeaderContentLength) return arrBody.Length.ToString();
            if (index == HeaderContentType) return "application/json";
            return base.GetKnownRequestHeader(index);
        }

        public override void EndOfRequest()
        {
            base.EndOfRequest();
            Done.Set();
        }
    }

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

        [Fact]
        public void Handler_UnknownMethod_Answers404Json()
        {
            JObject answer = objWeb.Post("NoSuchHandler", new { });
            Assert.False((bool)answer["ResponseStatus"]);
            Assert.Equal("No request handler NoSuchHandler", (string)answer["Messages"][0]);
        }
    }
}
