// Stands in for the COM client: creates KNmPacad, points it at the application server, logs in and
// makes a few calls, as the desktop client does through COM.
// Usage: Example.exe host port user
namespace Example
{
	using System;
	using KNmPacadBD;

	class Program
	{
		static void Main(string[] args)
		{
			KNmPacad pacad = new KNmPacad();
			pacad.Set_Appserver(args[0], args[1]);
			object datos;
			string error;
			int login = pacad.ProgramLogin(new object[] { args[2] }, out datos, out error);
			Console.WriteLine("ProgramLogin: " + login + " [" + error + "]");
			if (login == 1)
			{
				Console.WriteLine("BuscarFechaServidor: " + pacad.BuscarFechaServidor());
				int recs;
				object parametros = new object[] { 10, "A" };
				object owner = null;
				object registros = pacad.AS_GetRecords("dspEmpleados", -1, out recs, 0, "SELECT * FROM EMPLEADOS", ref parametros, ref owner);
				Console.WriteLine("AS_GetRecords: " + registros + ", RecsOut " + recs);
				int filas = pacad.EjecutarSQL(new object[] { "UPDATE EMPLEADOS SET ACTIVO = 1", 7 }, out datos, out error);
				Console.WriteLine("EjecutarSQL: " + filas + " [" + string.Join(", ", (object[])datos) + "] [" + error + "]");
			}
			pacad.Dispose();
		}
	}
}
