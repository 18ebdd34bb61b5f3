using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The settings of a connection template that the internet (browser) front end connects with:
    /// the trading server's addresses and ports and the template's URLs, read from odinconfig.
    /// </summary>
    public class SITemplate
    {
        public string TemplateId { get; set; }
        public string OCIP { get; set; }
        public string OCIntPort { get; set; }
        public string OCIntWSSPort { get; set; }
        public string OCBcastIP { get; set; }
        public string OCBcastPort { get; set; }
        public string OCBcastWSSPort { get; set; }
        public string AuthDietURL { get; set; }
        public string ChartsURL { get; set; }
        public string ForgotPwdURL { get; set; }
        public string ManagerVersion { get; set; }

        /// <summary>
        /// The template's settings from stp_WAGetSITemplate, or null when there is no such template.
        /// </summary>
        public static SITemplate GetSITemplateByID(string strTemplateId)
        {
            Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.ODINCONFIG_CONN_STRING, true);
            DataSet dsTemplate = objDB.ExecuteDataSet("stp_WAGetSITemplate", strTemplateId);
            if (dsTemplate.Tables.Count == 0 || dsTemplate.Tables[0].Rows.Count == 0)
                return null;
            DataRow dr = dsTemplate.Tables[0].Rows[0];
            return new SITemplate
            {
                TemplateId = Convert.ToString(dr["sTemplateId"]),
                OCIP = Convert.ToString(dr["sOCIP"]),
                OCIntPort = Convert.ToString(dr["sOCIntPort"]),
                OCIntWSSPort = Convert.ToString(dr["sOCIntWSSPort"]),
                OCBcastIP = Convert.ToString(dr["sOCBcastIP"]),
                OCBcastPort = Convert.ToString(dr["sOCBcastPort"]),
                OCBcastWSSPort = Convert.ToString(dr["sOCBcastWSSPort"]),
                AuthDietURL = Convert.ToString(dr["sAuthDietURL"]),
                ChartsURL = Convert.ToString(dr["sChartsURL"]),
                ForgotPwdURL = Convert.ToString(dr["sForgotPwdURL"]),
                ManagerVersion = Convert.ToString(dr["sManagerVersion"])
            };
        }
    }
}
