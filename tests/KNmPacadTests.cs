namespace KNmPacadBD.Tests
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.ServiceModel;
	using Xunit;

	/// <summary>
	/// Each test opens the stand-in application server in this process and drives a real KNmPacad
	/// as the COM client does: Set_Appserver, ProgramLogin, then the calls.
	/// </summary>
	public class KNmPacadTests : IDisposable
	{
		/// <summary>
		/// All tests share this port. That works only because tests in one xUnit class run one at a
		/// time, and Dispose aborts each host before the next test opens its own.
		/// </summary>
		private const int Puerto = 8741;
		private ServiceHost host = KNmPacadWCF.Service.Open(Puerto);
		private KNmPacad pacad = new KNmPacad();
		private object datos;
		private string error;
		/// <summary>
		/// A non-null OwnerData lets tests check that it comes back unchanged from the ref calls.
		/// </summary>
		private object owner = "owner";

		public KNmPacadTests()
		{
			pacad.Set_Appserver("localhost", Puerto.ToString());
		}

		public void Dispose()
		{
			// The client is disposed while its server is still up. The host is then aborted rather
			// than closed, so it does not wait on open sessions.
			pacad.Dispose();
			host.Abort();
		}

		private void Ingresar()
		{
			Assert.Equal(1, pacad.ProgramLogin(new object[] { "usuario" }, out datos, out error));
		}

		private void ReiniciarServidor()
		{
			// A new host starts new sessions with no user, so the client's existing session no
			// longer counts as logged in.
			host.Abort();
			host = KNmPacadWCF.Service.Open(Puerto);
		}

		private string Consola(Action accion)
		{
			// Console.Out is process-wide, so the finally block restores it even when the action
			// throws.
			TextWriter anterior = Console.Out;
			StringWriter salida = new StringWriter();
			Console.SetOut(salida);
			try { accion(); }
			finally { Console.SetOut(anterior); }
			return salida.ToString();
		}

		[Fact]
		public void ProgramLogin_DevuelveDatosORechaza()
		{
			Assert.Equal(1, pacad.ProgramLogin(new object[] { "usuario", 3 }, out datos, out error));
			Assert.Equal(new object[] { "usuario", 3 }, (object[])datos);
			Assert.Equal("", error);

			// An empty user gives 0 and an error text instead of a fault.
			Assert.Equal(0, pacad.ProgramLogin(new object[] { "" }, out datos, out error));
			Assert.Contains("Usuario vacio", error);

			Assert.Throws<COMException>(() => pacad.ProgramLogin("usuario", out datos, out error));
		}

		[Fact]
		public void AS_GetRecords_EnviaParamsComoArreglo()
		{
			Ingresar();
			int recs;
			object parametros = new object[] { 1, "A", 3 };
			Assert.Equal("SELECT 1", pacad.AS_GetRecords("dsp", -1, out recs, 0, "SELECT 1", ref parametros, ref owner));
			Assert.Equal(3, recs);
			Assert.Equal("", parametros);

			// A scalar gives RecsOut 1, so it is expected to reach the server as a one-element
			// array.
			parametros = 5;
			pacad.AS_GetRecords("dsp", -1, out recs, 0, "x", ref parametros, ref owner);
			Assert.Equal(1, recs);

			parametros = DBNull.Value;
			Assert.Equal("", pacad.AS_GetRecords("dsp", -1, out recs, 0, null, ref parametros, ref owner));
			Assert.Equal(1, recs);
			Assert.Equal("", parametros);
		}

		[Fact]
		public void AS_ApplyUpdates_ResultadoNuloEsDBNull()
		{
			Ingresar();
			int errores;
			Assert.Equal(DBNull.Value, pacad.AS_ApplyUpdates("dsp", new byte[] { 1, 2 }, -1, out errores, ref owner));
			Assert.Equal(0, errores);
			Assert.Equal("owner", owner);
		}

		[Fact]
		public void AS_DataRequest_EnviaArregloODBNull()
		{
			Ingresar();
			Assert.Equal("a", pacad.AS_DataRequest("dsp", new object[] { "a", "b" }));
			Assert.Equal("", pacad.AS_DataRequest("dsp", DBNull.Value));
			Assert.Throws<InvalidCastException>(() => pacad.AS_DataRequest("dsp", "a"));
		}

		[Fact]
		public void Proveedores_ParamsYRowRequest()
		{
			Ingresar();
			int recs;
			object parametros = "";
			pacad.AS_GetRecords("dspA", -1, out recs, 0, "", ref parametros, ref owner);
			pacad.AS_ApplyUpdates("dspB", new byte[0], -1, out recs, ref owner);
			Assert.Equal("dspA,dspB", pacad.AS_GetProviderNames());
			Assert.Equal("dspA", pacad.AS_GetParams("dspA", ref owner));
			Assert.Equal(7, pacad.AS_RowRequest("dspA", 7, 0, ref owner));
			Assert.Equal("owner", owner);
		}

		[Fact]
		public void AS_Execute_LlegaAlServidorYFallaSinIngreso()
		{
			object parametros = "p";
			COMException ex = Assert.Throws<COMException>(() => pacad.AS_Execute("dsp", "DELETE", ref parametros, ref owner));
			Assert.Contains("ProgramLogin", ex.Message);

			Ingresar();
			// The captured output shows that the call reached the server with its parameter "p".
			Assert.Contains("AS_Execute dsp DELETE p", Consola(() => pacad.AS_Execute("dsp", "DELETE", ref parametros, ref owner)));
		}

		[Fact]
		public void Generic_DevuelveDatosYCantidad()
		{
			Ingresar();
			Assert.Equal(2, pacad.Generic(new object[] { "a", 1 }, out datos));
			Assert.Equal(new object[] { "a", 1 }, (object[])datos);
			// DBNull is expected to travel as { "" }, hence a count of 1.
			Assert.Equal(1, pacad.Generic(DBNull.Value, out datos));
			Assert.Equal(new object[] { "" }, (object[])datos);
		}

		[Fact]
		public void BuscarFechaServidor_DevuelveFecha()
		{
			Ingresar();
			Assert.InRange(pacad.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		}

		[Fact]
		public void ActualizarSalidasYAsignaEmpresa_SoloConIngreso()
		{
			Assert.Throws<COMException>(() => pacad.ActualizarSalidas("P1"));
			Assert.Throws<COMException>(() => pacad.AsignaEmpresa(new object[] { "E1" }));

			Ingresar();
			string salida = Consola(() =>
			{
				pacad.ActualizarSalidas("P1");
				pacad.AsignaEmpresa(new object[] { "E1", 2 });
			});
			Assert.Contains("ActualizarSalidas P1", salida);
			Assert.Contains("AsignaEmpresa E1,2", salida);
		}

		[Fact]
		public void BuscarPathProgramaArreglo_DevuelveProgramasYTextos()
		{
			Ingresar();
			pacad.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "par", "tip", "cod", out datos);
			Assert.Equal(new object[] { "P1", "P2", "par", "tip", "cod" }, (object[])datos);
		}

		[Fact]
		public void GenerarRMT_DevuelveCantidad()
		{
			Ingresar();
			Assert.Equal(3, pacad.GenerarRMT(new object[] { 1, 2, 3 }));
		}

		[Fact]
		public void EjecutarSQL_DevuelveDatosYCantidad()
		{
			Ingresar();
			Assert.Equal(2, pacad.EjecutarSQL(new object[] { "UPDATE T", 4 }, out datos, out error));
			Assert.Equal(new object[] { "UPDATE T", 4 }, (object[])datos);
			Assert.Equal("", error);
		}

		[Fact]
		public void Reconexion_ReingresaYReintenta()
		{
			Ingresar();
			int recs;
			object parametros = new object[] { 1, 2 };
			// The private channel field is read before the restart, so that the test can later
			// check that this old channel was closed.
			object canal = typeof(KNmPacad).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pacad);
			ReiniciarServidor();
			// After the restart the session has no user, yet the call is expected to succeed with
			// the same result. RecsOut 2 counts the two parameters.
			Assert.Equal("SELECT 1", pacad.AS_GetRecords("dsp", -1, out recs, 0, "SELECT 1", ref parametros, ref owner));
			Assert.Equal(2, recs);
			Assert.Equal(CommunicationState.Closed, ((ICommunicationObject)canal).State);

			ReiniciarServidor();
			Assert.Equal(1, pacad.EjecutarSQL(new object[] { "UPDATE T" }, out datos, out error));
			Assert.Equal(new object[] { "UPDATE T" }, (object[])datos);

			ReiniciarServidor();
			// After a third restart, Generic is expected to fail with this message instead of
			// succeeding.
			COMException ex = Assert.Throws<COMException>(() => pacad.Generic(new object[] { 1 }, out datos));
			Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
		}

		[Fact]
		public void Dispose_CierraElCanal()
		{
			Ingresar();
			// The class Dispose runs after this test and disposes the client a second time.
			pacad.Dispose();
			Assert.Throws<COMException>(() => pacad.GenerarRMT(new object[] { 1 }));
		}
	}
}
