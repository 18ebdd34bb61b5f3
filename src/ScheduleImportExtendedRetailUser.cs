/*
 * Runs one scheduled import of extended retail users from CSV files in the configured scheduler
 * folder. Under a lock held for the whole run, ImportTransaction reads each matching file into a
 * DataTable whose columns come from the header line. It passes that table to User.SaveUploadedData
 * under an admin context built for a fixed user, and writes any rows returned as errors to a CSV
 * report. It then moves the source file into a dated Success or Failed folder and mails the
 * counts, with the report attached, to the primary and alternate addresses. Files are handled one
 * at a time, start to finish, and an exception outside the upload call itself ends the whole run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;

namespace LORVETRO.AdminBL
{
    public class ScheduleImportExtendedRetailUser
    {
        public static GenericResponse ImportTransaction(string strWAConnString,
                                                        string strFormatFile,
                                                        string strJobName,
                                                        string strJobDate,
                                                        string strJobTime,
                                                        ref bool bRunSucces,
                                                        string strPrimaryEmailID,
                                                        string strAlternateEmailID,
                                                        string strImageContentId,
                                                        char chSendPwdForNewUsers = 'Y')
        {
            // Locking on the type object makes runs in the same process wait for each other. A
            // second run therefore sees only files the first has not already moved.
            lock (typeof(ScheduleImportExtendedRetailUser))
            {
                GenericResponse responseObj = new GenericResponse();
                try
                {
                    string strFileName = string.Empty;
                    string strRootFolder = string.Empty;
                    int nTotalRecCount = 0;
                    int nFailedRecCount = 0;
                    int nSuccessRecCount = 0;
                    string strErrorFileName = string.Empty;
                    string strErrorFilePath = string.Empty;
                    string strClientLogoPath = AdminConfigManager.WA_SENDMAIL_CLIENTLOGO_PATH;

                    // If reading the configured root folder throws, the error is logged and
                    // strRootFolder stays empty. Directory.GetFiles then throws on the empty path,
                    // and the outer catch ends the run.
                    try
                    {
                        // A trailing backslash is added when missing so file names can be appended
                        // directly.
                        if (!AdminConfigManager.WA_SCHEDULER_ROOT_FOLDER.EndsWith("\\"))
                        {
                            strRootFolder = AdminConfigManager.WA_SCHEDULER_ROOT_FOLDER + "\\";
                        }
                        else
                        {
                            strRootFolder = AdminConfigManager.WA_SCHEDULER_ROOT_FOLDER;
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.WriteLog("ScheduleImportExtendedRetailUser.cs", "AdminConfigManager.WA_SCHEDULER_ROOT_FOLDER not found",
                                          GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    }

                    DataTable dtErrors = new DataTable();
                    // Each file is archived under its own name followed by the run's hour, minute
                    // and second without padding.
                    strFileName = DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + ".csv";

                    // Because the parts are unpadded, different times can give the same name:
                    // 1:11:05, 11:01:05 and 1:01:15 all give 1115.csv. A source file
                    // ExtendedRetailUserUploadA.csv is then archived as
                    // ExtendedRetailUserUploadA_1115.csv.
                    string line = string.Empty;
                    string[] strArray = null;

                    // Only files directly in the root folder are taken, so the Success, Failed and
                    // Attachment subfolders are not searched.
                    string[] arrFiles = Directory.GetFiles(strRootFolder, "ExtendedRetailUserUpload*.csv");

                    foreach (string strFname in arrFiles)
                    {
                        using FileStream objFilestrm = new FileStream(strFname, FileMode.Open, FileAccess.Read, FileShare.Read);
                        using StreamReader objReader = new StreamReader(objFilestrm);
                        // Each file gets its own table, counts and report.
                        DataTable dtDetails = new DataTable("Details");
                        nTotalRecCount = 0;
                        nFailedRecCount = 0;
                        // The report path is reset per file, so one file's report is never
                        // attached to another file's mail.
                        strErrorFilePath = string.Empty;

                        // The first line read is always taken as the header, even when it is
                        // empty. An empty header gives a table with no columns, so later rows are
                        // still added and counted but hold no values.
                        bool bColHeadRow = true;

                        while ((line = objReader.ReadLine()) != null)
                        {
                            if (bColHeadRow)
                            {
                                if (line.Length > 0)
                                {
                                    // The header is split on every comma, with no quote handling.
                                    // Duplicate column names make Columns.Add throw
                                    // DuplicateNameException, which ends the run in the outer
                                    // catch.
                                    strArray = line.Split(Convert.ToString(',').Trim().ToCharArray());

                                    for (int i = 0; i < strArray.Length; i++)
                                    {
                                        dtDetails.Columns.Add(new DataColumn(strArray[i], typeof(string)));
                                    }
                                }
                                bColHeadRow = false;
                            }
                            else
                            {
                                // Blank data lines are skipped and not counted.
                                if (line.Length > 0)
                                {
                                    // Data lines are split with GenericMethods.SplitCsv rather
                                    // than the plain split used for the header.
                                    if (Convert.ToString(',').Trim() == Convert.ToString(',')) strArray = GenericMethods.SplitCsv(line);
                                    else strArray = line.Split(Convert.ToString(',').Trim().ToCharArray());

                                    // Short rows leave their remaining columns DBNull, e.g. a
                                    // 3-field row under a 5-column header fills only columns 0 to
                                    // 2.
                                    DataRow row = dtDetails.NewRow();

                                    // Fields beyond the header's columns are dropped.
                                    for (int i = 0; i < strArray.Length && i < dtDetails.Columns.Count; i++)
                                    {
                                        row[i] = strArray[i].Trim();
                                    }

                                    dtDetails.Rows.Add(row);
                                    nTotalRecCount++;
                                }
                            }
                        }
                        // The stream must be closed here rather than at the end of the using
                        // scope, because File.Move below needs the file released. The later using
                        // disposal is a second dispose, which these types allow.
                        objReader.Close();
                        objReader.Dispose();
                        objFilestrm.Close();
                        objFilestrm.Dispose();

                        //------Importing the data to the database of the client

                        DataSet dsMaster = AdminMaster.CreateMasterCache(14);

                        DataTable dtMismatch = new DataTable();

                        // The upload runs under an AdminUser whose unique id, group, products,
                        // user id and mapped branches are taken from a User built with the fixed
                        // id shown.
                        User userObj = new User("CHIEF", string.Empty);

                        AdminUser aUserObj = new AdminUser();
                        aUserObj.UserUniqueId = userObj.UserUniqueId;
                        aUserObj.GroupId = userObj.GroupId;
                        aUserObj.ProductsAllowed = userObj.ProductsAllowed;
                        aUserObj.UserId = userObj.UserId;

                        aUserObj.SetSpecialPANs();

                        aUserObj.MappedBranches = AdminUser.GetMappedBranchesDetails(userObj.UserId, userObj.GroupId);

                        try
                        {
                            User u = new User();
                            // chSendPwdForNewUsers is passed straight through from the caller,
                            // while the other arguments are fixed for every scheduled run.
                            responseObj = u.SaveUploadedData("1", dtDetails, aUserObj, dtMismatch, "100", true, true, chSendPwdForNewUsers);
                        }
                        catch (Exception ex)
                        {
                            ErrorLog.WriteLog("ScheduleImportExtendedRetailUser.cs", "Import Transacton",
                                              GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                            // The whole file counts as failed; it goes to Failed with no report.
                            responseObj = new GenericResponse();
                            responseObj.ResponseStatus = false;
                            nFailedRecCount = nTotalRecCount;
                        }

                        // Rows in the first table of the response are the failed records, and
                        // their count becomes the failure count. For example, 10 data rows with 3
                        // error rows give 7 successes.
                        if (responseObj.ResponseDataset != null && responseObj.ResponseDataset.Tables[0] != null && responseObj.ResponseDataset.Tables[0].Rows.Count > 0)
                        {
                            dtErrors = responseObj.ResponseDataset.Tables[0];
                            nFailedRecCount = dtErrors.Rows.Count;

                            string strFilesavepath = "";

                            if (!AdminConfigManager.WA_SCHEDULER_ROOT_FOLDER.EndsWith("\\"))
                            {
                                strFilesavepath = AdminConfigManager.WA_SCHEDULER_ROOT_FOLDER + "\\";
                            }
                            else
                            {
                                strFilesavepath = AdminConfigManager.WA_SCHEDULER_ROOT_FOLDER;
                            }

                            // Reports go in an Attachment subfolder of the configured root,
                            // rebuilt from the configuration rather than taken from strRootFolder.
                            strFilesavepath = strFilesavepath + "Attachment\\";

                            // The report name carries only the day, and File.CreateText
                            // overwrites, so a later file with errors on the same day replaces the
                            // earlier report. Each mail goes out before the next file is read, so
                            // it carries its own file's report.
                            strErrorFileName = "UploadErrors" + DateTime.Now.ToString("ddMMMyyyy") + ".csv";
                            strErrorFilePath = strFilesavepath + strErrorFileName;

                            if (!Directory.Exists(strFilesavepath)) Directory.CreateDirectory(strFilesavepath);

                            DataView dataView = dtErrors.DefaultView;
                            // The error table must have a ClientId column, because sorting on a
                            // missing column throws and ends the run.
                            dataView.Sort = "ClientId";
                            dtErrors = dataView.ToTable();

                            StreamWriter SWriter = System.IO.File.CreateText(strErrorFilePath);

                            string[] strwArray = new string[dtErrors.Columns.Count];

                            for (int i = 0; i < dtErrors.Columns.Count; i++)
                            {
                                strwArray[i] = dtErrors.Columns[i].ColumnName;
                                // Header names and cell values both pass through
                                // GenericMethods.GetWriteableValue before being joined with
                                // commas.
                                strwArray[i] = GenericMethods.GetWriteableValue(strwArray[i]);
                            }
                            SWriter.WriteLine(String.Join(",", strwArray));

                            for (int i = 0; i < dtErrors.Rows.Count; i++)
                            {
                                string[] swArray = new string[dtErrors.Columns.Count];
                                for (int j = 0; j < dtErrors.Columns.Count; j++)
                                {
                                    object myVal = dtErrors.Rows[i][j];

                                    swArray[j] = GenericMethods.GetWriteableValue(myVal);
                                }
                                SWriter.WriteLine(String.Join(",", swArray));
                            }
                            SWriter.Close();

                        }


                        nSuccessRecCount = nTotalRecCount - nFailedRecCount;

                        // Even one failed row sends the whole file to Failed. Only a file with
                        // zero failures goes to Success.
                        if (nFailedRecCount == 0)
                        {
                            string strFilesavepath = strRootFolder + "\\Success\\" + DateTime.Now.ToString("ddMMMyyyy");

                            if (!Directory.Exists(strFilesavepath)) Directory.CreateDirectory(strFilesavepath);

                            // The destination must not already exist, or File.Move throws
                            // IOException. This happens when an earlier run on the same day gave
                            // the same time suffix to the same file name, and the outer catch then
                            // ends the run.
                            File.Move(strFname, strFilesavepath + "\\" + Path.GetFileNameWithoutExtension(strFname) + "_" + strFileName);
                        }
                        else
                        {
                            string strFilesavepath = strRootFolder + "\\Failed\\" + DateTime.Now.ToString("ddMMMyyyy");

                            if (!Directory.Exists(strFilesavepath)) Directory.CreateDirectory(strFilesavepath);

                            File.Move(strFname, strFilesavepath + "\\" + Path.GetFileNameWithoutExtension(strFname) + "_" + strFileName);
                        }

                        string strFromMailAddr = GenericConfigManager.SMTP_RESETPASSMAIL_FROM;
                        string strToMailAddr = AdminConfigManager.WA_SCHEDULER_TO_MAILADDR;
                        string strEmailSubject = AdminConfigManager.WA_SCHEDULER_MAIL_SUBJECT;
                        // The body is built once per file from the template and the three counts,
                        // then reused for both recipients.
                        System.Text.StringBuilder strEmailBody = GenericMethods.MailBody(AdminConfigManager.WA_SENDMAIL_TEMPLATEFILE_PATH, strJobName, strJobDate, strJobTime, nTotalRecCount, nSuccessRecCount, nFailedRecCount, "ExtendedRetailUserUpload");

                        //send to Primary email id
                        if (strPrimaryEmailID.Trim() != "")
                        {
                            // The configured WA_SCHEDULER_TO_MAILADDR is replaced by the primary
                            // address, and when both addresses are blank no mail is sent. A null
                            // address throws on Trim and ends the run.
                            strToMailAddr = strPrimaryEmailID.Trim();

                            List<string> lstTo = new List<string>();
                            lstTo.Add(strToMailAddr);
                            List<string> lstcc = new List<string>();

                            List<string> lstAttachment = new List<string>();
                            if (strErrorFilePath.Trim() != "")
                            {
                                lstAttachment.Add(strErrorFilePath);
                            }

                            GenericMethods.SendMailToUser(strFromMailAddr, lstTo, lstcc, strEmailSubject, strEmailBody.ToString(), lstAttachment, true, "", strClientLogoPath, strImageContentId);
                        }
                        //send another mail to Alternate email id
                        if (strAlternateEmailID.Trim() != "")
                        {
                            strToMailAddr = strAlternateEmailID.Trim();

                            List<string> lstTo = new List<string>();
                            lstTo.Add(strToMailAddr);
                            List<string> lstcc = new List<string>();

                            List<string> lstAttachment = new List<string>();
                            if (strErrorFilePath.Trim() != "")
                            {
                                lstAttachment.Add(strErrorFilePath);
                            }

                            GenericMethods.SendMailToUser(strFromMailAddr, lstTo, lstcc, strEmailSubject, strEmailBody.ToString(), lstAttachment, true, "", strClientLogoPath, strImageContentId);
                        }
                        // This is set after each completed file, so it stays true once any file
                        // finishes, even if a later file ends the run in the outer catch. With no
                        // matching files it keeps the caller's value.
                        bRunSucces = true;
                    }

                }
                catch (Exception ex)
                {
                    ErrorLog.WriteLog("ScheduleImportExtendedRetailUser.cs", "Import Transacton",
                                      GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                }

                // Returns the last file's upload response, or the GenericResponse created at the
                // start when no file was processed.
                return responseObj;
            }
        }
    }
}
