// Plain stand-in of the Kactus application server, which can't be had here: an in-memory
// IAppServerWcf service over net.tcp whose answers come from each call's own arguments
// or from what earlier calls stored. Start: AppServer.exe PORT PASSWORD
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KactusAppServerClient.ServiceReference;

namespace AppServer
{
    public class Servidor : ServiceHost
    {
        public readonly string Clave;
        public readonly Dictionary<string, List<string>> Tablas = new Dictionary<string, List<string>>();
        public readonly Dictionary<string, object> Parametros = new Dictionary<string, object>();

        private Servidor(string clave) : base(typeof(Sesion))
        {
            Clave = clave;
        }

        public static Servidor Iniciar(string puerto, string clave)
        {
            Servidor servidor = new Servidor(clave);
            servidor.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/");
            servidor.Open();
            return servidor;
        }

        public static void Main(string[] args)
        {
            Iniciar(args[0], args[1]);
            Console.WriteLine("Servidor de aplicaciones escuchando en net.tcp://localhost:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Sesion : IAppServerWcf
    {
        private bool conectado;
        private string empresa;
        private string ultimaSalida;

        private static Servidor Servidor
        {
            get { return (Servidor)OperationContext.Current.Host; }
        }

        private void Comprobar()
        {
            if (!conectado)
                throw new FaultException("La sesión no ha iniciado");
        }

        private List<string> Registros(string ProviderName)
        {
            Comprobar();
            List<string> registros;
            if (!Servidor.Tablas.TryGetValue(ProviderName, out registros))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            return registros;
        }

        private static byte[] Paquete(IEnumerable<string> registros)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", registros));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Comprobar();
            if (!Servidor.Tablas.ContainsKey(ProviderName))
                Servidor.Tablas[ProviderName] = new List<string>();
            Servidor.Tablas[ProviderName].AddRange(Encoding.UTF8.GetString((byte[])Delta).Split('\n'));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<string> registros = Registros(ProviderName);
            RecsOut = Count < 0 ? registros.Count : Math.Min(Count, registros.Count);
            return Paquete(registros.Take(RecsOut));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registros(ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Comprobar();
            return string.Join(",", Servidor.Tablas.Keys.OrderBy(p => p, StringComparer.Ordinal));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registros(ProviderName);
            object parametros;
            Servidor.Parametros.TryGetValue(ProviderName, out parametros);
            return parametros;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            string texto = Row is byte[] ? Encoding.UTF8.GetString((byte[])Row) : Convert.ToString(Row);
            return Paquete(Registros(ProviderName).Where(r => r.StartsWith(texto, StringComparison.Ordinal)));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registros(ProviderName);
            Servidor.Parametros[ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            conectado = pDataIN.Length == 2 && !string.IsNullOrEmpty(pDataIN[0] as string) && Servidor.Clave.Equals(pDataIN[1]);
            pDataOUT = conectado ? new object[] { pDataIN[0] } : new object[0];
            pStError = conectado ? "" : "Usuario o contraseña incorrectos";
            return conectado ? 0 : 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Comprobar();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Comprobar();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Comprobar();
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("El código del programa está vacío");
            ultimaSalida = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Comprobar();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Comprobar();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Comprobar();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Comprobar();
            string sentencia = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            pStError = empresa == null ? "No hay empresa asignada" : sentencia == "" ? "La sentencia SQL está vacía" : "";
            if (pStError != "")
                return 1;
            pDataOUT = new object[] { empresa, sentencia };
            return 0;
        }
    }
}
