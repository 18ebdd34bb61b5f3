<%@ WebHandler Language="C#" Class="UserDataHandler" %>
// The REST host's part for the user sync handlers: POST UserData.ashx?method=SyncUserData with the
// request JSON as the body hands it to that UserDataFetcher method and writes back its
// RestGenericResponse as JSON.
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using LORVETRO.AdminBL;
using NetNetSL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class UserDataHandler : HttpTaskAsyncHandler
{
    public override async Task ProcessRequestAsync(HttpContext context)
    {
        string strMethod = context.Request.QueryString["method"] ?? string.Empty;
        MethodInfo objMethod = typeof(UserDataFetcher).GetMethod(strMethod, BindingFlags.Public | BindingFlags.Static);
        RestGenericResponse objResponse;
        if (objMethod == null || objMethod.GetParameters().Length != 1 || objMethod.GetParameters()[0].ParameterType != typeof(object))
        {
            context.Response.StatusCode = 404;
            objResponse = new RestGenericResponse();
            objResponse.Messages.Add("No request handler " + strMethod);
        }
        else
        {
            string strBody = new StreamReader(context.Request.InputStream).ReadToEnd();
            object objResult = objMethod.Invoke(null, new object[] { string.IsNullOrWhiteSpace(strBody) ? null : JObject.Parse(strBody) });
            objResponse = objResult as RestGenericResponse ?? await (Task<RestGenericResponse>)objResult;
        }
        context.Response.ContentType = "application/json";
        context.Response.Write(JsonConvert.SerializeObject(objResponse));
    }
}
