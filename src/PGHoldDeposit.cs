/*
 * Builds fixed-layout binary deposit-hold messages and writes them to a message queue. The
 * constructor fixes the queue path and the message code for the instance. Add stores each hold in
 * a SortedList keyed by Periodicity. SendDataToOMS then walks that list in ascending key order:
 * GenerateBytes lays each entry's fields out at byte offsets chosen by the message code, and
 * WriteToQueue hands the buffer to the queue writer. Add must run before SendDataToOMS, and the
 * list is never cleared, so a second send repeats every stored hold.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using MSMQHandler;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// One instance serves one queue and one message code, and every message it builds carries that
    /// code in its header.
    /// </summary>
    public class PGHoldDeposit
    {

        OrdrEQueuewriter qwSendData;
        /// <summary>
        /// Holds the last hold copied in by Add, and is overwritten by each entry in turn during
        /// SendDataToOMS.
        /// </summary>
        tagDepositStructHold depositstruct;
        tagMessageHeader messageheader;
        /// <summary>
        /// Keys are Periodicity values, so at most one hold per periodicity is kept.
        /// </summary>
        SortedList slData;
        string strQueuePath;
        short shortMessageCode;

        public PGHoldDeposit(string strpQueuePath, short shortpMessageCode)
        {
            this.messageheader = new tagMessageHeader();
            this.slData = new SortedList();
            this.depositstruct = new tagDepositStructHold();
            this.shortMessageCode = shortpMessageCode;
            // The path must be assigned before the writer is created, because the writer is built
            // from this.strQueuePath; the other order would pass null.
            strQueuePath = strpQueuePath;            
            qwSendData = new OrdrEQueuewriter(this.strQueuePath, MessageFormat.Binary);

        }

        public void Add(tagDepositStructHold pdepositstruct)
        {
            this.depositstruct.DealerId = pdepositstruct.DealerId;
            this.depositstruct.GroupId = pdepositstruct.GroupId.Trim();
            this.depositstruct.CashCollateral = pdepositstruct.CashCollateral;
            this.depositstruct.Periodicity = pdepositstruct.Periodicity;
            this.depositstruct.ManagerId = pdepositstruct.ManagerId;
            this.depositstruct.OperationCode = pdepositstruct.OperationCode;
            this.depositstruct.CashDeposit = pdepositstruct.CashDeposit;
            this.depositstruct.NotionalDeposit = pdepositstruct.NotionalDeposit;
            this.depositstruct.MiscDeposit = pdepositstruct.MiscDeposit;
            this.depositstruct.ManualCollateral = pdepositstruct.ManualCollateral;
            // Replacing a null Reserved with "" before storing the hold keeps
            // Encoding.ASCII.GetBytes in GenerateBytes from receiving null.
            pdepositstruct.Reserved = string.IsNullOrEmpty(pdepositstruct.Reserved) ? "" : pdepositstruct.Reserved;
            this.depositstruct.Reserved = pdepositstruct.Reserved;
            // SortedList.Add throws ArgumentException when a hold with the same Periodicity was
            // already added.
            slData.Add(pdepositstruct.Periodicity, pdepositstruct);

        }

        public void SendDataToOMS()
        {
            // Index order is key order, so holds go out by ascending Periodicity; a throw from
            // WriteToQueue leaves the earlier ones already queued.
            for (int Index = 0; Index < slData.Count; Index++)
            {
                depositstruct = (tagDepositStructHold)slData.GetByIndex(Index);
                WriteToQueue(GenerateBytes(depositstruct));
            }

        }


        private byte[] GenerateBytes(tagDepositStructHold pdepositstruct)
        {
            // Whole seconds elapsed since the code's fixed epoch, measured in local time; a moment
            // exactly one day after the epoch gives 86400. The value is sent as an 8-byte long.
            TimeSpan ts = DateTime.Now.Subtract(new DateTime(1980, 1, 1));
            long longTimeStamp = (long)ts.TotalSeconds;            
            ////////---- Message header---------
            byte[] bapMessageSource = Encoding.ASCII.GetBytes(pdepositstruct.ManagerId);
            // BitConverter writes in the machine's byte order, which is usually little-endian, for
            // every numeric field.
            byte[] bapTimeStamp = BitConverter.GetBytes(longTimeStamp);
            byte[] bapMessageCode = BitConverter.GetBytes(this.shortMessageCode);

            ////////---- DepositStruct-------------
            byte[] bapDealerId = Encoding.ASCII.GetBytes(pdepositstruct.DealerId);
            byte[] bapBranchId = Encoding.ASCII.GetBytes(pdepositstruct.GroupId.Trim());
            // Amounts go through Convert.ToInt32, so each occupies 4 bytes; a value outside the
            // int range throws OverflowException.
            byte[] bapCash = BitConverter.GetBytes(Convert.ToInt32(pdepositstruct.CashCollateral));
            /////////////////////////////////// Manager Version Validation ///////////////////////////
            byte[] bapPeriodicity;
            // Manager versions in the 10x-plus list get Periodicity in the width of its own type;
            // all other versions get a 4-byte int.
            if (GenericBL.GenericConfigManager.MANAGER_VERSION_10XPLUS_LIST.ContainsKey(pdepositstruct.ManagerVersion))
                bapPeriodicity = BitConverter.GetBytes(pdepositstruct.Periodicity);
            else
                bapPeriodicity = BitConverter.GetBytes(Convert.ToInt32(pdepositstruct.Periodicity));
            /////////////////////////////////// Manager Version Validation ///////////////////////////
            byte[] bapTransactionId = Encoding.ASCII.GetBytes(pdepositstruct.TransactionId);
            byte[] bapRequestStatusFlag = Encoding.ASCII.GetBytes(pdepositstruct.RequestStatusFlag);

            //////////// PART 2 ////////////
            byte[] bapOperationCode = BitConverter.GetBytes(pdepositstruct.OperationCode);
            byte[] bapCashDeposit = BitConverter.GetBytes(Convert.ToInt32(pdepositstruct.CashDeposit));
            byte[] bapNotionalDeposit = BitConverter.GetBytes(Convert.ToInt32(pdepositstruct.NotionalDeposit));
            byte[] bapMiscDeposit = BitConverter.GetBytes(Convert.ToInt32(pdepositstruct.MiscDeposit));
            byte[] bapManualDeposit = BitConverter.GetBytes(Convert.ToInt32(pdepositstruct.ManualCollateral));
            byte[] bapReserved = Encoding.ASCII.GetBytes(pdepositstruct.Reserved);
            byte[] bapData = null;
            // Any other message code leaves bapData null, which the queue does not take, so
            // WriteToQueue throws.
            if (this.shortMessageCode == (short)PGMessageCodeHold.PAYMENT_UPDATE)
            {
                // The PAYMENT_UPDATE layout is 150 bytes: manager id from 0, timestamp at 50, code
                // at 57, dealer id at 76 and branch id at 92 (16 bytes each), cash at 108–111,
                // periodicity at 112, transaction id at 120–139 (20 bytes), and status flag at
                // 140–149. Bytes that are not written stay zero.
                bapData = new byte[150];
                // Strings are neither padded nor length-checked. A value longer than its slot puts
                // its extra bytes in the following slot unless a later copy writes over them, and
                // one that runs past the buffer end throws ArgumentException.
                Buffer.BlockCopy(bapMessageSource, 0, bapData, 0, bapMessageSource.Length);
                Buffer.BlockCopy(bapTimeStamp, 0, bapData, 50, bapTimeStamp.Length);
                Buffer.BlockCopy(bapMessageCode, 0, bapData, 57, bapMessageCode.Length);
                Buffer.BlockCopy(bapDealerId, 0, bapData, 76, bapDealerId.Length);
                Buffer.BlockCopy(bapBranchId, 0, bapData, 92, bapBranchId.Length);
                Buffer.BlockCopy(bapCash, 0, bapData, 108, bapCash.Length);
                Buffer.BlockCopy(bapPeriodicity, 0, bapData, 112, bapPeriodicity.Length);
                Buffer.BlockCopy(bapTransactionId, 0, bapData, 120, bapTransactionId.Length);
                Buffer.BlockCopy(bapRequestStatusFlag, 0, bapData, 140, bapRequestStatusFlag.Length);
            }
            else if (this.shortMessageCode.ToString() == "13015")
            {
                // The layout for code 13015 is 326 bytes. The header is as above, then operation
                // code at 108, collateral cash at 110, cash deposit at 114, notional at 118, misc
                // at 122 and manual at 126 (4 bytes each), periodicity at 130, transaction id at
                // 138–187 (50 bytes), reserved at 188–315 (128 bytes), and status flag at 316–325.
                bapData = new byte[326];
                Buffer.BlockCopy(bapMessageSource, 0, bapData, 0, bapMessageSource.Length);
                Buffer.BlockCopy(bapTimeStamp, 0, bapData, 50, bapTimeStamp.Length);
                Buffer.BlockCopy(bapMessageCode, 0, bapData, 57, bapMessageCode.Length);
                Buffer.BlockCopy(bapDealerId, 0, bapData, 76, bapDealerId.Length);
                Buffer.BlockCopy(bapBranchId, 0, bapData, 92, bapBranchId.Length);
                Buffer.BlockCopy(bapOperationCode, 0, bapData, 108, bapOperationCode.Length);
                Buffer.BlockCopy(bapCash, 0, bapData, 110, bapCash.Length);
                Buffer.BlockCopy(bapCashDeposit, 0, bapData, 114, bapCashDeposit.Length);
                Buffer.BlockCopy(bapNotionalDeposit, 0, bapData, 118, bapNotionalDeposit.Length);
                Buffer.BlockCopy(bapMiscDeposit, 0, bapData, 122, bapMiscDeposit.Length);
                Buffer.BlockCopy(bapManualDeposit, 0, bapData, 126, bapManualDeposit.Length);
                Buffer.BlockCopy(bapPeriodicity, 0, bapData, 130, bapPeriodicity.Length);
                Buffer.BlockCopy(bapTransactionId, 0, bapData, 138, bapTransactionId.Length);
                Buffer.BlockCopy(bapReserved, 0, bapData, 188, bapReserved.Length);
                Buffer.BlockCopy(bapRequestStatusFlag, 0, bapData, 316, bapRequestStatusFlag.Length);
            }

            return bapData;
        }

        private void WriteToQueue(byte[] bapData)
        {
            // The writer answers false when the queue did not take the message.
            bool bWritten = false;
            try
            {
                // An exception from WriteMessage is caught here and leaves bWritten false. It
                // therefore reaches the caller only as the Exception below, without its original
                // details.
                bWritten = qwSendData.WriteMessage(bapData);
            }
            catch (Exception)
            {

            }
            // A message the queue did not take throws, so SendDataToOMS stops there and its
            // caller learns that the hold was not sent.
            if (!bWritten)
                throw new Exception("Deposit hold message not written to queue " + strQueuePath);
        }

    }

}
