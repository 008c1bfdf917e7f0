/*
 * Runs KNmPxicb against AppServerStub, which is hosted in this process on a free loopback port, so
 * every call crosses a real net.tcp channel. xUnit creates the class anew for each test, so each
 * test gets a fresh host, and Dispose aborts it. Rows and params live in the stub's static
 * dictionaries and outlast host restarts, so each test uses its own provider name. The tests pin
 * down how values are converted on the way, how a lost session is recovered, and how server errors
 * reach the caller as COMException.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KNmPxicbBD.Tests
{
    public class KNmPxicbTests : IDisposable
    {
        const string Servicio = "KNmPxicbWCF";
        readonly string g_direccion;
        ServiceHost g_host;

        public KNmPxicbTests()
        {
            // Listening on port 0 makes the system pick a free port. The listener only serves to
            // learn that number and is stopped so AppServerStub can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            g_direccion = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            g_host = AppServerStub.Abrir(g_direccion, Servicio);
        }

        public void Dispose()
        {
            // Abort ends the host at once instead of waiting for open client sessions to close.
            g_host.Abort();
        }

        KNmPxicb Conectar()
        {
            var app = new KNmPxicb();
            app.Set_Appserver(g_direccion, Servicio);
            object dataOut;
            string error;
            // AppServerStub answers 0 to any nonempty user and password, and it marks only this
            // session as logged in.
            Assert.Equal(0, app.ProgramLogin(new object[] { "usuario", "clave" }, out dataOut, out error));
            return app;
        }

        [Fact]
        public void ApplyUpdatesStoresRowsThatGetRecordsReadsBack()
        {
            var app = Conectar();
            int errorCount, recsOut;
            object ownerData = null, parms = DBNull.Value;
            object result = app.AS_ApplyUpdates("Aplicar", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } },
                0, out errorCount, ref ownerData);
            // AppServerStub returns null here, so the client is expected to turn a null result
            // into DBNull.Value.
            Assert.Equal(DBNull.Value, result);
            Assert.Equal(0, errorCount);

            var rows = (object[])app.AS_GetRecords("Aplicar", -1, out recsOut, 0, null, ref parms, ref ownerData);
            Assert.Equal(2, recsOut);
            Assert.Equal(new object[] { 2, "Luis" }, rows[1]);
        }

        [Fact]
        public void ProgramLoginReturnsDataOrTheErrorOfAnEmptyUser()
        {
            var app = new KNmPxicb();
            app.Set_Appserver(g_direccion, Servicio);
            object dataOut;
            string error;
            // An empty user gives 1 and an error text. The same client can then log in, and
            // dataOut holds just the user name.
            Assert.Equal(1, app.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
            Assert.NotEmpty(error);
            Assert.Equal(0, app.ProgramLogin(new object[] { "usuario", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "usuario" }, dataOut);
        }

        [Fact]
        public void GetRecordsSendsParamsAsAnArrayAndClearsThem()
        {
            var app = Conectar();
            int errorCount, recsOut;
            object ownerData = null, parms = 5;
            app.AS_ApplyUpdates("Leer", new object[] { "a", "b", "c" }, 0, out errorCount, ref ownerData);

            // With three rows stored, Count 2 gives the first two.
            Assert.Equal(new object[] { "a", "b" }, app.AS_GetRecords("Leer", 2, out recsOut, 0, "", ref parms, ref ownerData));
            Assert.Equal(2, recsOut);
            // The ref Params comes back as an empty string. AS_GetParams shows that the server
            // received the int 5 wrapped in a one-element array.
            Assert.Equal("", parms);
            Assert.Equal(new object[] { 5 }, app.AS_GetParams("Leer", ref ownerData));

            parms = DBNull.Value;
            app.AS_GetRecords("Leer", -1, out recsOut, 0, null, ref parms, ref ownerData);
            Assert.Equal(3, recsOut);
            // DBNull.Value reaches the server as an array holding one empty string, which replaces
            // the params kept for this provider.
            Assert.Equal(new object[] { "" }, app.AS_GetParams("Leer", ref ownerData));
        }

        [Fact]
        public void ProviderNamesListProvidersAndExecuteLeavesParams()
        {
            var app = Conectar();
            int errorCount;
            object ownerData = null, parms = new object[] { "x", 7 };
            app.AS_ApplyUpdates("Nombres", new object[] { 1 }, 0, out errorCount, ref ownerData);
            // Provider names are shared by all tests, so the list is only checked to contain this
            // one.
            Assert.Contains("Nombres", (object[])app.AS_GetProviderNames());

            app.AS_Execute("Nombres", "UPDATE", ref parms, ref ownerData);
            // A value that is already an array is sent as it is, not wrapped again.
            Assert.Equal(new object[] { "x", 7 }, app.AS_GetParams("Nombres", ref ownerData));
        }

        [Fact]
        public void DataAndRowRequests()
        {
            var app = Conectar();
            int errorCount;
            object ownerData = null;
            Assert.Equal(new object[] { 1, "dos" }, app.AS_DataRequest("Datos", new object[] { 1, "dos" }));
            Assert.Equal(new object[] { "" }, app.AS_DataRequest("Datos", DBNull.Value));

            app.AS_ApplyUpdates("Filas", new object[] { "cero", "uno" }, 0, out errorCount, ref ownerData);
            // AppServerStub indexes the provider's rows by the Row value, so 1 gives the second
            // row.
            Assert.Equal("uno", app.AS_RowRequest("Filas", 1, 0, ref ownerData));
        }

        [Fact]
        public void GenericSendsDataInAndReturnsDataOut()
        {
            var app = Conectar();
            object dataOut;
            Assert.Equal(2, app.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, dataOut);
            // DBNull.Value becomes a one-element array, so the returned count is 1.
            Assert.Equal(1, app.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void ProgramCallsReachTheServer()
        {
            var app = Conectar();
            object dataOut;
            Assert.InRange(app.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            app.BuscarPathProgramaArreglo(new object[] { "nomina", "personal" }, "programas", "A", "usuario", out dataOut);
            // AppServerStub joins the folder to each name with Path.Combine, so the expected
            // values use it too and match the platform's separator.
            Assert.Equal(new object[] { Path.Combine("programas", "nomina"), Path.Combine("programas", "personal") }, dataOut);

            app.ActualizarSalidas("PROG01");
            Assert.Equal("PROG01", AppServerStub.g_salidas);
            app.AsignaEmpresa(new object[] { "EMP", 3 });
            Assert.Equal(new object[] { "EMP", 3 }, AppServerStub.g_empresa);

            Assert.Equal(3, app.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQLReturnsResultDataAndError()
        {
            var app = Conectar();
            object dataOut;
            string error;
            Assert.Equal(0, app.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            Assert.Equal(1, app.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.NotEmpty(error);
        }

        void ReiniciarServidor()
        {
            // The new host keeps the static rows but starts with no sessions, so every old channel
            // is cut.
            g_host.Abort();
            g_host = AppServerStub.Abrir(g_direccion, Servicio);
        }

        [Fact]
        public void LostSessionIsRebuiltAndRetriedOnce()
        {
            var app = Conectar();
            var otro = Conectar();
            int errorCount, recsOut;
            object ownerData = null, parms = DBNull.Value, dataOut;
            string error;
            app.AS_ApplyUpdates("Sesion", new object[] { "fila" }, 0, out errorCount, ref ownerData);

            ReiniciarServidor();
            // This call succeeds only if the client opens a new channel, logs in again and repeats
            // the call. The row written before the restart is still there.
            Assert.Equal(new object[] { "fila" }, app.AS_GetRecords("Sesion", -1, out recsOut, 0, "", ref parms, ref ownerData));
            ReiniciarServidor();
            Assert.Equal(0, app.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 2" }, dataOut);

            ReiniciarServidor();
            // After a third restart, both clients are expected to fail. The message is the
            // exception type name followed by the fixed text: directly for app, and after two
            // spaces for otro, which made no call after logging in.
            Assert.Matches(@"^System\.[\w.]+ExceptionEl tiempo de inactividad ha sido superado",
                Assert.Throws<COMException>(() => app.Generic(new object[] { 1 }, out dataOut)).Message);
            Assert.Matches(@"^System\.[\w.]+Exception  El tiempo de inactividad ha sido superado",
                Assert.Throws<COMException>(() => otro.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ErrorsReachTheCallerAsComExceptions()
        {
            var sinLogin = new KNmPxicb();
            sinLogin.Set_Appserver(g_direccion, Servicio);
            int errorCount, recsOut;
            object ownerData = null, parms = "";
            // Without ProgramLogin, the stub's fault naming ProgramLogin arrives inside a
            // COMException. The check runs before any row is added, so Vacio stays empty.
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(
                () => sinLogin.AS_ApplyUpdates("Vacio", new object[] { 1 }, 0, out errorCount, ref ownerData)).Message);

            var app = Conectar();
            Assert.Contains("Vacio", Assert.Throws<COMException>(
                () => app.AS_GetRecords("Vacio", -1, out recsOut, 0, "", ref parms, ref ownerData)).Message);
            Assert.Contains("Vacio", Assert.Throws<COMException>(() => app.AS_RowRequest("Vacio", 0, 0, ref ownerData)).Message);

            // Unlike Params, a plain int here is expected to fail with InvalidCastException, whose
            // type name leads the message.
            Assert.StartsWith("System.InvalidCastException", Assert.Throws<COMException>(() => app.AS_DataRequest("Datos", 5)).Message);
            Assert.StartsWith("System.InvalidCastException", Assert.Throws<COMException>(() => app.GenerarRMT("texto")).Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            // Dispose must not throw on a client that never connected.
            new KNmPxicb().Dispose();

            var app = Conectar();
            app.Dispose();
            object dataOut;
            // After Dispose, a call is expected to throw rather than reconnect as it does after a
            // restart.
            Assert.Throws<COMException>(() => app.Generic(new object[] { 1 }, out dataOut));
        }
    }
}
