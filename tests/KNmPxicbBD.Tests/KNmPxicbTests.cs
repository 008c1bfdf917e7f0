using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmPxicbBD;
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
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            g_direccion = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            g_host = AppServerStub.Abrir(g_direccion, Servicio);
        }

        public void Dispose()
        {
            g_host.Abort();
        }

        KNmPxicb Conectar()
        {
            var app = new KNmPxicb();
            app.Set_Appserver(g_direccion, Servicio);
            object dataOut;
            string error;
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
            Assert.Equal(DBNull.Value, result);
            Assert.Equal(0, errorCount);

            var rows = (object[])app.AS_GetRecords("Aplicar", -1, out recsOut, 0, null, ref parms, ref ownerData);
            Assert.Equal(2, recsOut);
            Assert.Equal(new object[] { 2, "Luis" }, rows[1]);
        }
    }
}
