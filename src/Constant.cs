/*
 * Central table of message codes and one default date for the admin layer. Each string constant
 * pairs a descriptive name with a code made of WA and a number. Callers pass the code, not message
 * text, to MsgManager.GetMsgCodeValue to get the text to show, as CurrencyMaster.GetCurrencyList
 * does with C_S_Error_General. No methods are declared, and the only state is DT_DEFAULT_VAL.
 */
using System;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// Every member is static or const, so the class is used by name and never needs an instance.
    /// Reading a const field runs no static initialisation; DT_DEFAULT_VAL is set by the type
    /// initialiser.
    /// </summary>
    public class Constant
    {

        #region Messages

        /// <summary>
        /// These are const, so their values are copied into each assembly that uses them at compile
        /// time. A changed code reaches callers only after those callers are rebuilt too. Each code
        /// appears only once in this class; reusing one for a second name would make both names
        /// resolve to the same text.
        /// </summary>
        public const string C_S_Error_Del_Record = "WA1";
        public const string C_S_Error_Del_Success = "WA2";
        public const string C_S_Save_Success = "WA3";
        public const string C_S_Error_Save_Record = "WA4";
        public const string C_S_Error_General = "WA5";
        /// <summary>
        /// C_S_WA6 and C_S_WA7, like C_S_WA19 to C_S_WA21 below, repeat their code in their name.
        /// The meaning of each can be learned only from the text it resolves to.
        /// </summary>
        public const string C_S_WA6 = "WA6";
        public const string C_S_WA7 = "WA7";

        public const string C_S_ClientBeneficiaryID_InactivationSuccess = "WA8";

        public const string C_S_ClientBeneficiaryID_InactivationFail_UsedInTransaction = "WA9";

        public const string C_S_Error_Inactivation = "WA10";
        
        public const string C_S_ClientBeneficiaryID_Exists = "WA11";
        public const string C_S_DPId_Exists = "WA12";
        public const string C_S_DPName_Invalid = "WA13";
        public const string C_S_DPType_Invalid = "WA14";
        public const string C_S_DPId_Information_NotAvailable = "WA15";
        public const string C_S_DPId_Information_NotAvailable_ForExchange = "WA16";

        public const string C_S_Select_Exchange = "WA17";
        public const string C_S_Select_DPType = "WA18";
        public const string C_S_WA19 = "WA19";
        public const string C_S_WA20 = "WA20";
        public const string C_S_WA21 = "WA21";

        /// <summary>
        /// The codes do not run without gaps, so a new code cannot be taken as one more than its
        /// neighbour. Search the whole list for a value before adding it.
        /// </summary>
        public const string C_S_AgentCode_Exists = "WA24";

        public const string C_S_IPO_DUP = "WA25"; 

        public const string C_S_InactivationFail_UsedInTransaction = "WA26";
        public const string C_S_InactivationSuccess = "WA28";
        public const string C_S_ErrorCode_BSE = "WA29";
        public const string C_S_ErrorCode_NSE = "WA30";

        public const string C_S_ParentGroup_Exists = "WA41";
        public const string C_S_Duplicate_Trans_Currency = "WA42";
        public const string C_S_ToDate_InCorrect = "WA43";
        public const string C_S_Bank_Exists = "WA44";
        public const string C_S_Limit_Exists = "WA45";
        public const string C_S_Cheque_Exists = "WA46";
        public const string C_S_ChequeAdd_Error = "WA47";        

        /// <summary>
        /// Pairs ending in _Success and _Error, such as these two, give each outcome of one
        /// operation its own code. The caller chooses one of the pair from the operation's result.
        /// </summary>
        public const string C_S_PWDPrefer_Success = "WA48";
        public const string C_S_PWDPrefer_Error = "WA49";

        public const string C_S_ClientBeneficiaryId_UserMapped_Error = "WA50";
        public const string C_S_ClientBeneficiaryId_Mapped_Error = "WA51";

        public const string C_S_DefaultDP_Error = "WA52";

        public const string C_S_ClientNameUnavailable_ClientId_Error = "WA66";
        public const string C_S_ClientId_Invalid_Error = "WA67";

        public const string C_S_ChequeInFavour_Updation_Error = "WA95";
        public const string C_S_AppNoRange_Add_Error = "WA96";

        public const string C_S_IPOCode_Exists = "WA97";

        public const string C_S_UserId_NotExists = "WA113";
        public const string C_S_BrokerCode_NotExists = "WA114";
        public const string C_S_NotABroker_Error = "WA115";
        public const string C_S_SubBrokerCode_NotExists = "WA116";
        public const string C_S_NotASubBroker_Error = "WA117";
        public const string C_S_SubBroker_NotMappedToBroker_Error = "WA118";

        /// <summary>
        /// From WA176 on, the codes are grouped by field. Suffixes such as _Blank_Error,
        /// _SpecialChars_Error, _Invalid_Error and _Length_Error name the kind of check, so each
        /// field and check has one code.
        /// </summary>
        public const string C_S_DPDetails_NotFound_ERROR = "WA176";
        public const string C_S_ActiveDP_NotFound_ERROR = "WA177";
        public const string C_S_AllFields_Blank_ERROR = "WA178";
        public const string C_S_UserId_Blank_ERROR = "WA179";
        public const string C_S_UserId_SpecialChars_ERROR = "WA180";
        public const string C_S_BrokerCode_Blank_ERROR = "WA181";
        public const string C_S_BrokerCode_SpecialChars_ERROR = "WA182";
        public const string C_S_SubBrokerCode_SpecialChars_ERROR = "WA183";
        public const string C_S_ProductsAllowed_ERROR = "WA184";
        public const string C_S_ProductsAllowed_Success = "WA185";

        public const string C_S_ClientCustodianMap_Error = "WA197";
        public const string C_S_ClientCustodianMap_Success = "WA198";

        public const string C_S_WebMenuXML_Error = "WA200";

        public const string C_S_ClientBeneficiaryId_OtherUserMapped_Error = "WA201";
        public const string C_S_ClientBeneficiaryIdExists_OtherDP_Error = "WA202";
        public const string C_S_RecordExists_FirstHolder_Error = "WA203";
        public const string C_S_DPType_Blank_Error = "WA204";
        public const string C_S_DPType_Invalid_Error = "WA205";
        public const string C_S_DPType_Mention_Error = "WA206";
        public const string C_S_DPId_Blank_Error = "WA207";
        public const string C_S_DPId_Length_Error = "WA208";
        public const string C_S_DPId_NSDL_Error = "WA209";
        public const string C_S_DPId_Invalid_Error = "WA210";
        public const string C_S_DPId_CDSL_Error = "WA211";
        public const string C_S_DPName_Blank_Error = "WA212";
        public const string C_S_DPName_Invalid_Error = "WA213";
        public const string C_S_Exchange_Blank_Error = "WA214";
        public const string C_S_Exchange_Invalid_Error = "WA215";
        public const string C_S_ClientBeneficiaryID_Blank_Error = "WA216";
        public const string C_S_ClientBeneficiaryID_SpecialCharacters_Error = "WA217";
        public const string C_S_ClientBeneficiaryID_NotNumeric_Error = "WA218";
        public const string C_S_ClientBeneficiaryID_NSDLLength_Error = "WA219";
        public const string C_S_ClientBeneficiaryID_CDSLLength_Error = "WA220";
        public const string C_S_ClientId_Blank_Error = "WA221";
        public const string C_S_ClientId_SpecialCharacters_Error = "WA222";
        /// <summary>
        /// The first, second and third holder and the guardian each have a parallel set of name,
        /// PAN and date-of-birth codes in the same order. For example, WA223 to WA232 cover the
        /// first holder and WA245 to WA254 the second. Only the guardian set has an extra code,
        /// C_S_GuardianDOB_IsMinor_Error.
        /// </summary>
        public const string C_S_1stHolderName_Blank_Error = "WA223";
        public const string C_S_1stHolderName_IsNumeric_Error = "WA224";
        public const string C_S_1stHolderName_Invalid_Error = "WA225";
        public const string C_S_1stHolderPAN_Blank_Error = "WA226";
        public const string C_S_1stHolderPAN_Length_Error = "WA227";
        public const string C_S_1stHolderPAN_Invalid_Error = "WA228";
        public const string C_S_1stHolderPAN_NotAlphaNumeric_Error = "WA229";
        public const string C_S_1stHolderDOB_Blank_Error = "WA230";
        public const string C_S_1stHolderDOB_FormatError = "WA231";
        public const string C_S_1stHolderDOB_GreaterThanCurrentDate_Error = "WA232";
        public const string C_S_GuardianDetails_Message = "WA233";
        public const string C_S_GuardianName_Blank_Error = "WA234";
        public const string C_S_GuardianName_IsNumeric_Error = "WA235";
        public const string C_S_GuardianName_Invalid_Error = "WA236";
        public const string C_S_GuardianPAN_Blank_Error = "WA237";
        public const string C_S_GuardianPAN_Length_Error = "WA238";
        public const string C_S_GuardianPAN_Invalid_Error = "WA239";
        public const string C_S_GuardianPAN_NotAlphaNumeric_Error = "WA240";
        public const string C_S_GuardianDOB_Blank_Error = "WA241";
        public const string C_S_GuardianDOB_FormatError = "WA242";
        public const string C_S_GuardianDOB_GreaterThanCurrentDate_Error = "WA243";
        public const string C_S_GuardianDOB_IsMinor_Error = "WA244";
        public const string C_S_2ndHolderName_Blank_Error = "WA245";
        public const string C_S_2ndHolderName_IsNumeric_Error = "WA246";
        public const string C_S_2ndHolderName_Invalid_Error = "WA247";
        public const string C_S_2ndHolderPAN_Blank_Error = "WA248";
        public const string C_S_2ndHolderPAN_Length_Error = "WA249";
        public const string C_S_2ndHolderPAN_Invalid_Error = "WA250";
        public const string C_S_2ndHolderPAN_NotAlphaNumeric_Error = "WA251";
        public const string C_S_2ndHolderDOB_Blank_Error = "WA252";
        public const string C_S_2ndHolderDOB_FormatError = "WA253";
        public const string C_S_2ndHolderDOB_GreaterThanCurrentDate_Error = "WA254";
        public const string C_S_3rdHolderName_Blank_Error = "WA255";
        public const string C_S_3rdHolderName_IsNumeric_Error = "WA256";
        public const string C_S_3rdHolderName_Invalid_Error = "WA257";
        public const string C_S_3rdHolderPAN_Blank_Error = "WA258";
        public const string C_S_3rdHolderPAN_Length_Error = "WA259";
        public const string C_S_3rdHolderPAN_Invalid_Error = "WA260";
        public const string C_S_3rdHolderPAN_NotAlphaNumeric_Error = "WA261";
        public const string C_S_3rdHolderDOB_Blank_Error = "WA262";
        public const string C_S_3rdHolderDOB_FormatError = "WA263";
        public const string C_S_3rdHolderDOB_GreaterThanCurrentDate_Error = "WA264";
        /// <summary>
        /// The three PAN comparison codes cover each pair of the three holders once: first and
        /// second, first and third, second and third.
        /// </summary>
        public const string C_S_PANNoSame_1stAnd2nd_Error = "WA265";
        public const string C_S_PANNoSame_1stAnd3rd_Error = "WA266";
        public const string C_S_PANNoSame_2ndAnd3rd_Error = "WA267";
        public const string C_S_Status_Blank_Error = "WA268";
        public const string C_S_InvalidStatus_Error = "WA269";
        public const string C_S_DefaultDP_InvalidValues_Error = "WA270";
        public const string C_S_DefaultDP_Exists_Error = "WA271";

        public const string C_S_IPOBankMapping_Success = "WA272";
        public const string C_S_IPOBankMapping_Exists_Error = "WA273";

        public const string C_S_ReleaseMapping_Error = "WA274";
        public const string C_S_ReleaseMapping_Success = "WA275";

        public const string C_S_CustodianId_NotMappedWithClient_Message = "WA276";

        public const string C_S_RecordForIPO_Exists = "WA284";

        public const string C_S_Mapping_Error = "WA285";
        public const string C_S_UPLOAD_DOWNLOAD_LOG = "WA286";
        #endregion

        /// <summary>
        /// Convert.ToDateTime parses this text once under the current culture and ignores the
        /// leading space. Day and month use the same digits, so day-first and month-first cultures
        /// give the same value. A parse failure would surface as a TypeInitializationException on
        /// first use. The field is not readonly, so any assignment changes it for every later
        /// reader.
        /// </summary>
        public static DateTime DT_DEFAULT_VAL = Convert.ToDateTime(" 01-01-1980");
    }
}
