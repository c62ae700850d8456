using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using AppServer;
using KactusAppServerClient;
using Xunit;

namespace KactusAppServerClient.Tests
{
    // Each test hosts the stand-in server on its class's own port and logs in as the COM caller does.
    public abstract class ConServidor : IDisposable
    {
        protected readonly string puerto;
        protected Servidor servidor;
        protected readonly AppServerClient Cliente = new AppServerClient();
        protected object Owner;

        /// <summary>
        /// xUnit builds a new instance per test, so every test gets a freshly started host and
        /// client. The distinct ports let classes that xUnit runs in parallel host their servers at
        /// the same time.
        /// </summary>
        protected ConServidor(string puerto)
        {
            this.puerto = puerto;
            servidor = Servidor.Iniciar(puerto, "secreto");
            Cliente.Set_Appserver("localhost", puerto);
        }

        protected int Login(string clave, out object datos, out string error)
        {
            return Cliente.ProgramLogin(new object[] { "admin", clave }, out datos, out error);
        }

        protected void Login()
        {
            object datos;
            string error;
            Assert.Equal(0, Login("secreto", out datos, out error));
        }

        /// <summary>
        /// Abort drops the host and its open sessions. The new host on the same port starts with
        /// empty Tablas and Parametros, while the client still holds its old channel.
        /// </summary>
        protected void Reiniciar(string clave)
        {
            servidor.Abort();
            servidor = Servidor.Iniciar(puerto, clave);
        }

        protected static byte[] Paquete(string texto)
        {
            return Encoding.UTF8.GetBytes(texto);
        }

        /// <summary>
        /// DisposeTests has already disposed the client once, so this second Dispose is expected
        /// not to throw.
        /// </summary>
        public void Dispose()
        {
            Cliente.Dispose();
            servidor.Abort();
        }
    }

    public class LoginTests : ConServidor
    {
        public LoginTests() : base("18501") { }

        [Fact]
        public void ProgramLogin_DevuelveLosDatosDelServidor_YRechazaOtraClave()
        {
            object datos;
            string error;
            Assert.Equal(0, Login("secreto", out datos, out error));
            Assert.Equal(new object[] { "admin" }, datos);

            Assert.Equal(1, Login("otra", out datos, out error));
            Assert.Equal("Usuario o contraseña incorrectos", error);

            // After the host restarts, the login is expected to report 1 with some error text
            // rather than throw.
            Reiniciar("secreto");
            Assert.Equal(1, Login("secreto", out datos, out error));
            Assert.NotEqual("", error);
        }
    }

    public class ProveedoresTests : ConServidor
    {
        public ProveedoresTests() : base("18502") { }

        [Fact]
        public void MiembrosMidas_LlevanYTraenLosDatosDelProveedor()
        {
            Login();
            int cantidad;
            Assert.Equal(DBNull.Value, Cliente.AS_ApplyUpdates("EMPLEADOS", Paquete("1;Ana\n2;Luis\n10;Eva"), 0, out cantidad, ref Owner));
            Assert.Equal(0, cantidad);

            object parametros = "p";
            // Asking for 2 of 3 stored records gives RecsOut = min(2, 3) = 2, so only "1;Ana" and
            // "2;Luis" come back.
            Assert.Equal(Paquete("1;Ana\n2;Luis"), Cliente.AS_GetRecords("EMPLEADOS", 2, out cantidad, 0, null, ref parametros, ref Owner));
            Assert.Equal(2, cantidad);
            Assert.Equal("", parametros);

            Assert.Equal("EMPLEADOS", Cliente.AS_GetProviderNames());
            parametros = "ANO=2026";
            Cliente.AS_Execute("EMPLEADOS", "UPDATE", ref parametros, ref Owner);
            Assert.Equal("ANO=2026", Cliente.AS_GetParams("EMPLEADOS", ref Owner));
            // Row "1" is a prefix match, so "1;Ana" and "10;Eva" come back and "2;Luis" does not.
            Assert.Equal(Paquete("1;Ana\n10;Eva"), Cliente.AS_RowRequest("EMPLEADOS", "1", 0, ref Owner));
            Assert.Equal("a,b", Cliente.AS_DataRequest("EMPLEADOS", new object[] { "a", "b" }));
        }

        [Fact]
        public void ValoresDBNull_SeEnvianComoTextoVacio()
        {
            Login();
            int cantidad;
            Cliente.AS_ApplyUpdates("EMPLEADOS", Paquete("1;Ana"), 0, out cantidad, ref Owner);
            object parametros = DBNull.Value;
            Assert.Equal(Paquete("1;Ana"), Cliente.AS_GetRecords("EMPLEADOS", -1, out cantidad, 0, "", ref parametros, ref Owner));
            Assert.Equal("", parametros);
            Assert.Equal("", Cliente.AS_DataRequest("EMPLEADOS", DBNull.Value));

            object salida;
            Assert.Equal(1, Cliente.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
        }

        [Fact]
        public void ErrorDelServidor_LlegaComoCOMException_YLaSesionSigue()
        {
            Login();
            COMException ex = Assert.Throws<COMException>(() => Cliente.AS_GetParams("NOMINA", ref Owner));
            Assert.Equal("Proveedor desconocido: NOMINA", ex.Message);
            // This host has no tables, hence the empty text. The call succeeding shows the fault
            // left the session usable.
            Assert.Equal("", Cliente.AS_GetProviderNames());
        }
    }

    public class ProductoTests : ConServidor
    {
        public ProductoTests() : base("18503") { }

        [Fact]
        public void LlamadasDelProducto_DevuelvenLasRespuestasDelServidor()
        {
            Login();
            object salida;
            string error;
            Assert.Equal(2, Cliente.Generic(new object[] { "x", "y" }, out salida));
            Assert.Equal(new object[] { "x", "y" }, salida);
            Assert.InRange(Cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Cliente.ActualizarSalidas("NMNOMINA");
            Cliente.BuscarPathProgramaArreglo(new object[] { "NMNOMINA", "BIEMPLEA" }, "/K", "A", "admin", out salida);
            Assert.Equal(new object[] { "NMNOMINA.exe /K", "BIEMPLEA.exe /K" }, salida);
            Assert.Equal(3, Cliente.GenerarRMT(new object[] { "2026", "12", "1" }));

            // The company is stored per session, and EjecutarSQL echoes it back.
            Cliente.AsignaEmpresa(new object[] { "420" });
            Assert.Equal(0, Cliente.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "420", "SELECT 1" }, salida);
        }

        [Fact]
        public void EjecutarSQL_SinEmpresa_DevuelveUnoYElError()
        {
            Login();
            object salida;
            string error;
            Assert.Equal(1, Cliente.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal("No hay empresa asignada", error);
        }
    }

    public class ReconexionTests : ConServidor
    {
        public ReconexionTests() : base("18504") { }

        [Fact]
        public void TrasReiniciarElServidor_InicianSesionDeNuevoYReintentan()
        {
            Login();
            Reiniciar("secreto");
            // The table is seeded only after the restart because the new host starts empty.
            // Success means the client logged in again on the new host and repeated the request.
            servidor.Tablas["EMPLEADOS"] = new List<string> { "1;Ana" };
            int cantidad;
            object parametros = "";
            Assert.Equal(Paquete("1;Ana"), Cliente.AS_GetRecords("EMPLEADOS", -1, out cantidad, 0, "", ref parametros, ref Owner));
        }

        [Fact]
        public void TrasReiniciarConOtraClave_ElReintentoDaElErrorDelServidor()
        {
            Login();
            Reiniciar("otra");
            int cantidad;
            object parametros = "";
            // The retry's login fails against the changed password, and that login message is
            // expected as the exception text.
            COMException ex = Assert.Throws<COMException>(() => Cliente.AS_GetRecords("EMPLEADOS", -1, out cantidad, 0, "", ref parametros, ref Owner));
            Assert.Equal("Usuario o contraseña incorrectos", ex.Message);
        }

        [Fact]
        public void TrasUnTimeout_AS_ApplyUpdatesYEjecutarSQLNoReenvian()
        {
            Login();
            Reiniciar("secreto");
            int cantidad;
            COMException ex = Assert.Throws<COMException>(() => Cliente.AS_ApplyUpdates("EMPLEADOS", Paquete("1;Ana"), 0, out cantidad, ref Owner));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
            // The update never reached the new host, so it was not resent after the failure.
            Assert.False(servidor.Tablas.ContainsKey("EMPLEADOS"));

            // Reconnects and logs in again so EjecutarSQL is checked from a working session
            // against a second restart.
            Cliente.Set_Appserver("localhost", puerto);
            Login();
            Reiniciar("secreto");
            object salida;
            string error;
            ex = Assert.Throws<COMException>(() => Cliente.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
        }

        [Fact]
        public void TrasReiniciar_GenericNoReintentaYDaElMensajeDeInactividad()
        {
            Login();
            Reiniciar("secreto");
            object salida;
            COMException ex = Assert.Throws<COMException>(() => Cliente.Generic(new object[] { "x" }, out salida));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
        }
    }

    public class DisposeTests : ConServidor
    {
        public DisposeTests() : base("18505") { }

        [Fact]
        public void Dispose_CierraElCanal_YAntesDeSetAppserverNoHaceNada()
        {
            // A client whose Set_Appserver was never called is expected to dispose without error.
            new AppServerClient().Dispose();

            Login();
            Cliente.Dispose();
            object salida;
            Assert.Throws<COMException>(() => Cliente.Generic(new object[] { "x" }, out salida));
        }
    }
}
