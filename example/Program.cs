/*
 * Drives the client once from the command line, with host, port, user and password in args[0] to
 * args[3]. Set_Appserver is called before ProgramLogin. A failed login prints the error and exits
 * with 1. Every later call goes through Paso, so a COMException is printed and the run goes on.
 * Texto turns each result, including byte packets and nested arrays, into one line. The exit code
 * is 0 once all steps have run.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using KactusAppServerClient;
using Midas;

namespace Example
{
    // Does what the COM caller (the Delphi client) does: connects, logs in, then goes once
    // through the MIDAS members and the Kactus product members, printing each result.
    public class Program
    {
        public static int Main(string[] args)
        {
            // Both interface variables below refer to this one object, which is disposed on each
            // exit path.
            AppServerClient cliente = new AppServerClient();
            IAppServerClient producto = cliente;
            IAppServer midas = cliente;
            producto.Set_Appserver(args[0], args[1]);

            object datos;
            string error;
            // A return of 1 means the login failed, and error then holds the text to print.
            if (producto.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
            {
                Console.WriteLine("ProgramLogin: " + error);
                cliente.Dispose();
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + Texto(datos));

            int cantidad;
            object owner = null;
            // The lambdas capture this local. Whatever AS_Execute leaves in it is what the NOMINA
            // request further down sends as Params.
            object parametros = DBNull.Value;
            object salida;
            // The delta holds three records, "1;Ana", "2;Luis" and "10;Eva", separated by
            // newlines.
            Paso("AS_ApplyUpdates", () => midas.AS_ApplyUpdates("CLIENTES", Encoding.UTF8.GetBytes("1;Ana\n2;Luis\n10;Eva"), 0, out cantidad, ref owner));
            Paso("AS_GetRecords", () => midas.AS_GetRecords("CLIENTES", -1, out cantidad, 0, "", ref parametros, ref owner));
            Paso("AS_GetProviderNames", () => midas.AS_GetProviderNames());
            parametros = "FECHA=2026-12-11";
            Paso("AS_Execute", () => { midas.AS_Execute("CLIENTES", "UPDATE", ref parametros, ref owner); return parametros; });
            Paso("AS_GetParams", () => midas.AS_GetParams("CLIENTES", ref owner));
            Paso("AS_RowRequest", () => midas.AS_RowRequest("CLIENTES", "1", 0, ref owner));
            Paso("AS_DataRequest", () => midas.AS_DataRequest("CLIENTES", new object[] { "a", "b" }));
            Paso("AS_GetRecords NOMINA", () => midas.AS_GetRecords("NOMINA", -1, out cantidad, 0, "", ref parametros, ref owner));

            Paso("Generic", () => { producto.Generic(new object[] { "x", "y" }, out salida); return salida; });
            Paso("BuscarFechaServidor", () => producto.BuscarFechaServidor());
            Paso("ActualizarSalidas", () => { producto.ActualizarSalidas("NMNOMINA"); return "ok"; });
            Paso("BuscarPathProgramaArreglo", () => { producto.BuscarPathProgramaArreglo(new object[] { "NMNOMINA", "BIEMPLEA" }, "/K", "A", args[2], out salida); return salida; });
            Paso("GenerarRMT", () => producto.GenerarRMT(new object[] { "2026", "12" }));
            Paso("AsignaEmpresa", () => { producto.AsignaEmpresa(new object[] { "420" }); return "ok"; });
            // Shows the error text when EjecutarSQL set a non-empty one, otherwise the output
            // array.
            Paso("EjecutarSQL", () => { producto.EjecutarSQL(new object[] { "SELECT * FROM BI_EMPLE" }, out salida, out error); return error != "" ? error : salida; });

            cliente.Dispose();
            return 0;
        }

        /// <summary>
        /// Only COMException is caught, so any other exception from a call ends the program.
        /// </summary>
        private static void Paso(string nombre, Func<object> llamada)
        {
            try
            {
                Console.WriteLine(nombre + ": " + Texto(llamada()));
            }
            catch (COMException ex)
            {
                Console.WriteLine(nombre + ": COMException: " + ex.Message);
            }
        }

        private static string Texto(object valor)
        {
            if (valor is DBNull)
                return "DBNull";
            if (valor is byte[])
                return Encoding.UTF8.GetString((byte[])valor).Replace("\n", " | ");
            if (valor is object[])
                return "{" + string.Join(", ", ((object[])valor).Select(Texto)) + "}";
            // A null result prints as empty text, since Convert.ToString gives "" for null.
            return Convert.ToString(valor);
        }
    }
}
