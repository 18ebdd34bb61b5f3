/*
 * Runs the scheduled import of extended retail users against temporary folders. ImportTransaction
 * reads every upload CSV in the scheduler root folder, maps columns by the header, and validates
 * each row against the file and the database. Good rows are saved with a generated, encrypted,
 * mailed password and a branch mapping. Bad rows are listed with a Reason both in the response
 * dataset and in an UploadErrors report under Attachment. Each file is then moved into the Success
 * or Failed folder, and the ref flag is set once a file has been processed.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class ScheduleImportExtendedRetailUserTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;
        /// <summary>
        /// Most uploads use this column order; the error report repeats it and adds Reason.
        /// </summary>
        private const string Header = "ClientId,ClientName,Email,Mobile,PAN,BranchId,Products";

        /// <summary>
        /// Creates an active branch with the given id, so rows that name it pass the branch check.
        /// </summary>
        private static void Branch(string strId)
        {
            new LORVETRO.AdminBL.Branch(strConn);
            LORVETRO.AdminBL.Branch.SubmitBranchDetails(strId, "SIER branch", "7", true, "A", "1 Main Road", "Mumbai", "400001",
                                                        "022-1234", "72.8", "19.0", "Retail", "Asha", "none");
        }

        /// <summary>
        /// Points the scheduler at a fresh folder holding the given upload lines and runs the job.
        /// </summary>
        private static GenericResponse Run(string strRoot, ref bool bRunSucces, params string[] arrLines)
        {
            Directory.CreateDirectory(strRoot);
            // With no lines no file is written, which is how the no-file case runs; otherwise a
            // unique name keeps each call's upload separate.
            if (arrLines.Length > 0)
                File.WriteAllLines(Path.Combine(strRoot, "ExtendedRetailUserUpload_" + Guid.NewGuid().ToString("N") + ".csv"), arrLines);
            // The root is static configuration, and each test points it at its own folder so no
            // test picks up another test's files.
            AdminConfigManager.WA_SCHEDULER_ROOT_FOLDER = strRoot;
            return ScheduleImportExtendedRetailUser.ImportTransaction(strConn, "", "SIER job", "14/12/2026", "10:00", ref bRunSucces,
                                                                      "primary@adminbl.test", "alternate@adminbl.test", "ClientLogo");
        }

        private static string NewRoot()
        {
            return Path.Combine(Path.GetTempPath(), "adminbl-tests", "SIER-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void ImportTransaction_FileWithBadRows_SavesGoodRowsReportsAndMovesToFailed()
        {
            Branch("SIB1");
            string strRoot = NewRoot();
            bool bRunSucces = false;
            // The first SIU02 row keeps its quoted comma inside the name. Its lower-case PAN and
            // branch are accepted, and its empty products default to 100. SIU03 fails two format
            // checks, the blank line is skipped, and the second SIU02 repeats an id. SIU01 names a
            // missing branch and SIU04 is good, giving 2 saved and 3 failed.
            GenericResponse response = Run(strRoot, ref bRunSucces, Header,
                "SIU02,\"Rao, Asha\",asha@adminbl.test,9800000001,sipaa1234a,sib1,",
                "SIU03,Bad Row,not-a-mail,,PAN123,SIB1,100",
                "",
                "SIU02,Again,again@adminbl.test,,SIPBB1234B,SIB1,100",
                "SIU01,No Branch,nb@adminbl.test,,SIPDD1234D,SIBX,100",
                "SIU04,Good Two,two@adminbl.test,,SIPEE1234E,SIB1,110");

            Assert.True(bRunSucces);
            Assert.Equal(3, response.FailedRecords);
            Assert.Equal(2, response.SucessRecords);
            Assert.Empty(Directory.GetFiles(strRoot, "*.csv"));
            // One failed row is enough to send the whole file to Failed, even though its good rows
            // were saved.
            Assert.Single(Directory.GetFiles(Path.Combine(strRoot, "Failed"), "*.csv", SearchOption.AllDirectories));

            string[] arrReport = File.ReadAllLines(Directory.GetFiles(Path.Combine(strRoot, "Attachment"), "UploadErrors*.csv").Single());
            Assert.Equal(Header + ",Reason", arrReport[0]);
            Assert.Equal(4, arrReport.Length);
            // The report does not keep file order: the branch failure comes first, the repeated id
            // next and the format failure last. A row with several reasons has them joined by
            // semicolons.
            Assert.StartsWith("SIU01,", arrReport[1]);
            Assert.EndsWith("Branch SIBX does not exist", arrReport[1]);
            Assert.EndsWith("ClientId repeats in the file", arrReport[2]);
            Assert.EndsWith("Email is not valid; PAN is not valid", arrReport[3]);

            // The saved user: the admin's group, the default products, an encrypted password that
            // was mailed, and the branch mapping.
            Assert.Equal("HO|100|SIPAA1234A|Y", TestDb.Scalar(strConn, "SELECT CONCAT_WS('|', sGroupId, sProductsAllowed, sPANNo, cPwdSent) FROM tbl_WAUserMaster WHERE sUserId = 'SIU02'"));
            // The generated password decrypts to 10 characters.
            Assert.Equal(10, GenericMethods.DecryptPassword((string)TestDb.Scalar(strConn, "SELECT sPassword FROM tbl_WAUserMaster WHERE sUserId = 'SIU02'")).Length);
            Assert.Equal("SIB1", TestDb.Scalar(strConn, "SELECT sBranchId FROM tbl_WAClientBranchMapping WHERE sUserId = 'SIU04'"));
            // Rows that failed leave nothing in the user table.
            Assert.Equal(0L, TestDb.Scalar(strConn, "SELECT COUNT(*) FROM tbl_WAUserMaster WHERE sUserId IN ('SIU01', 'SIU03')"));
            // The DP user look-up finds the imported user.
            DataRow drUser = DPMaster.GetUserDetails(" SIU02 ").ResponseDataset.Tables[0].Rows[0];
            Assert.Equal("Rao, Asha|asha@adminbl.test", drUser["sUserName"] + "|" + drUser["sEmailId"]);
        }

        [Fact]
        public void ImportTransaction_DatabaseRules_UpdateSpecialPANTakenPANMappedBranchProducts()
        {
            Branch("SIB2");
            Branch("SIB3");
            // A special PAN may be shared: SIU06 and SIU07 both get it, and the first run fails no
            // row.
            TestDb.Execute(strConn, "INSERT INTO tbl_WASpecialPAN (sPANNo, sGroupId) VALUES ('SISPL1234S', 'HO')");
            bool bRunSucces = false;
            string strRoot = NewRoot();
            GenericResponse first = Run(strRoot, ref bRunSucces, Header,
                "SIU05,First Name,five@adminbl.test,,SIPCC1234C,SIB2,100",
                "SIU06,Shared One,six@adminbl.test,,SISPL1234S,SIB2,100",
                "SIU07,Shared Two,seven@adminbl.test,,SISPL1234S,SIB3,100",
                "SIU11,Eleven,eleven@adminbl.test,,SIPJJ1234J,SIB2,100");
            Assert.True(first.ResponseStatus);
            Assert.Single(Directory.GetFiles(Path.Combine(strRoot, "Success"), "*.csv", SearchOption.AllDirectories));
            // With no failed rows no report is written, so the Attachment folder is never created.
            Assert.False(Directory.Exists(Path.Combine(strRoot, "Attachment")));

            // With a branch mapping for CHIEF present, the second run checks rows against CHIEF's
            // branches and products, as the reasons show.
            TestDb.Execute(strConn, "INSERT INTO tbl_WAAdminBranchMapping (sUserId, sBranchId) VALUES ('CHIEF', 'SIB2')");
            try
            {
                GenericResponse second = Run(NewRoot(), ref bRunSucces, Header,
                    "SIU05,Second Name,five@adminbl.test,,SIPCC1234C,SIB2,100",
                    "SIU08,Taken PAN,eight@adminbl.test,,SIPJJ1234J,SIB2,100",
                    "CHIEF,Admin Id,chief@adminbl.test,,SIPFF1234F,SIB2,100",
                    "SIU09,Too Many,nine@adminbl.test,,SIPGG1234G,SIB2,1111",
                    "SIU10,Other Branch,ten@adminbl.test,,SIPHH1234H,SIB3,100");
                // SIU05 already exists and is updated, not refused, and SIU08 takes SIU11's PAN.
                // CHIEF is refused as an existing id, 1111 exceeds CHIEF's products, and SIB3 is
                // not one of CHIEF's branches. The dataset keeps file order.
                Assert.Equal(new[] { "PAN belongs to another user", "ClientId already exists", "Products 1111 exceed those of CHIEF", "Branch SIB3 is not mapped to CHIEF" },
                             second.ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["Reason"]));
                Assert.Equal("Second Name", TestDb.Scalar(strConn, "SELECT sUserName FROM tbl_WAUserMaster WHERE sUserId = 'SIU05'"));
            }
            finally
            {
                // Removes the mapping so later runs are not restricted to CHIEF's branch.
                TestDb.Execute(strConn, "DELETE FROM tbl_WAAdminBranchMapping WHERE sUserId = 'CHIEF'");
            }
        }

        [Fact]
        public void ImportTransaction_TwoFiles_EachImportedAndArchived()
        {
            Branch("SIB4");
            string strRoot = NewRoot();
            Directory.CreateDirectory(strRoot);
            File.WriteAllLines(Path.Combine(strRoot, "ExtendedRetailUserUploadA.csv"), new[] { Header, "SIU12,Twelve,t12@adminbl.test,,SIPKK1234K,SIB4,100" });
            bool bRunSucces = false;
            // This file's header lists fewer columns in another order, yet the row still imports.
            // So columns are found by name, and Products may be absent.
            GenericResponse response = Run(strRoot, ref bRunSucces, "ClientId,PAN,ClientName,Email,BranchId", "SIU13,SIPLL1234L,Thirteen,t13@adminbl.test,SIB4");
            Assert.True(response.ResponseStatus);
            // Both files, the pre-placed one and the one Run writes, end up in Success.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(strRoot, "Success"), "ExtendedRetailUserUpload*.csv", SearchOption.AllDirectories).Length);
            Assert.Equal(2L, TestDb.Scalar(strConn, "SELECT COUNT(*) FROM tbl_WAUserMaster WHERE sUserId IN ('SIU12', 'SIU13')"));
        }

        [Fact]
        public void ImportTransaction_RowWithTrailingCommaAndResubmittedReport_BothFilesArchived()
        {
            Branch("SIB5");
            string strRoot = NewRoot();
            Directory.CreateDirectory(strRoot);
            // An error report sent back as it was mailed: its Reason column makes the save throw.
            File.WriteAllLines(Path.Combine(strRoot, "ExtendedRetailUserUploadR.csv"), new[] { Header + ",Reason", "SIU15,Fifteen,t15@adminbl.test,,SIPNN1234N,SIB5,100,Branch SIB5 does not exist" });
            bool bRunSucces = false;
            // The trailing comma adds an empty extra field, which the import tolerates.
            Run(strRoot, ref bRunSucces, Header, "SIU14,Fourteen,t14@adminbl.test,,SIPMM1234M,SIB5,100,");
            // The flag is still true even though the resubmitted report failed.
            Assert.True(bRunSucces);
            Assert.Empty(Directory.GetFiles(strRoot, "*.csv"));
            Assert.Single(Directory.GetFiles(Path.Combine(strRoot, "Success"), "*.csv", SearchOption.AllDirectories));
            // The failed file is archived under its own name with a suffix after an underscore.
            Assert.Single(Directory.GetFiles(Path.Combine(strRoot, "Failed"), "ExtendedRetailUserUploadR_*.csv", SearchOption.AllDirectories));
            Assert.Equal(1L, TestDb.Scalar(strConn, "SELECT COUNT(*) FROM tbl_WAUserMaster WHERE sUserId = 'SIU14'"));
        }

        [Fact]
        public void ImportTransaction_NoFile_LeavesRunUnsuccessful()
        {
            bool bRunSucces = false;
            GenericResponse response = Run(NewRoot(), ref bRunSucces);
            // With no upload file the flag stays false and no dataset is returned.
            Assert.False(bRunSucces);
            Assert.Null(response.ResponseDataset);
        }
    }
}
