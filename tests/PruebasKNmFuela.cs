/*
 * Each test gets a new class instance from xUnit, so the constructor opens a ServidorKNmFuela host
 * on a fresh port and Dispose closes it. The fields datos and txtError receive the out values of
 * whatever call ran last, and the asserts read them afterwards. Because the service keeps one
 * instance per session, Reiniciar drops the session that holds the login flag and the stored
 * providers. The tests then check how KNmFuela behaves against that new, logged-out session.
 * Faults raised by the server are expected to reach the caller as COMException.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmFuelaBD;
using Xunit;

namespace KNmFuelaBD.Tests
{
    /// <summary>
    /// Each test opens the stand-in server on its own free port of localhost and drives KNmFuela as
    /// the desktop program does: Set_Appserver, ProgramLogin, then the call under test.
    /// </summary>
    public class PruebasKNmFuela : IDisposable
    {
        /// <summary>
        /// ServidorKNmFuela never sends this text, so the tests expect KNmFuela itself to report it
        /// when a call finds its session gone.
        /// </summary>
        private const String Inactividad = "El tiempo de inactividad ha sido superado";
        private readonly Int32 puerto;
        private ServiceHost host;
        private readonly KNmFuela kNmFuela = new KNmFuela();
        private Object datos;
        private String txtError;

        public PruebasKNmFuela()
        {
            // Binding to port 0 makes the system pick an unused port, and the listener is stopped
            // at once so that Abrir can take the same port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServidorKNmFuela.Abrir(puerto);
            // This only points KNmFuela at the host without logging in, which is why
            // UnaFallaDelServidor can call Generic on a session that has not logged in.
            kNmFuela.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            host.Close();
        }

        private Int32 Ingresar(String usuario)
        {
            // The password is fixed, so only the user decides the result: an empty user fails the
            // server's check and returns 1 with its error text.
            return kNmFuela.ProgramLogin(new Object[] { usuario, "clave" }, out datos, out txtError);
        }

        /// <summary>
        /// Drops the session: the host closes and a new one opens on the same port. Close, not
        /// Abort: under Mono, Abort can leave an accept running that ends the test process.
        /// </summary>
        private void Reiniciar()
        {
            host.Close();
            // The new host starts a new session whose ingresado is false and whose provider
            // dictionary is empty.
            host = ServidorKNmFuela.Abrir(puerto);
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElErrorDelServidor()
        {
            Assert.Equal(0, Ingresar("ana"));
            // On success the server returns an array holding just the user it received.
            Assert.Equal(new Object[] { "ana" }, (Object[])datos);
            Assert.Equal(1, Ingresar(""));
            Assert.Equal("El usuario o la contraseña están vacíos", txtError);
        }

        [Fact]
        public void Generic_DevuelveLosDatosYSuCantidad()
        {
            Ingresar("ana");
            Assert.Equal(2, kNmFuela.Generic(new Object[] { "a", 7 }, out datos));
            Assert.Equal(new Object[] { "a", 7 }, (Object[])datos);
            // KNmFuela is expected to send DBNull as a one-item array holding "", which the server
            // echoes back with a count of 1.
            Assert.Equal(1, kNmFuela.Generic(DBNull.Value, out datos));
            Assert.Equal(new Object[] { "" }, (Object[])datos);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            Ingresar("ana");
            // The server is in the same process and uses DateTime.Now, so a one-minute window
            // either way is enough.
            Assert.InRange(kNmFuela.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasAsignaEmpresaYGenerarRMT_LleganAlServidor()
        {
            Ingresar("ana");
            StringWriter consola = new StringWriter();
            // The host runs in this process, so its Console.WriteLine calls land in this writer.
            Console.SetOut(consola);
            kNmFuela.ActualizarSalidas("PROG1");
            kNmFuela.AsignaEmpresa(new Object[] { "EMP1" });
            // GenerarRMT returns the number of items received: 3 here.
            Assert.Equal(3, kNmFuela.GenerarRMT(new Object[] { "a", "b", "c" }));
            Assert.Contains("ActualizarSalidas: PROG1", consola.ToString());
            Assert.Contains("AsignaEmpresa: EMP1", consola.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnaRutaPorPrograma()
        {
            Ingresar("ana");
            kNmFuela.BuscarPathProgramaArreglo(new Object[] { "nomina", "personal" }, "", "U", "ana", out datos);
            // The server appends ".exe" to each program name, one path per item in the same order.
            Assert.Equal(new Object[] { "nomina.exe", "personal.exe" }, (Object[])datos);
        }

        [Fact]
        public void EjecutarSQL_DevuelveLasFilasOElError()
        {
            Ingresar("ana");
            Assert.Equal(0, kNmFuela.EjecutarSQL(new Object[] { "SELECT 1", "x" }, out datos, out txtError));
            Assert.Equal(new Object[] { "SELECT 1", "x" }, (Object[])datos);
            // An empty first item, the SQL text, makes the server return 1 with its error.
            Assert.Equal(1, kNmFuela.EjecutarSQL(new Object[] { "" }, out datos, out txtError));
            Assert.Equal("La sentencia SQL está vacía", txtError);
        }

        [Fact]
        public void AS_ApplyUpdates_GuardaLoQueDevuelvenAS_GetRecordsYAS_GetProviderNames()
        {
            Ingresar("ana");
            Int32 errores, registros;
            Object propietario = null, parametros = new Object[] { "p" };
            // The server returns null, but the test expects KNmFuela to hand back DBNull.Value
            // instead.
            Assert.Equal(DBNull.Value, kNmFuela.AS_ApplyUpdates("clientes", "delta", -1, out errores, ref propietario));
            // The previous call stored "delta" under "clientes" in this session, so it is returned
            // and RecsOut is 1.
            Assert.Equal("delta", kNmFuela.AS_GetRecords("clientes", -1, out registros, 0, "", ref parametros, ref propietario));
            Assert.Equal(1, registros);
            // ServidorKNmFuela never assigns Params in AS_GetRecords, so this empty string is
            // expected from KNmFuela's side.
            Assert.Equal("", parametros);
            Assert.Equal("clientes", kNmFuela.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetRecords_ConParamsDBNullYSinComando_DevuelveParamsVacio()
        {
            Ingresar("ana");
            Int32 registros;
            Object propietario = null, parametros = DBNull.Value;
            // Nothing is stored for "clientes" in this session, so the result is null even with a
            // null command and DBNull params.
            Assert.Null(kNmFuela.AS_GetRecords("clientes", -1, out registros, 0, null, ref parametros, ref propietario));
            Assert.Equal("", parametros);
        }

        [Fact]
        public void AS_DataRequestRowRequestGetParamsYExecute_PasanSusValores()
        {
            Ingresar("ana");
            Object propietario = "dueño", parametros = null;
            Assert.Equal("x", kNmFuela.AS_DataRequest("p", new Object[] { "x" }));
            // The server returns Data[0], so as with Generic the test expects DBNull to be sent as
            // { "" }.
            Assert.Equal("", kNmFuela.AS_DataRequest("p", DBNull.Value));
            Assert.Equal("fila", kNmFuela.AS_RowRequest("p", "fila", 0, ref propietario));
            Assert.Equal("dueño", kNmFuela.AS_GetParams("p", ref propietario));
            kNmFuela.AS_Execute("p", "comando", ref parametros, ref propietario);
            // The server copies CommandText into Params.
            Assert.Equal("comando", parametros);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Ingresar("ana");
            kNmFuela.Dispose();
            // Once disposed, a call is expected to fail as COMException rather than reach the
            // server.
            Assert.Throws<COMException>(() => kNmFuela.Generic(new Object[] { "a" }, out datos));
        }

        [Fact]
        public void UnaFallaDelServidor_LlegaComoCOMExceptionConSuTexto()
        {
            // No login was made, so VerificarIngreso throws a FaultException, and the test expects
            // its text unchanged as the COMException message.
            COMException error = Assert.Throws<COMException>(() => kNmFuela.Generic(new Object[] { "a" }, out datos));
            Assert.Equal("La sesión no ha ingresado al servidor", error.Message);
        }

        [Fact]
        public void TrasPerderLaSesion_AS_GetRecordsYEjecutarSQL_ReconectanEIngresanDeNuevo()
        {
            Ingresar("ana");
            Int32 registros;
            Object propietario = null, parametros = "";
            Reiniciar();
            // The new session has stored nothing, so null proves the call went through the new
            // session after logging in again.
            Assert.Null(kNmFuela.AS_GetRecords("clientes", -1, out registros, 0, "", ref parametros, ref propietario));
            Reiniciar();
            // EjecutarSQL is expected to log in again on its own and then echo its items back.
            Assert.Equal(0, kNmFuela.EjecutarSQL(new Object[] { "SELECT 1" }, out datos, out txtError));
            Assert.Equal(new Object[] { "SELECT 1" }, (Object[])datos);
        }

        [Fact]
        public void TrasPerderLaSesion_GenericBuscarFechaServidorYAS_Execute_Fallan()
        {
            Ingresar("ana");
            Object propietario = null, parametros = null;
            Reiniciar();
            Assert.Contains(Inactividad, Assert.Throws<COMException>(() => kNmFuela.Generic(new Object[] { "a" }, out datos)).Message);
            // After the failure, the test points KNmFuela at the host again before logging in,
            // just as it did at the start.
            kNmFuela.Set_Appserver("localhost", puerto.ToString());
            Ingresar("ana");
            Reiniciar();
            Assert.Contains(Inactividad, Assert.Throws<COMException>(() => kNmFuela.BuscarFechaServidor()).Message);
            kNmFuela.Set_Appserver("localhost", puerto.ToString());
            Ingresar("ana");
            Reiniciar();
            // For AS_Execute, only the exception type is checked, not its message.
            Assert.Throws<COMException>(() => kNmFuela.AS_Execute("p", "comando", ref parametros, ref propietario));
        }

        [Fact]
        public void TrasPerderLaSesion_UnIngresoRechazadoLlegaComoCOMException()
        {
            // The login is rejected, so when EjecutarSQL logs in again after the restart it is
            // rejected too. The server's login error is expected as the COMException message.
            Ingresar("");
            Reiniciar();
            COMException error = Assert.Throws<COMException>(() => kNmFuela.EjecutarSQL(new Object[] { "SELECT 1" }, out datos, out txtError));
            Assert.Equal("El usuario o la contraseña están vacíos", error.Message);
        }
    }
}
