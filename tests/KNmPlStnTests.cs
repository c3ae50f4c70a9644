using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KNmPlStnBD.Tests
{
    // Each test hosts the stand-in application server on its own loopback port and reaches it
    // through KNmPlStn, ServiceWrapper and WCF as the library joins them.
    public class KNmPlStnTests : IDisposable
    {
        const string Usuario = "admin";
        const string Clave = "clave";
        readonly int puerto;
        ServiceHost host;
        readonly KNmPlStn servidor = new KNmPlStn();

        public KNmPlStnTests()
        {
            // Port 0 makes the system pick a free port; the listener is stopped at once so the
            // service host can bind that same port.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = KNmPlStnWCF.Host(puerto, Usuario, Clave);
            servidor.Set_Appserver("localhost:" + puerto, "KNmPlStnWCF");
        }

        public void Dispose()
        {
            // Abort ends the host at once, without waiting for open sessions to close.
            host.Abort();
        }

        /// <summary>
        /// The input is typed object, as in the COM signature, so a test can pass something that is
        /// not an object array (see the last call in the login test).
        /// </summary>
        int Login(object entrada, out object datos, out string error)
        {
            return servidor.ProgramLogin(entrada, out datos, out error);
        }

        void Ingresa()
        {
            object datos;
            string error;
            Assert.Equal(2, Login(new object[] { Usuario, Clave }, out datos, out error));
        }

        void Reinicia(string clave)
        {
            // Aborting the host drops the client's channel and the server's session, and with it
            // the logged-in flag that every operation but ProgramLogin checks; the new host may
            // accept a different password.
            host.Abort();
            host = KNmPlStnWCF.Host(puerto, Usuario, clave);
        }

        [Fact]
        public void ProgramLogin_AnswersTheServersResult()
        {
            object datos;
            string error;
            Assert.Equal(1, Login(new object[] { Usuario, "otra" }, out datos, out error));
            Assert.Contains(Usuario, error);

            Assert.Equal(2, Login(new object[] { Usuario, Clave }, out datos, out error));
            Assert.Equal(Usuario, ((object[])datos)[0]);

            // A plain string in place of the object array is expected to fail as a COMException.
            Assert.Throws<COMException>(() => Login(Usuario, out datos, out error));
        }

        [Fact]
        public void ApplyUpdates_ThenGetRecords_ReadsThePacketBack()
        {
            Ingresa();
            object owner = null;
            object parametros = DBNull.Value;
            int errores, registros;
            var paquete = new byte[] { 1, 2, 3 };

            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("dspPrueba", paquete, 0, out errores, ref owner));
            Assert.Equal(0, errores);

            Assert.Equal(paquete, servidor.AS_GetRecords("dspPrueba", -1, out registros, 0, null, ref parametros, ref owner));
            Assert.Equal(1, registros);
            Assert.Equal("", owner);
            Assert.Equal("", parametros);

            // A scalar 5 gives the same count and the same empty-string Params as DBNull did.
            parametros = 5;
            servidor.AS_GetRecords("dspPrueba", -1, out registros, 0, "select", ref parametros, ref owner);
            Assert.Equal(1, registros);
            Assert.Equal("select", owner);
            Assert.Equal("", parametros);

            // Contains rather than Equals: the provider table lives for the whole process, so it
            // may hold names written by other tests.
            Assert.Contains("dspPrueba", (string)servidor.AS_GetProviderNames());
        }

        [Fact]
        public void ProviderRequests_BringBackTheServersAnswer()
        {
            Ingresa();
            object owner = "dueno";
            object parametros = "p1";

            Assert.Equal("AS_DataRequest {\"dspPrueba\", {\"\"}}", servidor.AS_DataRequest("dspPrueba", DBNull.Value));
            Assert.Equal("AS_RowRequest {\"dspPrueba\", \"fila\", 3, \"dueno\"}", servidor.AS_RowRequest("dspPrueba", "fila", 3, ref owner));
            Assert.Equal("AS_GetParams {\"dspPrueba\", \"dueno\"}", servidor.AS_GetParams("dspPrueba", ref owner));
            servidor.AS_Execute("dspPrueba", "update", ref parametros, ref owner);
            // AS_Execute hands its answer back through the ref Params argument, not through a
            // return value.
            Assert.Equal("AS_Execute {\"dspPrueba\", \"update\", \"p1\", \"dueno\"}", parametros);
        }

        [Fact]
        public void Procedures_BringBackWhatTheServerComputed()
        {
            Ingresa();
            object salida;
            string error;
            var entrada = new object[] { "a", 2 };

            // Generic and EjecutarSQL echo their input and return its length, 2 here.
            Assert.Equal(2, servidor.Generic(entrada, out salida));
            Assert.Equal(entrada, (object[])salida);
            Assert.Equal(2, servidor.EjecutarSQL(entrada, out salida, out error));
            Assert.Equal(entrada, (object[])salida);
            Assert.Equal("", error);
            Assert.Equal(2, servidor.GenerarRMT(entrada));
            servidor.BuscarPathProgramaArreglo(new object[] { "NM001" }, "", "U", Usuario, out salida);
            Assert.Equal(new object[] { "programas/NM001.exe" }, (object[])salida);
            servidor.AsignaEmpresa(entrada);
            servidor.ActualizarSalidas("NM001");
            // Server and test share one machine, so a minute each way is enough slack for the
            // clock.
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void LostSession_IsRebuiltWithTheLastLogin()
        {
            Ingresa();
            object owner = null, parametros = DBNull.Value;
            int registros;

            // The restarted session is not logged in, so this read succeeding means KNmPlStn
            // logged in again with the last user and password.
            Reinicia(Clave);
            servidor.AS_GetRecords("dspPrueba", -1, out registros, 0, "", ref parametros, ref owner);
            Assert.Equal(1, registros);

            Reinicia("cambiada");
            var ex = Assert.Throws<COMException>(() => servidor.AS_GetRecords("dspPrueba", -1, out registros, 0, "", ref parametros, ref owner));
            Assert.Contains(Usuario, ex.Message);
        }

        [Fact]
        public void TimedOutWrites_AreNotSentAgain()
        {
            object owner = null, salida;
            int errores;
            string error;

            // Reads are retried after a lost session, but writes are expected to fail with the
            // timeout message instead of being sent again.
            Ingresa();
            Reinicia(Clave);
            var ex = Assert.Throws<COMException>(() => servidor.AS_ApplyUpdates("dspPrueba", new byte[] { 1 }, 0, out errores, ref owner));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);

            // The server is set again and the login repeated before the EjecutarSQL case, so that
            // case begins from a new login.
            servidor.Set_Appserver("localhost:" + puerto, "KNmPlStnWCF");
            Ingresa();
            Reinicia(Clave);
            ex = Assert.Throws<COMException>(() => servidor.EjecutarSQL(new object[] { "update" }, out salida, out error));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        [Fact]
        public void Errors_ReachTheComCaller()
        {
            object salida;
            string error;
            var ex = Assert.Throws<COMException>(() => servidor.Generic(DBNull.Value, out salida));
            Assert.Contains("Sesion sin ingreso", ex.Message);

            Ingresa();
            // A second client holds its own logged-in session when the host goes away.
            var otro = new KNmPlStn();
            otro.Set_Appserver("localhost:" + puerto, "KNmPlStnWCF");
            otro.ProgramLogin(new object[] { Usuario, Clave }, out salida, out error);
            host.Abort();
            ex = Assert.Throws<COMException>(() => servidor.Generic(DBNull.Value, out salida));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            // With nothing listening, ProgramLogin is expected to return 0 with an error text
            // instead of throwing.
            Assert.Equal(0, otro.ProgramLogin(new object[] { Usuario, Clave }, out salida, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            object salida;
            // A call after Dispose is expected to fail with ObjectDisposedException named in the
            // COMException message.
            servidor.Dispose();
            var ex = Assert.Throws<COMException>(() => servidor.Generic(DBNull.Value, out salida));
            Assert.Contains("ObjectDisposedException", ex.Message);
        }
    }
}
