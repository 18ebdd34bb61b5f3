/*
 * Declares numeric message codes and three header structs with identical fields, where two headers
 * type their code field as PGMessageCode and one as EQSIPMessageCode.
 */
namespace LORVETRO.AdminBL
{
    using System;


    #region Message Layout Enums
    internal enum PGMessageCode : int
    {
        /// <summary>
        /// Cast to int, this member yields 13000.
        /// </summary>
        PAYMENT_UPDATE = 13000
    }
    internal enum PGMessageCodeHold : int
    {
        PAYMENT_UPDATE = 13000
    }
    internal enum EQSIPMessageCode : int
    {
        EQSIP_ORDER = 13020

    }

    #endregion Message Layout Enums

    #region Message Layout Structs
    internal struct tagMessageHeader
    {
        public long lTimeStamp;
        public string sAlphaChar;
        public PGMessageCode enumMsgCode;
        public Int16 shortErrorCode;
        /// <summary>
        /// Arrays are reference types, so copying the struct shares this array, and it stays null
        /// until assigned.
        /// </summary>
        public char[] cTimeStamp1;

        public Int16 shortMessageLength;
        public Int16 shortMarketSegmentId;
    }
    internal struct tagMessageHeaderHold
    {
        public long lTimeStamp;
        public string sAlphaChar;
        public PGMessageCode enumMsgCode;
        public Int16 shortErrorCode;
        public char[] cTimeStamp1;
        public Int16 shortMessageLength;
        public Int16 shortMarketSegmentId;
    }
    internal struct EQSIPtagMessageHeader
    {
        public long lTimeStamp;
        public string sAlphaChar;
        /// <summary>
        /// Unlike the other headers, this code field holds EQSIPMessageCode values such as 13020
        /// for EQSIP_ORDER.
        /// </summary>
        public EQSIPMessageCode enumMsgCode;
        public Int16 shortErrorCode;
        public char[] cTimeStamp1;

        public Int16 shortMessageLength;
        public Int16 shortMarketSegmentId;
    }

    #endregion Message Layout Structs
}
