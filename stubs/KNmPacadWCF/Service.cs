// Stand-in for the application server, not a rebuild of it: it answers each IKNmPacadWCF call only
// from what that call and its session sent, so that the library can be run and tested here.
namespace KNmPacadWCF
{
	using System;
	using System.Collections.Generic;
	using System.ServiceModel;
	using System.Threading;
	using KNmPacadBD.ServiceReference;

	// Mono sends a FaultException's reason to the client only with IncludeExceptionDetailInFaults.
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
	public class Service : IKNmPacadWCF
	{
		private string usuario;
		private List<string> proveedores = new List<string>();

		/// <summary>
		/// Hosts the service at net.tcp://localhost:{port}/IKNmPacadWCF until the host is closed.
		/// </summary>
		public static ServiceHost Open(int port)
		{
			ServiceHost host = new ServiceHost(typeof(Service));
			host.AddServiceEndpoint(typeof(IKNmPacadWCF), new NetTcpBinding(SecurityMode.None),
				"net.tcp://localhost:" + port + "/IKNmPacadWCF");
			host.Open();
			return host;
		}

		public static void Main(string[] args)
		{
			Open(int.Parse(args[0]));
			Console.WriteLine("KNmPacadWCF escuchando en el puerto " + args[0]);
			Thread.Sleep(Timeout.Infinite);
		}

		private void Verificar()
		{
			if (usuario == null)
				throw new FaultException("La sesion no ha ingresado: llame ProgramLogin primero");
		}

		private void Proveedor(string ProviderName)
		{
			if (!proveedores.Contains(ProviderName))
				proveedores.Add(ProviderName);
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
			{
				pDataOUT = null;
				pStError = "Usuario vacio: no se puede ingresar";
				return 0;
			}
			usuario = (string)pDataIN[0];
			pDataOUT = pDataIN;
			pStError = "";
			return 1;
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			Verificar();
			Proveedor(ProviderName);
			ErrorCount = 0;
			return null;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			Verificar();
			Proveedor(ProviderName);
			RecsOut = Params.Length;
			return CommandText;
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			Verificar();
			return Data[0];
		}

		public object AS_GetProviderNames()
		{
			Verificar();
			return string.Join(",", proveedores);
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			Verificar();
			return ProviderName;
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			Verificar();
			return Row;
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			Verificar();
			Console.WriteLine("AS_Execute " + ProviderName + " " + CommandText + " " + Params);
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			Verificar();
			pDataOUT = pDataIN;
			return pDataIN.Length;
		}

		public DateTime BuscarFechaServidor()
		{
			Verificar();
			return DateTime.Now;
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			Verificar();
			Console.WriteLine("ActualizarSalidas " + pStCodProg);
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			Verificar();
			List<object> salida = new List<object>(pArrPrograma);
			salida.AddRange(new object[] { pStParams, pStTipUsua, pStCodUsua });
			pDataOUT = salida.ToArray();
		}

		public int GenerarRMT(object[] pDataIN)
		{
			Verificar();
			return pDataIN.Length;
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			Verificar();
			Console.WriteLine("AsignaEmpresa " + string.Join(",", pDataIN));
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			Verificar();
			pDataOUT = pDataIN;
			pStError = "";
			return pDataIN.Length;
		}
	}
}
