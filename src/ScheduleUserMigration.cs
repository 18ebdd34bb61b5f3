/*
 * Wraps stored procedures that read, count, add, edit and delete user-migration schedules, and
 * turns each result into a GenericResponse. Every method opens its own Database from the
 * WEBADMIN_CONN_STRING setting and runs one procedure. It then maps the returned dataset or scalar
 * code to ResponseStatus, ResponseCode and a message text fetched through MsgManager. The methods
 * are static and share no fields, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.AdminBL
{
    public class ScheduleUserMigration
    {
        /// <summary>
        /// Method to get Schedule To make Migration
        /// </summary>
        /// <returns></returns>
        public static GenericResponse GetSchedule(int nSchedularId, bool bActive = false)
        {
            GenericResponse GenericResponse = new GenericResponse();

            // The values after the procedure name are matched to the procedure's parameters by
            // position, so nSchedularId must stay first and bActive second.
            Database oDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            GenericResponse.ResponseDataset = oDB.ExecuteDataSet("stp_WAViewScheduleMigrateUserMaster", nSchedularId, bActive);
            // The first cell of the second result table acts as a status flag. When it reads "2",
            // only ResponseCode is set to 2 and ResponseStatus is not assigned; otherwise any
            // non-null dataset counts as success.
            if (Convert.ToString(GenericResponse.ResponseDataset.Tables[1].Rows[0][0]) == "2")
            {
                GenericResponse.ResponseCode = 2;
            }
            else if (GenericResponse.ResponseDataset != null)
                GenericResponse.ResponseStatus = true;
            else
            {
                GenericResponse.ResponseStatus = false;
            }
            return GenericResponse;
        }
        /// <summary>
        /// To Load Schedule Adding And Editing
        /// </summary>
        /// <returns></returns>
        public static GenericResponse GetScheduleMode()
        {
            GenericResponse GenericResponse = new GenericResponse();

            Database oDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            GenericResponse.ResponseDataset = oDB.ExecuteDataSet("stp_WAViewScheduleModeMaster");
            // A returned dataset counts as success even if its tables hold no rows.
            if (GenericResponse.ResponseDataset != null)
                GenericResponse.ResponseStatus = true;
            else
            {
                GenericResponse.ResponseStatus = false;
            }
            return GenericResponse;
        }
        /// <summary>
        /// To Add & Edit schedule
        /// </summary>
        /// <returns></returns>
        public static GenericResponse InsertUpdateSchedule(string strMode, int iScheduleId, string strScheduleName, int iMigTemplateId, int iScheduleMode,
            string strPollIntervalTime, string strStartTime, string strEndTime, string strModifiedBy, bool bStatus)
        {
            GenericResponse GenericResponse = new GenericResponse();
            GenericResponse.Messages = new List<string>();
            Database oDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            // Starts at 1 so that a null dataset falls into the code-1 branch, which returns the
            // WA4 message in both modes.
            var nResponse = 1;
            // strMode is not passed to the procedure; it only decides which result codes are
            // translated below.
            var ds = oDB.ExecuteDataSet("stp_WAUpdateScheduleMigrateUserMaster", iScheduleId, strScheduleName, iMigTemplateId, iScheduleMode,
            strPollIntervalTime, strStartTime, strEndTime, strModifiedBy, bStatus);
            if (ds != null)
            {
                // Only the first cell of the first row is read as the outcome, and Convert.ToInt16
                // throws if that cell is not numeric.
                nResponse = Convert.ToInt16(ds.Tables[0].Rows[0][0]);
            }
            // Mode "A" maps codes 0 to 3 and mode "E" maps codes 0 to 2. Any other mode, or a code
            // with no branch, returns the response with only Messages assigned.
            if (strMode == "A")
            {
                if (nResponse == 0)
                {
                    GenericResponse.ResponseStatus = true;
                    GenericResponse.ResponseCode = 0;
                    GenericResponse.ResponseString = MsgManager.GetMsgCodeValue("WA3");
                }
                else if (nResponse == 2)
                {
                    GenericResponse.ResponseStatus = false;
                    GenericResponse.ResponseCode = 2;
                    // Each '*' in the WA356 text is replaced by the single character held in the
                    // second column; for example, a column value of "5" turns "*" into "5".
                    // Convert.ToChar throws unless that value is exactly one character long.
                    GenericResponse.ResponseString = MsgManager.GetMsgCodeValue("WA356").Replace(('*'), Convert.ToChar(ds.Tables[0].Rows[0][1].ToString()));
                }
                else if (nResponse == 3)
                {
                    GenericResponse.ResponseStatus = false;
                    GenericResponse.ResponseCode = 3;
                    GenericResponse.ResponseString = MsgManager.GetMsgCodeValue("WA353");
                }
                else if (nResponse == 1)
                {
                    GenericResponse.ResponseStatus = false;
                    GenericResponse.ResponseCode = 1;
                    GenericResponse.ResponseString = MsgManager.GetMsgCodeValue("WA4");
                }
            }
            else if (strMode == "E")
            {
                if (nResponse == 0)
                {
                    GenericResponse.ResponseStatus = true;
                    GenericResponse.ResponseCode = 0;
                    GenericResponse.ResponseString = MsgManager.GetMsgCodeValue("WA3");
                }
                else if (nResponse == 1)
                {
                    GenericResponse.ResponseStatus = false;
                    GenericResponse.ResponseCode = 1;
                    GenericResponse.ResponseString = MsgManager.GetMsgCodeValue("WA4");
                }
                else if (nResponse == 2)
                {
                    GenericResponse.ResponseStatus = false;
                    GenericResponse.ResponseCode = 2;
                    GenericResponse.ResponseString = MsgManager.GetMsgCodeValue("WA356").Replace(('*'), Convert.ToChar(ds.Tables[0].Rows[0][1].ToString()));
                }
            }
            return GenericResponse;
        }
        public static GenericResponse DeleteMigrationSchedule(int iScheduleId)
        {
            GenericResponse GenericResponse = new GenericResponse();
            GenericResponse.Messages = new List<string>();
            Database oDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

            // ExecuteScalar yields the first column of the first row. A value of 0 means the
            // delete succeeded, and any other value is reported as code 1 with message WA1.
            var nResponse = oDB.ExecuteScalar("stp_WADeleteScheduleMigrateUserMaster", iScheduleId);

            if (Convert.ToInt32(nResponse) == 0)
            {
                GenericResponse.ResponseStatus = true;
                GenericResponse.ResponseCode = 0;
                GenericResponse.ResponseString = MsgManager.GetMsgCodeValue("WA2");
            }
            else
            {
                GenericResponse.ResponseStatus = false;
                GenericResponse.ResponseCode = 1;
                GenericResponse.ResponseString = MsgManager.GetMsgCodeValue("WA1");
            }
            return GenericResponse;
        }
        /// <summary>
        /// Method To Get Count Of Schedule
        /// </summary>
        /// <returns></returns>
        public static GenericResponse GetSchedulesCount()
        {
            GenericResponse GenericResponse = new GenericResponse();
            GenericResponse.Messages = new List<string>();
            Database oDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            var nresponse = oDB.ExecuteScalar("stp_WAGetCountOfSchedules");
            // Only a count of exactly 1 is treated as success with message WA372. A count of 0 or
            // 2, for instance, sets ResponseStatus to false and leaves ResponseCode and
            // ResponseString unassigned.
            if (Convert.ToInt32(nresponse) == 1)
            {
                GenericResponse.ResponseStatus = true;
                GenericResponse.ResponseCode = 0;
                GenericResponse.ResponseString = MsgManager.GetMsgCodeValue("WA372");
            }
            else
            {
                GenericResponse.ResponseStatus = false;
            }
            return GenericResponse;
        }
    }
}
