using System;
using System.Data;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The settings of a connection template that a desktop front end (DIET, TWS, CNT, ribbon)
    /// connects with: interactive and broadcast addresses, reconnection, and the path files that
    /// list its links. nLinkLastModifiedDate is when the template's dynamic links last changed
    /// (Unix seconds, 0 when it has none).
    /// </summary>
    public class RedisSITemplateDiet : ICloneable
    {
        public string TemplateId { get; set; }
        public string InteractIP { get; set; }
        public string InteractPort { get; set; }
        public string BcastTCPIP { get; set; }
        public string BcastTCPIPPort { get; set; }
        public string BcastUDPIP { get; set; }
        public string BcastUDPIPPort { get; set; }
        public string RemoteHost { get; set; }
        public string AutoReconnect { get; set; }
        public string ReconnectTries { get; set; }
        public string ReconnectTimeout { get; set; }
        public string BrokerInfodotTxt { get; set; }
        public string ClientInfodotTxt { get; set; }
        public string sPathDotTxt { get; set; }
        public string sPathDotTxt1 { get; set; }
        public int nLinkLastModifiedDate { get; set; }
        public string ManagerVersion { get; set; }

        /// <summary>
        /// The settings in a row of stp_WAGetSITemplate's first result set.
        /// </summary>
        public static RedisSITemplateDiet FillFromDataRow(DataRow dr, string strManagerVersion)
        {
            int nLinkLastModified;
            int.TryParse(Convert.ToString(dr["nLinkLastModifiedDate"]), out nLinkLastModified);
            return new RedisSITemplateDiet
            {
                TemplateId = Convert.ToString(dr["sTemplateId"]),
                InteractIP = Convert.ToString(dr["sInteractIP"]),
                InteractPort = Convert.ToString(dr["sInteractPort"]),
                BcastTCPIP = Convert.ToString(dr["sBcastTCPIP"]),
                BcastTCPIPPort = Convert.ToString(dr["sBcastTCPIPPort"]),
                BcastUDPIP = Convert.ToString(dr["sBcastUDPIP"]),
                BcastUDPIPPort = Convert.ToString(dr["sBcastUDPIPPort"]),
                RemoteHost = Convert.ToString(dr["sRemoteHost"]),
                AutoReconnect = Convert.ToString(dr["sAutoReconnect"]),
                ReconnectTries = Convert.ToString(dr["sReconnectTries"]),
                ReconnectTimeout = Convert.ToString(dr["sReconnectTimeout"]),
                BrokerInfodotTxt = Convert.ToString(dr["sBrokerInfodotTxt"]),
                ClientInfodotTxt = Convert.ToString(dr["sClientInfodotTxt"]),
                sPathDotTxt = Convert.ToString(dr["sPathDotTxt"]),
                sPathDotTxt1 = Convert.ToString(dr["sPathDotTxt1"]),
                nLinkLastModifiedDate = nLinkLastModified,
                ManagerVersion = strManagerVersion
            };
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
