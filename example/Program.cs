/*
 * Reads the admin connection string once and passes it to both BankMaster calls, a save and then a
 * list. It prints the save's status, code and joined messages, then one line per row of the
 * returned table, picking the columns by name.
 */
using System;
using System.Data;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;

namespace AdminBL.Example
{
    /// <summary>
    /// Saves a bank with BankMaster.SaveBankDetails, lists the banks with GetBankList and prints
    /// what came back.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

            GenericResponse saved = BankMaster.SaveBankDetails("EXB01", "Example Bank", "EXMAP01", "1", "EXNSE01", "EXBSE01", "G1", 0, "A", strConn);
            Console.WriteLine("SaveBankDetails: status {0}, code {1}, {2}", saved.ResponseStatus, saved.ResponseCode, string.Join("; ", saved.Messages));

            GenericResponse list = BankMaster.GetBankList("", "", "0", "admin", "", 0, strConn);
            // The cast assumes GetBankList put a DataTable in ResponseObject; a null or any other
            // object there throws and ends the program.
            Console.WriteLine("GetBankList: status {0}, {1} row(s)", list.ResponseStatus, ((DataTable)list.ResponseObject).Rows.Count);
            foreach (DataRow row in ((DataTable)list.ResponseObject).Rows)
                Console.WriteLine("  {0}  {1}  mapping {2}  status {3}", row["sBankId"], row["sBankName"], row["sBankMappCode"], row["nStatus"]);
        }
    }
}
