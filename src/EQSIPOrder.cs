/*
 * Packs order records into one fixed-layout binary message and hands it to a queue writer. A
 * caller fills EQSIPtagDepositStruct values and passes each one to EQSIPOrder.Add, which keeps a
 * copy keyed by TransactionId in a SortedList. The caller then calls SendDataToOMS. That call
 * builds a 78-byte header followed by one 201-byte block per stored record, in key order, and
 * passes the whole array to the OrdrEQueuewriter created in the constructor. The header's manager
 * id comes from the record added last. EQSIPScrip and EQSIPFundHoldScrip carry only settable
 * properties and take no part in this path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MSMQHandler;
using System.Collections;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// Value type for one order row, so assignment and parameter passing copy it. Add therefore
    /// stores its own boxed copy, and later edits to the caller's variable do not reach slData. In
    /// a new instance every string field is null. Each string the record serializer reads must be
    /// set before sending, because ASCII.GetBytes throws ArgumentNullException on null.
    /// </summary>
    public struct EQSIPtagDepositStruct
    {

        #region Member Variables

        private string managerid;
        private string requeststatusflag;
        private string managerversion;
        private int market_segmentid;
        private string instrumentname;
        private string symbol;
        private string series;
        private string expirydate;
        private string strikeprice;
        private string opttype;
        /// <summary>
        /// Serialized as a 4-byte integer at record offset 20.
        /// </summary>
        private int producttype;
        /// <summary>
        /// Stored as text but serialized through Convert.ToInt16, so it must hold a whole number
        /// such as "1". Other text throws FormatException, and values beyond Int16 throw
        /// OverflowException. The same holds for ordertype and validity.
        /// </summary>
        private string buysell;
        private string ordertype;
        /// <summary>
        /// Widened to an 8-byte Int64 when serialized at record offset 28.
        /// </summary>
        private int totalquantity;
        /// <summary>
        /// Serialized as a whole-number Int64 at record offset 32; the rounding is shown where the
        /// record is built.
        /// </summary>
        private decimal price;
        private int disclosedquantity;
        private decimal triggerprice;
        private string validity;
        private int days;
        /// <summary>
        /// The record serializer writes zero in the col slot and does not read this field.
        /// </summary>
        private int col;
        private string userremarks;
        private string participantcode;
        private string clientid;
        private string groupid;
        /// <summary>
        /// Key under which Add stores the record, so it must be non-null and distinct within one
        /// EQSIPOrder.
        /// </summary>
        private string transactionid;
        private string account_Code;
        private string errorcode;
        private string errorstring;
        private string reserved;

        #endregion

        /// <summary>
        /// Not part of the 201-byte record. Add copies it into the struct that feeds the batch
        /// header, where it fills the bytes from offset 0 up to the sequence at 50.
        /// </summary>
        public String ManagerId
        {
            get
            {
                return managerid;
            }
            set
            {
                managerid = value;
            }
        }

        public String RequestStatusFlag
        {
            get
            {
                return requeststatusflag;
            }
            set
            {
                requeststatusflag = value;
            }
        }

        public String ManagerVersion
        {
            get
            {
                return managerversion;
            }
            set
            {
                managerversion = value;
            }
        }

        public Int32 MarketSegmentId
        {
            get
            {
                return market_segmentid;
            }
            set
            {
                market_segmentid = value;
            }
        }

        public String InstrumentName
        {
            get
            {
                return instrumentname;
            }
            set
            {
                instrumentname = value;
            }
        }

        /// <summary>
        /// Serialized as ASCII from record offset 4 up to the series slot at 17, a room of 13
        /// bytes. Shorter text leaves zero bytes behind it.
        /// </summary>
        public String Symbol
        {
            get
            {
                return symbol;
            }
            set
            {
                symbol = value;
            }
        }

        /// <summary>
        /// Serialized from record offset 17 up to the product type at 20, a room of 3 bytes.
        /// </summary>
        public String Series
        {
            get 
            {
                return series;
            }
            set
            {
                series = value;
            }
        }

        public String Expirydate
        {
            get
            {
                return expirydate;
            }
            set
            {
                expirydate = value;
            }
        }

        public String Strikeprice
        {
            get
            {
                return strikeprice;
            }
            set
            {
                strikeprice = value;
            }
        }

        public String OptType
        {
            get
            {
                return opttype;
            }
            set
            {
                opttype = value;
            }
        }

        public int ProductType 
        {
            get
            {
                return producttype;
            }
            set
            {
                producttype = value;
            }
        }

        public String BuySell
        {
            get
            {
                return buysell;
            }
            set
            {
                buysell = value;
            }
        }

        public String OrderType
        {
            get
            {
                return ordertype;
            }
            set
            {
                ordertype = value;
            }
        }

        public int TotalQuantity
        {
            get
            {
                return totalquantity;
            }
            set
            {
                totalquantity = value;
            }
        }

        public decimal Price
        {
            get
            {
                return price;
            }
            set
            {
                price = value;
            }
        }

        public int DisclosedQuantity
        {
            get
            {
                return disclosedquantity;
            }
            set
            {
                disclosedquantity = value;
            }
        }

        public decimal TriggerPrice
        {
            get
            {
                return triggerprice;
            }
            set
            {
                triggerprice = value;
            }
        }

        public String Validity
        {
            get
            {
                return validity;
            }
            set
            {
                validity = value;
            }
        }

        public int Days
        {
            get
            {
                return days;
            }
            set
            {
                days = value;
            }
        }

        public int COL
        {
            get
            {
                return col;
            }
            set
            {
                col = value;
            }
        }

        /// <summary>
        /// Serialized from record offset 40 up to the participant code at 67, a room of 27 bytes.
        /// </summary>
        public String UserRemarks
        {
            get
            {
                return userremarks;
            }
            set
            {
                userremarks = value;
            }
        }

        /// <summary>
        /// Room of 12 bytes, from record offset 67 to 79.
        /// </summary>
        public String ParticipantCode
        {
            get
            {
                return participantcode;
            }
            set
            {
                participantcode = value;
            }
        }

        /// <summary>
        /// Room of 16 bytes, from record offset 79 to 95.
        /// </summary>
        public String ClientId
        {
            get
            {
                return clientid;
            }
            set
            {
                clientid = value;
            }
        }

        /// <summary>
        /// Room of 16 bytes, from record offset 95 to 111.
        /// </summary>
        public String GroupId
        {
            get
            {
                return groupid;
            }
            set
            {
                groupid = value;
            }
        }

        /// <summary>
        /// Room of 50 bytes, from record offset 111 to 161. The same value is also the SortedList
        /// key.
        /// </summary>
        public String TransactionId
        {
            get 
            {
                return transactionid;
            }
            set
            {
                transactionid = value;
            }
                
        }

        /// <summary>
        /// Room of 13 bytes, from record offset 161 to 174.
        /// </summary>
        public String cAccountCode
        {
            get 
            {
                return account_Code;
            }
            set
            {
                account_Code = value;
            }
        }

        /// <summary>
        /// Room of 2 bytes, from record offset 174 to 176.
        /// </summary>
        public String ErrorCode
        {
            get
            {
                return errorcode;
            }
            set
            {
                errorcode = value;
            }
        }

        public String ErrorString
        {
            get
            {
                return errorstring;
            }
            set
            {
                errorstring = value;
            }
        }

        /// <summary>
        /// Last field of the record, from offset 176 to the end at 201, a room of 25 bytes. Longer
        /// text makes Buffer.BlockCopy throw ArgumentException because it would run past the array.
        /// </summary>
        public String cReserved
        {
            get 
            {
                return reserved;
            }
            set 
            {
                reserved = value;
            }
        }
    }

    /// <summary>
    /// Carries only the manager id for the batch header. EQSIPOrder keeps one instance and
    /// overwrites its ManagerId on every Add.
    /// </summary>
    public struct EQSIPtagMultiorderstruct
    {
        #region Members Variables

        private String strmanagerid;

        #endregion
        public string ManagerId
        {
            get
            {
                return strmanagerid;
            }
            set
            {
                strmanagerid = value;
            }
        }
    }


    /// <summary>
    /// Accumulates records for one queue path and message code and sends them as one message.
    /// Because slData is never emptied here, a second SendDataToOMS on the same instance includes
    /// every record added before the first.
    /// </summary>
    public class EQSIPOrder
    {

        /// <summary>
        /// Scratch value. Add writes into it field by field, and the header builder reloads it from
        /// slData for each record, so after any call it holds whichever record was handled last.
        /// </summary>
        private EQSIPtagDepositStruct depositstruct;
        private EQSIPtagMultiorderstruct Multiorderdstruct;
        private EQSIPtagMessageHeader messageheader;
        /// <summary>
        /// SortedList keyed by TransactionId. The batch is serialized in the list's key order, not
        /// in the order of the Add calls.
        /// </summary>
        private SortedList slData;
        private string strQueuePath;
        /// <summary>
        /// Written as 2 bytes at header offset 57 in every batch this instance sends.
        /// </summary>
        private Int16 shortMessageCode;
        /// <summary>
        /// Created once in the constructor and reused for every send.
        /// </summary>
        private OrdrEQueuewriter qwSendData;

        /// <summary>
        /// Stores the path and message code and opens the writer with MessageFormat.FormatName. The
        /// @ before strQueuePath only marks a verbatim identifier and leaves the value unchanged.
        /// </summary>
        public EQSIPOrder(string strpQueuePath, Int16 shortpMessageCode)
        {
            messageheader = new EQSIPtagMessageHeader();
            slData = new SortedList();
            depositstruct = new EQSIPtagDepositStruct();
            Multiorderdstruct = new EQSIPtagMultiorderstruct();

            this.shortMessageCode = shortpMessageCode;
            this.strQueuePath = strpQueuePath;
            qwSendData = new OrdrEQueuewriter(@strQueuePath, MessageFormat.FormatName);
        }

        /// <summary>
        /// Copies the record into slData under its TransactionId. SortedList.Add throws
        /// ArgumentException for an id already present and ArgumentNullException for a null id. The
        /// field copies into depositstruct do not reach the message, because the header builder
        /// reloads depositstruct from slData.
        /// </summary>
        public void Add(EQSIPtagDepositStruct pdepositstruct)
        {
            // With records from several managers, the last Add decides which manager id the header
            // carries.
            Multiorderdstruct.ManagerId = pdepositstruct.ManagerId;
            depositstruct.ManagerId = pdepositstruct.ManagerId;
            depositstruct.ManagerVersion = pdepositstruct.ManagerVersion;
            depositstruct.MarketSegmentId = pdepositstruct.MarketSegmentId;
            depositstruct.Symbol = pdepositstruct.Symbol;
            depositstruct.Series = pdepositstruct.Series;
            depositstruct.ProductType = pdepositstruct.ProductType;
            depositstruct.BuySell = pdepositstruct.BuySell;
            depositstruct.OrderType = pdepositstruct.OrderType;
            depositstruct.TotalQuantity = pdepositstruct.TotalQuantity;
            depositstruct.Price = pdepositstruct.Price;
            depositstruct.Validity = pdepositstruct.Validity;
            depositstruct.COL = pdepositstruct.COL;
            depositstruct.UserRemarks = pdepositstruct.UserRemarks;
            depositstruct.ParticipantCode = pdepositstruct.ParticipantCode;
            depositstruct.ClientId = pdepositstruct.ClientId;
            depositstruct.GroupId = pdepositstruct.GroupId;
            depositstruct.TransactionId = pdepositstruct.TransactionId;
            depositstruct.cAccountCode = pdepositstruct.cAccountCode;
            depositstruct.ErrorCode = pdepositstruct.ErrorCode;
            depositstruct.cReserved = pdepositstruct.cReserved;
            slData.Add(pdepositstruct.TransactionId, pdepositstruct);
        }

        /// <summary>
        /// Builds the whole batch and writes it as a single queue message. Added records stay in
        /// slData after the send. Returns false when the queue did not take the message.
        /// </summary>
        public bool SendDataToOMS()
        {
            // GenerateBytes runs outside WriteToQueue's try block, so these throw from this call
            // rather than returning false: a null string, non-numeric BuySell, OrderType or
            // Validity, an oversized field, or too many records.
            return WriteToQueue(GenerateBytes(Multiorderdstruct));
        }

        /// <summary>
        /// Lays out the 78-byte header, then appends each stored record's 201-byte block. Header
        /// offsets are: manager id at 0, sequence at 50, message code at 57, a zero Int16 at 59,
        /// message length at 70, a zero Int32 at 72 and record count at 76.
        /// </summary>
        private byte[] GenerateBytes(EQSIPtagMultiorderstruct pMultiorderstruct)
        {
            byte[] bytesMessageLength, bytesSequence, bytesResponseQueue, bytesMessageCode, bytesMessageRecordCount, bytestrev, bytesManagerId, bytesMultiorderFiller, bytesRMSResponseQueue;
            // Whole seconds elapsed between the fixed epoch and local DateTime.Now. The cast drops
            // the fraction, and the result becomes the header sequence value.
            TimeSpan t = DateTime.Now.Subtract(new DateTime(1980, 1, 1));
            Int64 tim = (Int64)t.TotalSeconds;
            Int32 nRecordCount = this.slData.Count;
            Int32 nRecordLength = 201;
            Int32 nHeaderLength = 78;
            // Example: 2 records give 201*2+78 = 480 bytes. The length is also packed as an Int16,
            // and Convert.ToInt16 throws OverflowException once it passes 32767. That first
            // happens at 163 records (201*163+78 = 32841).
            Int32 nMsgLength = nRecordLength * Convert.ToInt16(nRecordCount) + nHeaderLength;
            #region headerbytegeneration
            // Copied at its own ASCII length into the bytes before the sequence at 50. A null
            // ManagerId throws ArgumentNullException, and characters outside ASCII become '?'.
            bytesManagerId = System.Text.Encoding.ASCII.GetBytes(pMultiorderstruct.ManagerId);
            // BitConverter uses the machine's byte order for this and every other number in the
            // message, which is little-endian on x86 and x64.
            bytesSequence = BitConverter.GetBytes(tim);
            bytesMessageCode = BitConverter.GetBytes(shortMessageCode);
            bytesMessageRecordCount = BitConverter.GetBytes(Convert.ToInt16(nRecordCount));
            bytestrev = BitConverter.GetBytes(Convert.ToInt32(0));
            bytesResponseQueue = System.Text.Encoding.ASCII.GetBytes(string.Empty);
            bytesMultiorderFiller = BitConverter.GetBytes(Convert.ToInt16(0));
            bytesRMSResponseQueue = System.Text.Encoding.ASCII.GetBytes(string.Empty);
            bytesMessageLength = BitConverter.GetBytes(Convert.ToInt16(nMsgLength));
            #endregion
            byte[] bapData = null;
            // A new array is zero-filled, so text shorter than its slot and any slot no copy
            // touches stay zero. Nothing pads or truncates strings.
            bapData = new Byte[nMsgLength];
            Buffer.BlockCopy(bytesManagerId, 0, bapData, 0, bytesManagerId.Length);
            Buffer.BlockCopy(bytesSequence, 0, bapData, 50, bytesSequence.Length);
            Buffer.BlockCopy(bytesResponseQueue, 0, bapData, 54, bytesResponseQueue.Length);
            Buffer.BlockCopy(bytesMessageCode, 0, bapData, 57, bytesMessageCode.Length);
            Buffer.BlockCopy(bytesMultiorderFiller, 0, bapData, 59, bytesMultiorderFiller.Length);
            Buffer.BlockCopy(bytesRMSResponseQueue, 0, bapData, 61, bytesRMSResponseQueue.Length);
            Buffer.BlockCopy(bytesMessageLength, 0, bapData, 70, bytesMessageLength.Length);
            Buffer.BlockCopy(bytestrev, 0, bapData, 72, bytestrev.Length);
            Buffer.BlockCopy(bytesMessageRecordCount, 0, bapData, 76, bytesMessageRecordCount.Length);


            // Index order in a SortedList is key order. nHeaderLength is reused as the running
            // write offset, so each block starts right after the previous one. With two records
            // the blocks start at 78 and 279 and end at 480. With no records only the header is
            // built.
            for (int i = 0; i < nRecordCount; i++)
            {
                // Unboxes a copy into the depositstruct field, replacing whatever Add left there.
                depositstruct = (EQSIPtagDepositStruct)slData.GetByIndex(i);
                byte[] bytes_data = GenerateBytes(depositstruct);
                Buffer.BlockCopy(bytes_data, 0, bapData, nHeaderLength, bytes_data.Length);
                nHeaderLength = nHeaderLength + nRecordLength;
            }
            return bapData;
        }

        /// <summary>
        /// Builds one record in a fresh 201-byte array at fixed offsets. Of the struct's fields,
        /// these twelve are not written: ManagerId, RequestStatusFlag, ManagerVersion,
        /// InstrumentName, Expirydate, Strikeprice, OptType, DisclosedQuantity, TriggerPrice, Days,
        /// COL and ErrorString.
        /// </summary>
        private byte[] GenerateBytes(EQSIPtagDepositStruct pdepositstruct)
        {

            byte[] bytesMarketSegmentId, bytesSymbol, bytesSeries, bytesProductType, bytesBuySell;
            byte[] bytesOrderType, bytesTotalQuantity, bytesPrice, bytesValidity, bytesCol;
            byte[] bytesUserRemark, bytesParticipantCode, bytesClientId, bytesGroupId;
            byte[] bytesTransactionId, bytescAccountCode, bytesErrorCode, bytesReserved;
            #region bytesconversion
            bytesMarketSegmentId = BitConverter.GetBytes(pdepositstruct.MarketSegmentId);
            bytesSymbol = System.Text.Encoding.ASCII.GetBytes(pdepositstruct.Symbol);
            bytesSeries = System.Text.Encoding.ASCII.GetBytes(pdepositstruct.Series);
            bytesProductType = BitConverter.GetBytes(pdepositstruct.ProductType);
            // Example: "1" parses to 1 and becomes the bytes 01 00 on a little-endian machine. A
            // null string gives 0 rather than an exception, since Convert.ToInt16 maps null to
            // zero.
            bytesBuySell = BitConverter.GetBytes(Convert.ToInt16(pdepositstruct.BuySell));
            bytesOrderType = BitConverter.GetBytes(Convert.ToInt16(pdepositstruct.OrderType));
            bytesTotalQuantity = BitConverter.GetBytes(Convert.ToInt64(pdepositstruct.TotalQuantity));
            // Convert.ToInt64 rounds a decimal to the nearest whole number with ties to even, so
            // 100.5 becomes 100 and 101.5 becomes 102. No scaling is applied before that.
            bytesPrice = BitConverter.GetBytes(Convert.ToInt64(pdepositstruct.Price));
            bytesValidity = BitConverter.GetBytes(Convert.ToInt16(pdepositstruct.Validity));
            // Zero regardless of the struct's COL value.
            bytesCol = BitConverter.GetBytes(Convert.ToInt16(0));
            // Each of these ASCII conversions throws ArgumentNullException when its field is null.
            bytesUserRemark = System.Text.Encoding.ASCII.GetBytes(pdepositstruct.UserRemarks);
            bytesParticipantCode = System.Text.Encoding.ASCII.GetBytes(pdepositstruct.ParticipantCode);
            bytesClientId = System.Text.Encoding.ASCII.GetBytes(pdepositstruct.ClientId);
            bytesGroupId = System.Text.Encoding.ASCII.GetBytes(pdepositstruct.GroupId);
            bytesTransactionId = System.Text.Encoding.ASCII.GetBytes(pdepositstruct.TransactionId);
            bytescAccountCode = System.Text.Encoding.ASCII.GetBytes(pdepositstruct.cAccountCode);
            bytesErrorCode = System.Text.Encoding.ASCII.GetBytes(pdepositstruct.ErrorCode);
            bytesReserved = System.Text.Encoding.ASCII.GetBytes(pdepositstruct.cReserved);
            #endregion
            byte[] dataBytes = null;
            // Must stay equal to nRecordLength in the header builder, which sizes the message and
            // steps the write offset by that amount.
            dataBytes = new Byte[201];
            Buffer.BlockCopy(bytesMarketSegmentId, 0, dataBytes, 0, bytesMarketSegmentId.Length);
            Buffer.BlockCopy(bytesSymbol, 0, dataBytes, 4, bytesSymbol.Length);
            Buffer.BlockCopy(bytesSeries, 0, dataBytes, 17, bytesSeries.Length);
            Buffer.BlockCopy(bytesProductType, 0, dataBytes, 20, bytesProductType.Length);
            Buffer.BlockCopy(bytesBuySell, 0, dataBytes, 24, bytesBuySell.Length);
            Buffer.BlockCopy(bytesOrderType, 0, dataBytes, 26, bytesOrderType.Length);
            Buffer.BlockCopy(bytesTotalQuantity, 0, dataBytes, 28, bytesTotalQuantity.Length);
            Buffer.BlockCopy(bytesPrice, 0, dataBytes, 32, bytesPrice.Length);
            Buffer.BlockCopy(bytesValidity, 0, dataBytes, 36, bytesValidity.Length);
            Buffer.BlockCopy(bytesCol, 0, dataBytes, 38, bytesCol.Length);
            // Each string is copied at its actual ASCII length with no padding. A string that
            // would run past the end of the 201-byte array makes Buffer.BlockCopy throw
            // ArgumentException.
            Buffer.BlockCopy(bytesUserRemark, 0, dataBytes, 40, bytesUserRemark.Length);
            Buffer.BlockCopy(bytesParticipantCode, 0, dataBytes, 67, bytesParticipantCode.Length);
            Buffer.BlockCopy(bytesClientId, 0, dataBytes, 79, bytesClientId.Length);
            Buffer.BlockCopy(bytesGroupId, 0, dataBytes, 95, bytesGroupId.Length);
            Buffer.BlockCopy(bytesTransactionId, 0, dataBytes, 111, bytesTransactionId.Length);
            Buffer.BlockCopy(bytescAccountCode, 0, dataBytes, 161, bytescAccountCode.Length);
            Buffer.BlockCopy(bytesErrorCode, 0, dataBytes, 174, bytesErrorCode.Length);
            Buffer.BlockCopy(bytesReserved, 0, dataBytes, 176, bytesReserved.Length);
            return dataBytes;
        }

        /// <summary>
        /// Any exception from WriteMessage, of any kind, becomes false with no detail kept.
        /// Otherwise the writer's own result is returned.
        /// </summary>
        private bool WriteToQueue(byte[] bapData)
        {
            try
            {
                return qwSendData.WriteMessage(bapData);
            }
            catch (Exception)
            {
                return false;
            }
        }

    }

    #region SIP Models
    /// <summary>
    /// Holds one scrip's settings and its order and trade values as settable properties, with no
    /// logic linking them. Members backed by explicit fields start at 0, Remarks starts at
    /// string.Empty and the flags start at false. Auto-properties keep their type defaults, so
    /// their strings start null.
    /// </summary>
    public class EQSIPScrip
    {
        public String SIPId { get; set; }
        public int WAUserId { get; set; }
        public String ClientId { get; set; }
        public String BasketName { get; set; }
        public int TransactionType { get; set; }
        public int MarketId { get; set; }
        public String Series { get; set; }
        public String Symbol { get; set; }
        /// <summary>
        /// Backing field for IsPriceUpdated.
        /// </summary>
        private bool bPriceFlag = false;

        public int ExchResponse { get; set; }
        public int SurvFailed { get; set; }
        public int Traded { get; set; }
        public int MarketPrice { get; set; }
        public bool IsPriceUpdated
        {
            get { return bPriceFlag; }
            set { bPriceFlag = value; }
        }

        private int nLTP = 0;
        public int LTP
        {
            get { return nLTP; }
            set { nLTP = value; }
        }

        private int nLCP = 0;
        public int LCP
        {
            get { return nLCP; }
            set { nLCP = value; }
        }
        private int nInvestedBy = 0;
        public int InvestedBy
        {
            get { return nInvestedBy; }
            set { nInvestedBy = value; }
        }
        private int nCapPrice = 0;
        public int CapPrice
        {
            get { return nCapPrice; }
            set { nCapPrice = value; }
        }
        private int nInvestedVal = 0;
        public int InvestedVal
        {
            get { return nInvestedVal; }
            set { nInvestedVal = value; }
        }

        private int nFrequencyTypeId = 0;
        public int FrequencyTypeId
        {
            get { return nFrequencyTypeId; }
            set { nFrequencyTypeId = value; }
        }
        private int nDayId = 0;
        public int DayId
        {
            get { return nDayId; }
            set { nDayId = value; }
        }
        private int nWeekId = 0;
        public int WeekId
        {
            get { return nWeekId; }
            set { nWeekId = value; }
        }

        public String FrequencyStartDate { get; set; }

        private int nTotalInstallments = 0;
        public int TotalInstallments
        {
            get { return nTotalInstallments; }
            set { nTotalInstallments = value; }
        }
        private int nInstallmentNo = 0;
        public int InstallmentNo
        {
            get { return nInstallmentNo; }
            set { nInstallmentNo = value; }
        }

        public int StatusId { get; set; }
        public String InstallmentDate { get; set; }
        public String ActualInstallmentDate { get; set; }
        public String CalculatedNextInstallmentDate { get; set; }

        private int nOrderPrice = 0;
        public int OrderPrice
        {
            get { return nOrderPrice; }
            set { nOrderPrice = value; }
        }
        private int nDPRH = 0;
        public int DPRH
        {
            get { return nDPRH; }
            set { nDPRH = value; }
        }
        private int nDPRL = 0;
        public int DPRL
        {
            get { return nDPRL; }
            set { nDPRL = value; }
        }
        private int nQuantity = 0;
        public int Quantity
        {
            get { return nQuantity; }
            set { nQuantity = value; }
        }
        private int nWeightage = 0;
        public int Weightage
        {
            get { return nWeightage; }
            set { nWeightage = value; }
        }

        public String ManagerIP { get; set; }
        public String StrMSMQPath { get; set; }
        public String FilePath { get; set; }
        private int nToken = 0;
        public int Token
        {
            get { return nToken; }
            set { nToken = value; }
        }
        private int nOrderNumber = 0;
        public int OrderNumber
        {
            get { return nOrderNumber; }
            set { nOrderNumber = value; }
        }
        private int nOrderStatus = 0;
        public int OrderStatus
        {
            get { return nOrderStatus; }
            set { nOrderStatus = value; }
        }

        public String DateCreated { get; set; }
        public String DateModified { get; set; }

        public String CreatedBy { get; set; }
        public String ModifiedBy { get; set; }
        public String GroupId { get; set; }
        private String sRemarks = string.Empty;
        public String Remarks
        {
            get { return sRemarks; }
            set { sRemarks = value; }
        }

        public String RetentionFlag { get; set; }
        public String InstitutionId { get; set; }

        private int nProductType = 0;
        public int ProductType
        {
            get { return nProductType; }
            set { nProductType = value; }
        }

        public String Filler { get; set; }

        private int nReferenceNo = 0;
        public int ReferenceNo
        {
            get { return nReferenceNo; }
            set { nReferenceNo = value; }
        }
        private int nInstructions = 0;
        public int Instructions
        {
            get { return nInstructions; }
            set { nInstructions = value; }
        }

        public String GTDaysDate { get; set; }
        public String SpecialTerms { get; set; }
        public String Participant { get; set; }

        private int nProClient = 0;
        public int ProClient
        {
            get { return nProClient; }
            set { nProClient = value; }
        }
        private int nQuantityTraded = 0;
        public int QuantityTraded
        {
            get { return nQuantityTraded; }
            set { nQuantityTraded = value; }
        }
        private int nQuantityTradedToday = 0;
        public int QuantityTradedToday
        {
            get { return nQuantityTradedToday; }
            set { nQuantityTradedToday = value; }
        }

        private int nQuantityRemaining = 0;
        public int QuantityRemaining
        {
            get { return nQuantityRemaining; }
            set { nQuantityRemaining = value; }
        }
        private long nTradedOrderNumber = 0;
        public long TradedOrderNumber
        {
            get { return nTradedOrderNumber; }
            set { nTradedOrderNumber = value; }
        }
        public String TradeTime { get; set; }
        private int nTradedPrice = 0;
        public int TradedPrice
        {
            get { return nTradedPrice; }
            set { nTradedPrice = value; }
        }
        private int nOrderType = 0;
        public int OrderType
        {
            get { return nOrderType; }
            set { nOrderType = value; }
        }
        private int nRemainingInstallments = 0;
        public int RemainingInstallments
        {
            get { return nRemainingInstallments; }
            set { nRemainingInstallments = value; }
        }
        public String EbuzzMsg { get; set; }

        private int dProtection = 0;
        public int Protection
        {
            get { return dProtection; }
            set { dProtection = value; }
        }
        public String Instrument { get; set; }
        public String Validity { get; set; }
        public int COL { get; set; }

        private int nSpecificDate = 0;
        public int SpecificDate
        {
            get { return nSpecificDate; }
            set { nSpecificDate = value; }
        }

        private int nMonthlyOpt = 0;
        public int MonthlyOpt
        {
            get { return nMonthlyOpt; }
            set { nMonthlyOpt = value; }
        }

        private int nEbuzzSuccess = 0;
        public int EbuzzSuccess
        {
            get { return nEbuzzSuccess; }
            set { nEbuzzSuccess = value; }
        }

        private int nPriceTick = 0;
        public int PriceTick
        {
            get { return nPriceTick; }
            set { nPriceTick = value; }
        }
      
       private bool bValidationFailed = false;
        public bool IsValidationFailed
        {
            get { return bValidationFailed; }
            set { bValidationFailed = value; }
        }
        
       private int nRegularLot = 0;
        public int RegularLot
        {
            get { return nRegularLot; }
            set { nRegularLot = value; }
        }

        /// <summary>
        /// Private auto-property used as storage for CreatedByProduct, so CreatedByProduct starts
        /// null. sModifiedByProduct does the same for ModifiedByProduct.
        /// </summary>
        private String sCreatedByProduct { get; set; }
        public String CreatedByProduct
        {
            get { return sCreatedByProduct; }
            set { sCreatedByProduct = value; }
        }
        private String sModifiedByProduct { get; set; }
        public String ModifiedByProduct
        {
            get { return sModifiedByProduct; }
            set { sModifiedByProduct = value; }
        }

        private Boolean bAutoFundHoldFlag = false;
        public Boolean AutoFundHoldFlag
        {
            get { return bAutoFundHoldFlag; }
            set { bAutoFundHoldFlag = value; }
        }

        public String BankAccountNo { get; set; }

        public bool IsODINUser { get; set; }
        public int IsWebRetailUser { get; set; }

        #region DB variables
        public int RecordNo { get; set; }
        #endregion

        public int ServerFailed { get; set; }
    }

    /// <summary>
    /// Plain set of auto-properties for one fund hold entry. Strings start null, Amount starts at
    /// 0.0 and IsODINUser starts at false.
    /// </summary>
    public class EQSIPFundHoldScrip
    {
        public int RecordNo { get; set; }
        public String ClientId { get; set; }
        public String GroupId { get; set; }
        public Double Amount { get; set; }
        public String ProductId { get; set; }
        public String Periodicity { get; set; }
        public String DateTime { get; set; }
        public String BankId { get; set; }
        public String BankAccountNo { get; set; }
        public String MerchantId { get; set; }
        public String PGTransactionRefNo { get; set; }

        public String ManagerIP { get; set; }
        public String ManagerVersion { get; set; }


        //for ODIN database connection
        public String ODINDBConn { get; set; }
        public bool IsODINUser { get; set; }

        public String BatchId { get; set; }

        public String SIPId { get; set; }
        public String Symbol { get; set; }

    }
    #endregion
}
