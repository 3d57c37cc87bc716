/*
 * Exposes a COM object that forwards every call from a COM client to a sessionful WCF service
 * channel and turns failures into COMException. Set_Appserver must run first, because it creates
 * the channel in com that every other method uses. ProgramLogin keeps its input so that
 * InicializaServer can later rebuild the channel and log in again with the same data. Some methods
 * reconnect and retry once on a communication error or timeout. The rest rethrow, adding the
 * inactivity text in Message. Variant-style arguments are cast or wrapped into object[] before
 * they cross the channel.
 */
namespace KNmPacadBD
{
	using System;
	using KactusDiscovery;
	using System.ServiceModel;
	using KNmPacadBD.ServiceReference;
	using System.Runtime.InteropServices;

	#region INTERFACE

	/// <summary>
	/// COM clients reach this interface through its fixed Guid, so member order and signatures are
	/// part of its binary contract with existing callers.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[Guid("357835D4-A2C9-4636-90F0-220DAEF60E40")]
	public interface IKNmPacad
	{
		void Set_Appserver(string host, string port);

		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

		int Generic(object pDataIN, out object pDataOUT);

		System.DateTime BuscarFechaServidor();

		void ActualizarSalidas(string pStCodProg);

		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams,string pStTipUsua, string pStCodUsua,out object pDataOUT);

		int GenerarRMT(object pDataIN);

		void AsignaEmpresa(object pDataIN);

		int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
	};

	#endregion INTERFACE

	/// <summary>
	/// Con nombre  Service reference
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ProgId("KNmPacadBD.KNmPacad")]
	[Guid("D24ABE36-3BE1-48F0-8B20-3721FBA7F5E1")]
	public class KNmPacad : IKNmPacad, Midas.IAppServer, IDisposable
	{
		/// <summary>
		/// Stays null until Set_Appserver runs. A call made before that throws
		/// NullReferenceException inside the try, and the final catch turns it into a COMException
		/// whose text starts with "System.NullReferenceException".
		/// </summary>
		private KNmPacadBD.ServiceReference.IKNmPacadWCF com = null;
		/// <summary>
		/// Appended after the exception type name when a communication error or timeout is not
		/// retried, so the COM user sees this text instead of the channel's own message.
		/// </summary>
		private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
		/// <summary>
		/// Holds the input of the last ProgramLogin call. It is assigned before the service
		/// answers, so even a refused login's data is what InicializaServer will replay.
		/// </summary>
		private Object g_data_in;
		/// <summary>
		/// Receives the replayed login's output from InicializaServer and is not read anywhere else
		/// here.
		/// </summary>
		private Object g_data_out;
		/// <summary>
		/// Filled by the replayed login. When that login returns 0, it becomes the COMException
		/// message.
		/// </summary>
		private string g_Txterror;
		/// <summary>
		/// Host and port are kept only so that InicializaServer can open a new channel to the same
		/// endpoint.
		/// </summary>
		private string g_host;
		private string g_port;


		public KNmPacad()
		{
		}

		#region UTILIDADES
		/// <summary>
		/// This rebuilds the channel and logs in again with the stored data. It only works after
		/// one successful ProgramLogin, because g_data_in is still null before that. A login result
		/// of 0, a refused login or a dropped connection during this login, is treated as failure.
		/// </summary>
		private void InicializaServer()
		{
			Set_Appserver(g_host, g_port);
			if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 0)
				throw new System.Runtime.InteropServices.COMException(g_Txterror);
		}
		#endregion UTILIDADES

		#region SET AND EVENTS

		public void Set_Appserver(string host, string port)
		{
			g_host = host;
			g_port = port;
			// The previous channel is often faulted or dead after a drop, so it is aborted, not closed.
			if (com != null)
				((IClientChannel)com).Abort();
			// The contract requires a session, so a new channel means a new server session without
			// the earlier login. This is why InicializaServer calls ProgramLogin right after
			// Set_Appserver.
			com = new ServiceWrapper<IKNmPacadWCF>(host, port).Channel;
		}

		private void OnChannelFaulted(object sender, EventArgs e)
		{
		}

		#endregion SET AND EVENTS

		#region IDispose Members

		/// <summary>
		/// Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
		/// Disposing before Set_Appserver does nothing.
		/// </summary>
		public void Dispose()
		{
			if (com != null)
			{
				if (((IClientChannel)com).State == CommunicationState.Faulted)
				{
					((IClientChannel)com).Abort();
				}
				else
				{
					((IClientChannel)com).Close();
				}
			}
		}
		#endregion IDispose Members

		#region ICLIENTE METHODS

		/// <summary>
		/// A null result is returned as DBNull.Value, so the COM caller receives a Null variant
		/// rather than an empty one.
		/// </summary>
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount,ref object OwnerData)
		{  
			try
			{
				object rrecord = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);


				if (rrecord == null)
					return DBNull.Value;
				else
					return rrecord;
			}
			catch (System.ServiceModel.FaultException oEx)
			{
				// FaultException derives from CommunicationException, so this catch must stay
				// ahead of that one. A server-side fault is passed on as a COMException without
				// reconnecting.
				throw new System.Runtime.InteropServices.COMException(oEx.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				// The retry runs inside the catch block. If the relogin or the second call throws,
				// that exception leaves this method without the wrapping done by the later
				// catches.
				InicializaServer();
				object rrecord = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (rrecord == null)
					return DBNull.Value;
				else
					return rrecord;
			}
			catch (System.TimeoutException)
			{
				InicializaServer();
				object rrecord = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (rrecord == null)
					return DBNull.Value;
				else
					return rrecord;
			}
			catch (Exception ex)
			{
				// The type name and message are joined with no separator, as in
				// "System.InvalidCastException" followed directly by the text.
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
			// The values are normalized before the call. A null CommandText becomes "". A DBNull
			// Params becomes "" and is then wrapped as {""}. A non-array value such as 5 becomes
			// {5}. An object[] is passed through unchanged.
			if (CommandText == null)
				CommandText = "";

			if (Params is System.DBNull)
				Params = "";

			object[] arrParams;
			if (Params is object[] && !(Params is System.DBNull))
				arrParams = (object[])Params;
			else
			{
				arrParams = new object[1];
				arrParams[0] = Params;
			}

			try
			{
				object vreturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
				// The caller's ref Params is set to "" after a successful call, so any array the
				// service returns in arrParams is not passed back.
				Params = "";
				return vreturn;
			}
			catch (System.ServiceModel.FaultException oEx)
			{
				throw new System.Runtime.InteropServices.COMException(oEx.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				// The retry sends the same arrParams array, already normalized, over the rebuilt
				// channel.
				InicializaServer();
				object vreturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
				Params = "";
				return vreturn;
			}
			catch (System.TimeoutException)
			{
				InicializaServer();
				object vreturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
				Params = "";
				return vreturn;
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_DataRequest(string ProviderName, object Data)
		{
			object[] _data;
			// Data must be DBNull or an object[]. The cast runs before the try, so any other type
			// raises InvalidCastException directly to the caller without the COMException
			// wrapping.
			if (!(Data is System.DBNull))
				_data = (object[])Data;
			else
			{
				_data = new object[1];
				_data[0] = "";
			}

			try
			{
				return com.AS_DataRequest(ProviderName, _data);
			}
			catch (System.ServiceModel.FaultException oEx)
			{
				throw new System.Runtime.InteropServices.COMException(oEx.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				InicializaServer();
				return com.AS_DataRequest(ProviderName, _data);
			}
			catch (System.TimeoutException je)
			{
				// Unlike a communication error, a timeout here is not retried.
				throw new System.Runtime.InteropServices.COMException(je.GetType().FullName + Message);
			}

			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetProviderNames()
		{
			try
			{
				// A communication error reconnects and retries once, but a timeout is only
				// reported.
				return com.AS_GetProviderNames();
			}
			catch (System.ServiceModel.FaultException oEx)
			{
				throw new System.Runtime.InteropServices.COMException(oEx.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				InicializaServer();
				return com.AS_GetProviderNames();
			}
			catch (System.TimeoutException je)
			{
				throw new System.Runtime.InteropServices.COMException(je.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			try
			{
				// OwnerData passes by ref to the channel, so whatever the service returns in it
				// reaches the COM caller.
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (System.ServiceModel.FaultException oEx)
			{
				throw new System.Runtime.InteropServices.COMException(oEx.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				InicializaServer();
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (System.TimeoutException je)
			{
				throw new System.Runtime.InteropServices.COMException(je.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			try
			{
				// Row is passed through as is, with no DBNull or array conversion.
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (System.ServiceModel.FaultException oEx)
			{
				throw new System.Runtime.InteropServices.COMException(oEx.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				InicializaServer();
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (System.TimeoutException je)
			{
				throw new System.Runtime.InteropServices.COMException(je.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			try
			{
				// This forwarding call never reconnects. Communication errors keep their own
				// message, and timeouts get the inactivity text.
				com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}
			catch (System.ServiceModel.FaultException oEx)
			{
				throw new System.Runtime.InteropServices.COMException(oEx.Message);
			}
			catch (System.ServiceModel.CommunicationException CommEx)
			{
				throw new System.Runtime.InteropServices.COMException(CommEx.Message);
			}
			catch (System.TimeoutException je)
			{
				throw new System.Runtime.InteropServices.COMException(je.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public int ProgramLogin(object p_data_in, out Object p_data_out, out string p_txtError)
		{
			try
			{
				g_data_in = p_data_in;
				object[] Sel;
				// p_data_in must be an object[]. The cast is inside the try, so a wrong type ends
				// in the final catch as a COMException carrying only the message.
				int iRes = com.ProgramLogin((object[])p_data_in, out Sel, out p_txtError);
				p_data_out = Sel;
				return iRes;
			}
			catch (System.ServiceModel.FaultException oEx)
			{
				throw new System.Runtime.InteropServices.COMException(oEx.Message);
			}
			catch (System.ServiceModel.CommunicationException CommEx)
			{
				// On a dropped or timed-out connection this method returns 0, as for a refused
				// login, and puts the reason in p_txtError instead of throwing.
				p_data_out = 0;
				p_txtError = CommEx.Message;
				return 0;
			}
			catch (System.TimeoutException je)
			{
				// p_data_out is set to a boxed 0 here, not an array, so callers must check the
				// return value before they read it.
				p_data_out = 0;
				p_txtError = je.Message;
				return 0;
			}
			catch (Exception ex)
			{
				// This final catch uses only the message, without the type-name prefix used by the
				// other methods.
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
		}

		#endregion

		#region IKNmPacad Members
		public int Generic(object pDataIN, out object pDataOUT)
		{
			object[] vsel;
			// A DBNull input is sent as {""}. Any other value is cast to object[] outside the try,
			// so a wrong type is not wrapped.
			if (pDataIN is System.DBNull)
			{
				vsel = new object[1];
				vsel[0] = "";
			}
			else
				vsel = (object[])pDataIN;
			try
			{
				object[] Sel;
				int iRes = com.Generic(vsel, out Sel);
				pDataOUT = Sel;
				return iRes;
			}
			catch (System.ServiceModel.FaultException oEx)
			{
				throw new System.Runtime.InteropServices.COMException(oEx.Message);
			}
			catch (System.ServiceModel.CommunicationException e)
			{
				// This method does not reconnect. Both a lost connection and a timeout report the
				// inactivity text.
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
			}
			catch (System.TimeoutException je)
			{
				throw new System.Runtime.InteropServices.COMException(je.GetType().FullName + Message);
			}

			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public DateTime BuscarFechaServidor()
		{
			try
			{
				// From here on, error texts put two spaces between the exception type name and the
				// message.
				return com.BuscarFechaServidor();
			}
			catch (System.ServiceModel.FaultException oEx)
			{
				throw new System.Runtime.InteropServices.COMException(oEx.Message);
			}
			catch (System.ServiceModel.CommunicationException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (System.TimeoutException je)
			{
				throw new System.Runtime.InteropServices.COMException(je.GetType().FullName + "  " + Message);
			}

			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			try
			{
				com.ActualizarSalidas(pStCodProg);
			}
			catch (System.ServiceModel.FaultException oEx)
			{
				throw new System.Runtime.InteropServices.COMException(oEx.Message);
			}
			catch (System.ServiceModel.CommunicationException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (System.TimeoutException je)
			{
				throw new System.Runtime.InteropServices.COMException(je.GetType().FullName + "  " + Message);
			}

			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams,string pStTipUsua,string  pStCodUsua, out object pDataOUT)
		{
			try
			{
				object[] Sel;
				// The cast of pArrPrograma is inside the try, so a non-array argument becomes a
				// COMException naming InvalidCastException.
				com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua,out Sel);
				pDataOUT = Sel;
			}
			catch (System.ServiceModel.FaultException oEx)
			{
				throw new System.Runtime.InteropServices.COMException(oEx.Message);
			}
			catch (System.ServiceModel.CommunicationException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (System.TimeoutException je)
			{
				throw new System.Runtime.InteropServices.COMException(je.GetType().FullName + "  " + Message);
			}

			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public int GenerarRMT(object pDataIN)
		{
			try
			{
				// The cast of pDataIN is inside the try, so a non-array argument becomes a
				// COMException naming InvalidCastException.
				return com.GenerarRMT((object[])pDataIN);
			}
			catch (System.ServiceModel.FaultException oEx)
			{
				throw new System.Runtime.InteropServices.COMException(oEx.Message);
			}
			catch (System.ServiceModel.CommunicationException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (System.TimeoutException je)
			{
				throw new System.Runtime.InteropServices.COMException(je.GetType().FullName + "  " + Message);
			}

			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public void AsignaEmpresa(object pDataIN)
		{
			try
			{
				// The cast is inside the try, so a non-array argument becomes a COMException
				// naming InvalidCastException. Failures are never retried.
				com.AsignaEmpresa((object[])pDataIN);

			}
			catch (System.ServiceModel.FaultException oEx)
			{
				throw new System.Runtime.InteropServices.COMException(oEx.Message);
			}
			catch (System.ServiceModel.CommunicationException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (System.TimeoutException je)
			{
				throw new System.Runtime.InteropServices.COMException(je.GetType().FullName + "  " + Message);
			}

			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
		{
			try
			{
				object[] Sel;
				// pDataIN must be an object[]. A bad cast is not a communication error, so it ends
				// in the final catch without a retry.
				int iRes = com.EjecutarSQL((object[])pDataIN, out Sel, out pStError);
				pDataOUT = Sel;
				return iRes;
			}
			catch (System.ServiceModel.FaultException oEx)
			{
				throw new System.Runtime.InteropServices.COMException(oEx.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				// Along with AS_ApplyUpdates and AS_GetRecords, this method retries once after
				// both communication errors and timeouts, by logging in again with g_data_in.
				InicializaServer();
				object[] Sel;
				int iRes = com.EjecutarSQL((object[])pDataIN, out Sel, out pStError);
				pDataOUT = Sel;
				return iRes;
			}
			catch (System.TimeoutException)
			{
				// The timeout path repeats the reconnect and the single retry of the communication
				// path. If the relogin returns 0, InicializaServer throws a COMException with the
				// login's error text.
				InicializaServer();
				object[] Sel;
				int iRes = com.EjecutarSQL((object[])pDataIN, out Sel, out pStError);
				pDataOUT = Sel;
				return iRes;
			}

			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		#endregion
	}
}
