/*
 * Builds a fixed-width 120-byte ASCII request for a balance inquiry, fund hold or fund release,
 * records it in the database, then posts it as a binary message to a configured queue.
 * SendDataToBOBAndUpdatedinDB fills a tagBOBPGStruct from its arguments. GenerateBytes lays that
 * struct out at fixed offsets, and the queue writer made in the constructor sends the result. Each
 * BOBPGRequest instance holds one writer and reuses it for every send.
 */
using System;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;

using MSMQHandler;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// Carries the seven text values of one request. Every field must hold a non-null string before
    /// GenerateBytes runs, because Trim and ASCII encoding throw on null.
    /// </summary>
    public struct tagBOBPGStruct
    {
        public string MessageCode {get;set;}
        public string UserId {get;set;}
        public string GroupId {get;set;}
        public string Amount {get;set;}
        public string TransactionId {get;set;}
        public string AccountNo {get;set;}
        public string HoldReleaseFlag {get;set;}
    }
    public class BOBPGRequest
    {
        private OrdrEQueuewriter qwSendData;

        public BOBPGRequest()
        {
            // The writer uses the Binary format to match the byte array that WriteMessage is
            // given.
            qwSendData = new OrdrEQueuewriter(PGConfigManager.PG_BOB_WRITE_QUEUEPATH, MessageFormat.Binary);
        }


        /// <summary>
        /// Message code goes at offset 0 (10 bytes), user id at 10, group id at 30, amount at 50,
        /// transaction id at 70 and account number at 90 (20 bytes each), and the hold/release flag
        /// at 110 (10 bytes). Each value must fit its slot. Bytes a short value leaves unused stay
        /// zero, so an 8-character user id fills bytes 10 to 17 and leaves 18 to 29 zero.
        /// </summary>
        private byte[] GenerateBytes(tagBOBPGStruct pBOBPGStruct)
        {
            byte[] arrmessagecode = Encoding.ASCII.GetBytes(pBOBPGStruct.MessageCode);
            byte[] arrUserId = Encoding.ASCII.GetBytes(pBOBPGStruct.UserId);
            // Only the group id is trimmed; the other fields are copied exactly as given.
            byte[] arrGroupId = Encoding.ASCII.GetBytes(pBOBPGStruct.GroupId.Trim());
            byte[] arrAmount = Encoding.ASCII.GetBytes(pBOBPGStruct.Amount);
            byte[] arrTransactionId = Encoding.ASCII.GetBytes(pBOBPGStruct.TransactionId);
            byte[] arrAccountNo = Encoding.ASCII.GetBytes(pBOBPGStruct.AccountNo);
            byte[] arrHoldReleaseFlag = Encoding.ASCII.GetBytes(pBOBPGStruct.HoldReleaseFlag);
        
            byte[] byteArray = null;
            byteArray = new byte[10 + 20 + 20 + 20 + 20 + 20 + 10];
            System.Buffer.BlockCopy(arrmessagecode, 0, byteArray , 0, arrmessagecode.Length);
            System.Buffer.BlockCopy(arrUserId, 0, byteArray, 10, arrUserId.Length);
            System.Buffer.BlockCopy(arrGroupId, 0, byteArray, 30, arrGroupId.Length);
            System.Buffer.BlockCopy(arrAmount, 0, byteArray, 50, arrAmount.Length);
            System.Buffer.BlockCopy(arrTransactionId, 0, byteArray, 70, arrTransactionId.Length);
            System.Buffer.BlockCopy(arrAccountNo, 0, byteArray, 90, arrAccountNo.Length);
            System.Buffer.BlockCopy(arrHoldReleaseFlag, 0, byteArray, 110, arrHoldReleaseFlag.Length);
           
            return byteArray;
        }

        /// <summary>
        /// The database row is written first, then the message is queued. Any failure is logged
        /// and thrown to the caller, so a row that exists with nothing queued is not taken as sent.
        /// </summary>
        public void SendDataToBOBAndUpdatedinDB(string strBankId, string strTxnRefNo, string strUserId,
                                              string strGroupId, int intRequestType, string strAccountNo, double dblBlockedAmt,
                                              double dblAvailBalance, bool bRespReceived, string strHoldReleaseFlag, string strEnteredBy, string strBatchId)
        { 
            try
            {
                Database wa = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true);

                wa.ExecuteNonQuery("stp_PGUpdateBOBRequestResponse", strBankId, strTxnRefNo, strUserId, strGroupId, intRequestType,
                                   dblBlockedAmt, dblAvailBalance, bRespReceived, null, strEnteredBy, strBatchId);

                tagBOBPGStruct objBOBPGStruct = new tagBOBPGStruct();

                // Type 1 is an inquiry, 2 a hold and 3 a release. Any other value leaves
                // MessageCode null, so GenerateBytes throws and the error goes to the catch below.
                if (intRequestType == 1)
                    objBOBPGStruct.MessageCode = PGConfigManager.PG_BOB_BALANCE_INQUIRY_REQUEST_ID;
                else if (intRequestType == 2)
                    objBOBPGStruct.MessageCode = PGConfigManager.PG_BOB_FUND_HOLD_REQUEST_ID;
                else if (intRequestType == 3)
                    objBOBPGStruct.MessageCode = PGConfigManager.PG_BOB_FUND_RELEASE_REQUEST_ID;

     
                objBOBPGStruct.UserId = strUserId;
                objBOBPGStruct.GroupId = strGroupId;
                // The amount is left-padded with zeros to 16 characters, for example 1250.5
                // becomes "00000000001250.5". The slot holds 20 bytes.
                objBOBPGStruct.Amount = dblBlockedAmt.ToString().PadLeft(16, '0');
                objBOBPGStruct.TransactionId = strTxnRefNo;
                objBOBPGStruct.AccountNo = strAccountNo;
                objBOBPGStruct.HoldReleaseFlag = strHoldReleaseFlag;
                // A false return from WriteMessage becomes an exception, so it is logged and
                // rethrown like any other failure.
                if (!qwSendData.WriteMessage(GenerateBytes(objBOBPGStruct)))
                    throw new Exception("Request " + strTxnRefNo + " not written to queue " + PGConfigManager.PG_BOB_WRITE_QUEUEPATH);
            }
            catch (Exception e)
            {
                ErrorLog.WriteLog("BOBPGRequest.cs", "SendDataToBOBAndUpdatedinDB", e.ToString());
                // The bare throw rethrows the same exception with its original stack trace after
                // it has been logged.
                throw;
            }
        }
    }
 }
