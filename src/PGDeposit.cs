/*
 * Turns deposit records into fixed-layout binary messages and writes them to a message queue.
 * Callers Add deposits, which are held in a SortedList keyed by periodicity, then call
 * SendDataToOMS. It walks them in ascending periodicity order, builds each message with
 * GenerateBytes and hands it to WriteToQueue. Message length and field offsets depend on whether
 * the record's manager version is in GenericConfigManager's integrated or 10x-plus version lists.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Data;
using MSMQHandler;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// One deposit as given by the caller; its string fields are written into the message as ASCII
    /// bytes.
    /// </summary>
    public struct tagDepositStruct
    {
        public string DealerId { get; set; }
        public string GroupId { get; set; }
        public long CashCollateral { get; set; }
        public long Periodicity { get; set; }
        public string ManagerId { get; set; }
        public string TransactionId { get; set; }
        public string RequestStatusFlag { get; set; }
        public string ManagerVersion { get; set; }
    }

    public class PGDeposit
    {
        /// <summary>
        /// Holds the record being encoded; SendDataToOMS overwrites it with each queued record in
        /// turn.
        /// </summary>
        tagDepositStruct gDepositStruct;
        tagMessageHeader gMessageHeader;

        SortedList slData;
        string strQueuePath;        
        short shortMessageCode;
        OrdrEQueuewriter objQwSendData;

        /// <summary>
        /// The queue writer is created once here for the given path and reused for every message;
        /// shortpMessageCode becomes the operation code written into each message.
        /// </summary>
        public PGDeposit(string strpQueuePath,
                         short shortpMessageCode)
        {
            gMessageHeader = new tagMessageHeader();
            slData = new SortedList();
            gDepositStruct = new tagDepositStruct();
            
            shortMessageCode = shortpMessageCode;
            strQueuePath = strpQueuePath;

            objQwSendData = new OrdrEQueuewriter(strQueuePath, MessageFormat.GPB);
        }

        public void Add(tagDepositStruct pdepositstruct)
        {
            gDepositStruct.DealerId = pdepositstruct.DealerId;
            gDepositStruct.GroupId = pdepositstruct.GroupId.Trim();
            gDepositStruct.CashCollateral = pdepositstruct.CashCollateral;
            gDepositStruct.Periodicity = pdepositstruct.Periodicity;
            gDepositStruct.ManagerId = pdepositstruct.ManagerId;
            gDepositStruct.ManagerVersion = pdepositstruct.ManagerVersion;
            // Keyed by Periodicity, so a second deposit with the same periodicity makes
            // SortedList.Add throw ArgumentException; a null GroupId throws NullReferenceException
            // at the Trim above.
            slData.Add(pdepositstruct.Periodicity, pdepositstruct);
        }

        public void SendDataToOMS()
        {
            // Sending stops at the first record whose write fails, because WriteToQueue throws;
            // records before it are already queued.
            for (int cnt = 0; cnt < slData.Count; cnt++)
            {
                gDepositStruct = (tagDepositStruct)slData.GetByIndex(cnt);
                this.WriteToQueue(this.GenerateBytes(gDepositStruct));
            }
        }

        #region Generate Bytes
        private byte[] GenerateBytes(tagDepositStruct pdepositstruct)
        {
            byte[] aByteUserId;
            byte[] aByteLastActTime;
            byte[] aByteOpCode;
            byte[] aByteDealingAcc;
            byte[] aByteGroupId;
            byte[] aByteCashColl;
            byte[] aBytePeriodicity;
            byte[] aByteTxnId;
            byte[] aByteReqStatus;
                     
            byte[] aByteMsg;

            // The timestamp is the whole number of local-time seconds since 1 January 1980.
            TimeSpan ts = DateTime.Now.Subtract(new DateTime(1980, 1, 1));
            long lngCurPureTime = (long)ts.TotalSeconds;

            aByteUserId = System.Text.Encoding.ASCII.GetBytes(pdepositstruct.ManagerId);
            aByteLastActTime = BitConverter.GetBytes(lngCurPureTime);
            aByteOpCode = BitConverter.GetBytes(shortMessageCode);
            aByteDealingAcc = System.Text.Encoding.ASCII.GetBytes(pdepositstruct.DealerId);
            aByteGroupId = System.Text.Encoding.ASCII.GetBytes(pdepositstruct.GroupId.Trim());
            // CashCollateral is narrowed to a 4-byte int, so a value outside the Int32 range
            // throws OverflowException.
            aByteCashColl = BitConverter.GetBytes(Convert.ToInt32(pdepositstruct.CashCollateral));
            // 10x-plus versions get an 8-byte periodicity. Other versions get a 4-byte one, and
            // Convert.ToInt32 throws if the value does not fit.
            if (GenericConfigManager.MANAGER_VERSION_10XPLUS_LIST.ContainsKey(pdepositstruct.ManagerVersion))
                aBytePeriodicity = BitConverter.GetBytes(pdepositstruct.Periodicity);
            else
                aBytePeriodicity = BitConverter.GetBytes(Convert.ToInt32(pdepositstruct.Periodicity));
            aByteTxnId = System.Text.Encoding.ASCII.GetBytes(pdepositstruct.TransactionId);
            aByteReqStatus = System.Text.Encoding.ASCII.GetBytes(pdepositstruct.RequestStatusFlag);

            int iIntegratedPad = 0;
            if (GenericConfigManager.MANAGER_VERSION_INTEGRATED_10X_LIST.ContainsKey(pdepositstruct.ManagerVersion))
                iIntegratedPad = 2;
            int iPeriodicityPad = 0;
            if (GenericConfigManager.MANAGER_VERSION_10XPLUS_LIST.ContainsKey(pdepositstruct.ManagerVersion))
                iPeriodicityPad = 4;
            // The base length of 144 grows by 2 for an integrated version and by 4 for a 10x-plus
            // version. With both, the message is 150 bytes: dealer id at 76, group id at 92, cash
            // collateral at 108, periodicity at 112 through 119, transaction id at 120 and status
            // at 140.
            aByteMsg = new byte[144 + iIntegratedPad + iPeriodicityPad];

            // Bytes not covered by a field stay zero; BitConverter writes the numbers in the
            // machine's byte order.
            Buffer.BlockCopy(aByteUserId, 0, aByteMsg, 0, aByteUserId.Length);
            Buffer.BlockCopy(aByteLastActTime, 0, aByteMsg, 50, aByteLastActTime.Length);
            Buffer.BlockCopy(aByteOpCode, 0, aByteMsg, 57, aByteOpCode.Length);
            Buffer.BlockCopy(aByteDealingAcc, 0, aByteMsg, 74 + iIntegratedPad, aByteDealingAcc.Length);
            Buffer.BlockCopy(aByteGroupId, 0, aByteMsg, 90 + iIntegratedPad, aByteGroupId.Length);
            Buffer.BlockCopy(aByteCashColl, 0, aByteMsg, 106 + iIntegratedPad, aByteCashColl.Length);
            Buffer.BlockCopy(aBytePeriodicity, 0, aByteMsg, 110 + iIntegratedPad, aBytePeriodicity.Length);
            // The transaction id and status also move by 4 because the periodicity field is wider.
            // Both come from the caller's struct, which Add keeps as it was given.
            Buffer.BlockCopy(aByteTxnId, 0, aByteMsg, 114 + iIntegratedPad + iPeriodicityPad, aByteTxnId.Length);
            Buffer.BlockCopy(aByteReqStatus, 0, aByteMsg, 134 + iIntegratedPad + iPeriodicityPad, aByteReqStatus.Length);

            return aByteMsg;
        }
        #endregion Generate Bytes

        #region Write to OMS Queue
        private void WriteToQueue(byte[] bapData)
        {
            bool bWritten = false;
            // An exception from the writer is swallowed and treated the same as a false result.
            try
            {
                // The writer answers false when the queue did not take the message.
                bWritten = objQwSendData.WriteMessage(bapData);
            }
            catch (Exception)
            {
            }
            // A message the queue did not take throws, so SendDataToOMS stops there and its
            // caller learns that the deposit was not sent.
            if (!bWritten)
                throw new Exception("Deposit message not written to queue " + strQueuePath);
        }
        #endregion Write to OMS Queue
    }


    /// <summary>
    /// Carries the deposit fields plus an operation code, separate cash, notional, miscellaneous
    /// and manual amounts, and a reserved string.
    /// </summary>
    public struct tagDepositStructHold
    {
        public string DealerId { get; set; }
        public string GroupId { get; set; }
        public long CashCollateral { get; set; }
        public long Periodicity { get; set; }
        public string ManagerId { get; set; }
        public string TransactionId { get; set; }
        public string RequestStatusFlag { get; set; }
        public string ManagerVersion { get; set; }
        public short OperationCode { get; set; }

        public long CashDeposit { get; set; }
        public long NotionalDeposit { get; set; }
        public long MiscDeposit { get; set; }
        public long ManualCollateral { get; set; }
        public string Reserved { get; set; }
    }
}
