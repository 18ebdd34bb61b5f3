/*
 * Reads the lookup data an admin screen needs to build link templates, and saves a template with
 * its links. Each instance keeps the connection string passed to its constructor and opens a
 * Database from it on every call. The read methods form a cascade: front-end types come first,
 * then link types and level-1 menus for one front end, then level-2 and level-3 menus keyed by the
 * codes chosen above. Saving reads the template id, name, action, modifier and LinkTemplates list
 * from the instance's properties, so these must be set first. They are sent as one XML string, and
 * the procedure's first row gives the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using System.Text;
using System.Security;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// Description				:			Dynamic Link Master File
    /// </summary>
    public class DynamicLinksMaster
    {
        /// <summary>
        /// Set only by the constructor and private, so one instance always uses the same database.
        /// </summary>
        private string WADBConn { get; set; }

        public DynamicLinksMaster(string strWAConn)
        {
            this.WADBConn = strWAConn;
        }

        /// <summary>
        /// Serves twice: as the filter passed to stp_WAGetDynamicLinksTemplate and as the LTId
        /// attribute written on save.
        /// </summary>
        public int LinkTemplateId { get; set; }
        public string LinkTemplateName { get; set; }

        public string ModifiedBy { get; set; }
        /// <summary>
        /// Written as the single-character ACTION attribute of the saved XML.
        /// </summary>
        public char Action { get; set; }

        public List<LinkTemplate> LinkTemplates { get; set; }

        /// <summary>
        /// Description				:			Get Dynamic Templates
        /// </summary>
        public GenericResponse GetDynamicLinkTemplates()
        {
            Database wa = DatabaseFactory.CreateDatabase(this.WADBConn, true);
            GenericResponse response = new GenericResponse();

            // Passes the LinkTemplateId property, not an argument, so set it before calling.
            response.ResponseDataset = wa.ExecuteDataSet("stp_WAGetDynamicLinksTemplate", LinkTemplateId);
            if (response.ResponseDataset == null)
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
                response.ResponseStatus = true;


            return response;

        }
        /// <summary>
        /// Description				:			Get Front End Types
        /// </summary>
        public GenericResponse GetFrontEndTypes()
        {
            // Takes no filter; its rows supply the intFrontEndType value the other lookups need.
            Database wa = DatabaseFactory.CreateDatabase(this.WADBConn, true);
            GenericResponse response = new GenericResponse();
            response.ResponseDataset = wa.ExecuteDataSet("stp_WAGetMasterFrontEndType");
            if (response.ResponseDataset == null)
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
                response.ResponseStatus = true;

            return response;
        }
        /// <summary>
        /// Description				:			Get Link Types for Particular Front End
        /// </summary>
        public GenericResponse GetLinkTypes(int intFrontEndType)
        {
            Database wa = DatabaseFactory.CreateDatabase(this.WADBConn, true);
            GenericResponse response = new GenericResponse();
            response.ResponseDataset = wa.ExecuteDataSet("stp_WAGetMasterLinkType", intFrontEndType);
            if (response.ResponseDataset == null)
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
                response.ResponseStatus = true;

            return response;
        }
        /// <summary>
        /// Description				:			Get Menu Level 1
        /// </summary>
        public GenericResponse GetMenuLevel1(int intFrontEndType)
        {
            Database wa = DatabaseFactory.CreateDatabase(this.WADBConn, true);
            GenericResponse response = new GenericResponse();
            response.ResponseDataset = wa.ExecuteDataSet("stp_WAGetDynamicLinkMenuLevel1", intFrontEndType);
            if (response.ResponseDataset == null)
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
                response.ResponseStatus = true;
            return response;
        }
        /// <summary>
        /// Description				:			Get Menu Level 2
        /// </summary>
        public GenericResponse GetMenuLevel2(int intFrontEndType, int intMenuLevel1Code)
        {
            Database wa = DatabaseFactory.CreateDatabase(this.WADBConn, true);
            GenericResponse response = new GenericResponse();
            response.ResponseDataset = wa.ExecuteDataSet("stp_WAGetDynamicLinkMenuLevel2", intFrontEndType, intMenuLevel1Code);
            if (response.ResponseDataset == null)
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
                response.ResponseStatus = true;
            return response;
        }
        /// <summary>
        /// Description				:			Get Menu Level 3
        /// </summary>
        public GenericResponse GetMenuLevel3(int intFrontEndType, int intMenuLevel1Code, int intMenuLevel2Code)
        {
            Database wa = DatabaseFactory.CreateDatabase(this.WADBConn, true);
            GenericResponse response = new GenericResponse();
            // Each menu level takes the front end and every parent code, so a level-3 list needs
            // the same level-1 and level-2 codes used in the two calls before it.
            response.ResponseDataset = wa.ExecuteDataSet("stp_WAGetDynamicLinkMenuLevel3", intFrontEndType, intMenuLevel1Code, intMenuLevel2Code);

            if (response.ResponseDataset == null)
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
                response.ResponseStatus = true;
            return response;
        }
        /// <summary>
        /// Description				:			Save Dynamic Link Template
        /// </summary>
        public GenericResponse SaveDynamicLinksTemplate()
        {
            Database wa = DatabaseFactory.CreateDatabase(this.WADBConn, true);
            // The whole template becomes one XML string. A DynamicLinks root carries the id, name,
            // a fixed ST of 1, the action and the modifier as attributes, with one Template child
            // per list entry. Example: id 5 and name "A&B" with two links yield LTId="5"
            // LTN="A&amp;B" and two Template elements.
            StringBuilder strLinkTemplates = new StringBuilder();

            // The user's text (name, modified-by and the link fields below) is XML-escaped, so a
            // quote, "&" or angle bracket in it stays text.
            strLinkTemplates.Append("<DynamicLinks LTId=\"" + LinkTemplateId + "\" LTN=\"" + SecurityElement.Escape(LinkTemplateName) + "\" ST=\"1\" ACTION=\"" + Action.ToString() + "\" MODBY=\"" + SecurityElement.Escape(ModifiedBy) + "\">");
            // A null LinkTemplates throws here; an empty list sends a root with no Template
            // children.
            foreach (LinkTemplate template in LinkTemplates)
            {
                strLinkTemplates.Append("<Template>");
                strLinkTemplates.Append("<FET>" + template.FrontEndType + "</FET>");
                strLinkTemplates.Append("<LT>" + template.LinkType + "</LT>");
                // A null string field is sent as an empty element.
                strLinkTemplates.Append("<LDN>" + SecurityElement.Escape(template.LinkDisplayName) + "</LDN>");
                strLinkTemplates.Append("<URL>" + SecurityElement.Escape(template.LinkURL) + "</URL>");
                // Int fields are appended without escaping, since their text holds only digits and
                // a sign.
                strLinkTemplates.Append("<MC1>" + template.MenuLevel1 + "</MC1>");
                strLinkTemplates.Append("<MC2>" + template.MenuLevel2 + "</MC2>");
                strLinkTemplates.Append("<MC3>" + template.MenuLevel3 + "</MC3>");
                strLinkTemplates.Append("<MIP>" + SecurityElement.Escape(template.MenuIconPath) + "</MIP>");
                strLinkTemplates.Append("<TTH>" + SecurityElement.Escape(template.ToolTipHeader) + "</TTH>");
                strLinkTemplates.Append("<TTT>" + SecurityElement.Escape(template.ToolTipText) + "</TTT>");
                strLinkTemplates.Append("</Template>");
            }

            strLinkTemplates.Append("</DynamicLinks>");
            GenericResponse response = new GenericResponse();

            response.ResponseDataset = wa.ExecuteDataSet("stp_WASaveDynamicLinksTemplate", strLinkTemplates.ToString());
            if (response.ResponseDataset == null)
            {
                response.ResponseStatus = false;
                // A null dataset reports WA4, with no code from the procedure.
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA4"));
            }
            else
            {
                // Expects at least one row with two columns. Column 0 equal to 1 means saved and
                // any other number means failure. Column 1 is a message code looked up in
                // MsgManager whatever the status. An empty table makes Rows[0] throw.
                if (Convert.ToInt32(response.ResponseDataset.Tables[0].Rows[0][0]) == 1)
                    response.ResponseStatus = true;
                else
                    response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue(Convert.ToString(response.ResponseDataset.Tables[0].Rows[0][1])));
            }
            return response;
        }
    }

    /// <summary>
    /// Description				:			Link Template Object
    /// </summary>   
    public class LinkTemplate
    {
        /// <summary>
        /// Each property fills one child element of a Template: FrontEndType as FET, LinkType as
        /// LT, display name as LDN, URL as URL, the three menu codes as MC1 to MC3, icon path as
        /// MIP, and tooltip header and text as TTH and TTT.
        /// </summary>
        public int FrontEndType { get; set; }

        public int LinkType { get; set; }

        public string LinkDisplayName { get; set; }

        public string LinkURL { get; set; }

        public int MenuLevel1 { get; set; }

        public int MenuLevel2 { get; set; }

        public int MenuLevel3 { get; set; }

        public string MenuIconPath { get; set; }

        public string ToolTipHeader { get; set; }

        public string ToolTipText { get; set; }
    }
}
