/*
 * Reads and saves upload-scheduler job definitions through two stored procedures. Both methods are
 * static, take the connection string on each call and create their own Database, so calls share
 * nothing. InsertUpdateScheduleJobs turns the procedure's scalar return code into a status and a
 * message, depending on the mode.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
    public class ScheduleJobs
    {
        public static GenericResponse GetScheduledJobs(int nSchedularId, string strConnection)
        {
            GenericResponse p_Response = new GenericResponse();

            Database dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection);
            // Returns the procedure's DataSet for the given scheduler id. The status is true
            // whenever a DataSet came back, even one with no rows.
            p_Response.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_WAGetUploadScheduledJobs", nSchedularId);

            if (p_Response.ResponseDataset != null)
                p_Response.ResponseStatus = true;
            else
            {
                p_Response.ResponseStatus = false;
            }

            return p_Response;
        }

        public static GenericResponse InsertUpdateScheduleJobs(int nSchedularId,
                                                            string strScheduleType,
                                                            string strScheduleMode,
                                                            int nOperationType,
                                                            string dtScheduleTime,
                                                            string strMode,
                                                            string strPrimaryEmailId,
                                                            string strAlternateEmailId,
                                                            string strSchedularStatus,
                                                            string strConnection,
                                                            char chSendPwdForNewUsers = 'Y')
        {
            GenericResponse p_Response = new GenericResponse();
            p_Response.Messages = new List<string>();

            Database dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection);

            // The arguments follow the procedure's parameter order, and the schedule time is
            // passed as the caller's string. chSendPwdForNewUsers defaults to 'Y', the same
            // default ImportTransaction uses.
            object intReturnVal = dbWebAdmin.ExecuteScalar("stp_WAInsertUpdateScheduleJobs", nSchedularId,
                                                                        strScheduleType,
                                                                        strScheduleMode,
                                                                        nOperationType,
                                                                        dtScheduleTime,
                                                                        strMode,
                                                                        strPrimaryEmailId,
                                                                        strAlternateEmailId,
                                                                        strSchedularStatus, chSendPwdForNewUsers);

            // A null scalar converts to 0 and so counts as success in every mode. A DBNull scalar
            // makes Convert.ToInt32 throw InvalidCastException.
            if (strMode == "A")
            {
                // In add mode, 0 saves with MF40, while -1, -3 and -4 each fail with their own
                // message. Any other value adds nothing and leaves ResponseStatus as initialised.
                if (Convert.ToInt32(intReturnVal) == 0)
                {
                    p_Response.ResponseStatus = true;
                    p_Response.Messages.Add(MsgManager.GetMsgCodeValue("MF40"));
                }
                else if (Convert.ToInt32(intReturnVal) == -1)
                {
                    p_Response.ResponseStatus = false;
                    p_Response.Messages.Add(MsgManager.GetMsgCodeValue("MF80"));
                }
                else if (Convert.ToInt32(intReturnVal) == -3)
                {
                    p_Response.ResponseStatus = false;
                    p_Response.Messages.Add(MsgManager.GetMsgCodeValue("WAMF415"));
                }
                else if (Convert.ToInt32(intReturnVal) == -4)
                {
                    p_Response.ResponseStatus = false;
                    p_Response.Messages.Add(MsgManager.GetMsgCodeValue("WA321"));
                    // -4 also puts the code in ResponseString, so callers can test for it without
                    // comparing message text.
                    p_Response.ResponseString = "WA321";
                }
            }
            else if (strMode == "E")
            {
                // Edit mode checks only -3 and 0. Other values add no message and leave
                // ResponseStatus as initialised.
                if (Convert.ToInt32(intReturnVal) == -3)
                {
                    p_Response.ResponseStatus = false;
                    p_Response.Messages.Add(MsgManager.GetMsgCodeValue("WAMF415"));
                }
                else if (Convert.ToInt32(intReturnVal) == 0)
                {
                    p_Response.ResponseStatus = true;
                    p_Response.Messages.Add(MsgManager.GetMsgCodeValue("MF43"));
                }
            }
            else if (strMode == "D")
            {
                // In delete mode, 0 succeeds with MF7 and -1 fails with WAMF287. Modes other than
                // A, E and D add no message.
                if (Convert.ToInt32(intReturnVal) == 0)
                {
                    p_Response.ResponseStatus = true;
                    p_Response.Messages.Add(MsgManager.GetMsgCodeValue("MF7"));
                }
                else if (Convert.ToInt32(intReturnVal) == -1)
                {
                    p_Response.ResponseStatus = false;
                    p_Response.Messages.Add(MsgManager.GetMsgCodeValue("WAMF287"));
                }
            }

            return p_Response;
        }
    
    }
}
