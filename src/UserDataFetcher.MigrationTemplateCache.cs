/*
 * Returns the migration template dataset: it is served from the ASP.NET application cache when
 * present, and otherwise loaded for the "MIG" type and cached with no expiry.
 */
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Caching;

namespace LORVETRO.AdminBL
{
    public partial class UserDataFetcher
    {
        public static DataSet GetUserDataMigrationTemplateDetails(bool bRefreshCache = false)
        {
            DataSet dsdata = new DataSet();

            if (HttpContext.Current.Cache["AppTemplateIdDetails"] == null || bRefreshCache)
            {
                // The old entry must be removed first, because Cache.Add keeps an existing entry
                // rather than replacing it.
                if (bRefreshCache)
                    HttpContext.Current.Cache.Remove("AppTemplateIdDetails");

                var gobjresponse = UserMigrationTemplate.GetUserDataMigrationTemplateDetails("MIG");

                // Only a successful response whose first table has rows is cached. Otherwise an
                // empty DataSet is returned, and the next call queries again.
                if (gobjresponse.ResponseStatus && gobjresponse.ResponseDataset != null &&
                    gobjresponse.ResponseDataset.Tables.Count > 0 && gobjresponse.ResponseDataset.Tables[0].Rows.Count > 0)
                {
                    dsdata = gobjresponse.ResponseDataset;
                    HttpContext.Current.Cache.Add("AppTemplateIdDetails", dsdata, null, Cache.NoAbsoluteExpiration,
                        Cache.NoSlidingExpiration, CacheItemPriority.High, null);
                }
            }
            else
            {
                dsdata = (DataSet)HttpContext.Current.Cache["AppTemplateIdDetails"];
            }
            return dsdata;
        }
    }
}
