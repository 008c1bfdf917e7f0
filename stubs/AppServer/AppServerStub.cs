// Stand-in for the app server, which can't be had: it serves the project's own contract
// ServiceReference.IKNmPxicbWCF in memory, computing every answer from what the calls send.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using KactusDiscovery;
using KNmPxicbBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// One instance per session. Rows and params (the last that AS_GetRecords or AS_Execute sent) are
    /// kept per provider name and shared by all sessions; every call but ProgramLogin needs a session
    /// that has logged in.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerStub : IKNmPxicbWCF
    {
        static readonly Dictionary<string, List<object>> g_rows = new Dictionary<string, List<object>>();
        static readonly Dictionary<string, object> g_params = new Dictionary<string, object>();

        /// <summary>
        /// What the last ActualizarSalidas and AsignaEmpresa received, for a test of the same process.
        /// </summary>
        public static string g_salidas;
        public static object[] g_empresa;

        bool g_logueado;

        /// <summary>
        /// Hosts the stand-in at net.tcp://{valueA}/{valueB}, the address Set_Appserver builds.
        /// </summary>
        public static ServiceHost Abrir(string valueA, string valueB)
        {
            var host = new ServiceHost(typeof(AppServerStub));
            var endpoint = host.AddServiceEndpoint(typeof(IKNmPxicbWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + valueA + "/" + valueB);
            KnownTypesOperationBehavior.AgregaTiposConocidos(endpoint.Contract);
            host.Open();
            return host;
        }

        void VerificaLogin()
        {
            if (!g_logueado) throw new FaultException("La sesion no ha iniciado con ProgramLogin");
        }

        List<object> BuscarFilas(string ProviderName)
        {
            VerificaLogin();
            List<object> rows;
            if (!g_rows.TryGetValue(ProviderName, out rows)) throw new FaultException("El proveedor " + ProviderName + " no tiene registros");
            return rows;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            VerificaLogin();
            lock (g_rows)
            {
                if (!g_rows.ContainsKey(ProviderName)) g_rows[ProviderName] = new List<object>();
                g_rows[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (g_rows)
            {
                List<object> rows = BuscarFilas(ProviderName);
                lock (g_params) g_params[ProviderName] = Params;
                object[] records = (Count == -1 ? rows : rows.Take(Count)).ToArray();
                RecsOut = records.Length;
                return records;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            VerificaLogin();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            VerificaLogin();
            lock (g_rows) return g_rows.Keys.ToArray<object>();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            VerificaLogin();
            object parms;
            lock (g_params) g_params.TryGetValue(ProviderName, out parms);
            return parms;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (g_rows) return BuscarFilas(ProviderName)[(int)Row];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            VerificaLogin();
            lock (g_params) g_params[ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = Convert.ToString(pDataIN[0]), password = Convert.ToString(pDataIN[1]);
            if (user == "" || password == "")
            {
                pDataOUT = null;
                pStError = "Usuario o clave vacios";
                return 1;
            }
            g_logueado = true;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            VerificaLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            VerificaLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            VerificaLogin();
            Console.WriteLine("ActualizarSalidas: " + pStCodProg);
            g_salidas = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            VerificaLogin();
            pDataOUT = pArrPrograma.Select(programa => (object)Path.Combine(pStParams, Convert.ToString(programa))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            VerificaLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            VerificaLogin();
            Console.WriteLine("AsignaEmpresa: " + string.Join(", ", pDataIN));
            g_empresa = pDataIN;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            VerificaLogin();
            string sentencia = Convert.ToString(pDataIN[0]);
            if (sentencia == "")
            {
                pDataOUT = null;
                pStError = "La sentencia SQL esta vacia";
                return 1;
            }
            pDataOUT = new object[] { sentencia };
            pStError = "";
            return 0;
        }
    }
}
