/*
 * Reads clients' available balances from the PG database through two static methods that share a
 * static Database created on first use. The constructor only stores the connection string in a
 * static field. It therefore has to run before either method if that string is to be used.
 */
using System.Collections.Generic;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.AdminBL
{
	/// <summary>
	/// Summary description for ClientAvailBalance.
	/// </summary>
	public class ClientAvailBalance
	{

		private static string strPGConString = string.Empty;

		#region--Properties for - Client  Balance Parameters
		private string strLastModifiedBy;
		public string LastModifiedBy
		{
			get{return strLastModifiedBy ;}
			set{strLastModifiedBy  = value;}
		}		
		private string strGroupId;
		public string GroupId
		{
			get{return strGroupId ;}
			set{strGroupId  = value;}
		}		
		#endregion

		#region --Declaration
		private static Database dbPG;
		#endregion
		public ClientAvailBalance(string strPGConnection)
		{
			strPGConString = strPGConnection;
		}

		public static GenericResponse GetAllClientAvBalance(int iProductId)
		{
			GenericResponse objResponse = new GenericResponse();
			
			objResponse.Messages = new System.Collections.Generic.List<string>();
			// The Database is built on the first call and reused afterwards. Once dbPG exists, a
			// connection string passed to a later constructor has no effect on it.
			if(dbPG == null) dbPG = DatabaseFactory.CreateDatabase(strPGConString, true);
			objResponse.ResponseDataset = dbPG.ExecuteDataSet("stp_PGGetAvBalanceAll", iProductId);
			if(objResponse.ResponseDataset != null)
				objResponse.ResponseStatus = true;
			else
			{
				objResponse.ResponseStatus = false;	
				objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
			}

			return objResponse;

		}

		public static GenericResponse GetClientAvBalance(int iProductId, string strClientId)
		{
			GenericResponse objResponse = new GenericResponse();
			
			objResponse.Messages = new System.Collections.Generic.List<string>();
			if(dbPG == null) dbPG = DatabaseFactory.CreateDatabase(strPGConString, true);
			// The fixed "S" is the third argument; a null dataset gives failure with WA5.
			objResponse.ResponseDataset = dbPG.ExecuteDataSet("stp_PGGetAvailableBalance", iProductId, strClientId, "S");
			if(objResponse.ResponseDataset != null)
				objResponse.ResponseStatus = true;
			else
			{
				objResponse.ResponseStatus = false;	
				objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
			}

			return objResponse;

		}
	}
}
