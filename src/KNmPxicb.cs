/*
 * Exposes a COM-visible server object that forwards each IKNmPxicb call, and each AS_ call of
 * Midas.IAppServer, to a session-bound WCF channel held in com. On the way in, COM variants are
 * turned into the object[] the contract expects. Set_Appserver must run first to open the channel,
 * and ProgramLogin then logs in and records its input. Service faults and other failures reach the
 * COM caller as COMException. After a communication error, AS_ApplyUpdates, AS_GetRecords,
 * EjecutarSQL, AS_DataRequest, AS_GetProviderNames, AS_GetParams and AS_RowRequest call
 * InicializaServer and retry once; only the first three retry after a timeout too.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KNmPxicbBD
{
    /// <summary>
    /// AutoDual exposes the class members to COM clients under this ProgId and GUID; each instance
    /// owns the channel in com and releases it in Dispose.
    /// </summary>
    [ComVisible(true)]
    [ProgId("KNmPxicbBD.KNmPxicb")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("C5EA3582-EFDD-479E-8BB5-B79228CFF64F")]
    public class KNmPxicb : IKNmPxicb, Midas.IAppServer, IDisposable
    {
        // ReSharper disable once InconsistentNaming
        ServiceReference.IKNmPxicbWCF com;
        /// <summary>
        /// Fixed text, saying the inactivity time was exceeded and asking the user to sign in
        /// again, appended to the exception type name in COMExceptions for failures that are not
        /// retried.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Leaves com null, so Set_Appserver must run before any service call; otherwise the call
        /// hits a NullReferenceException, which the catch-all handler reports as a COMException.
        /// </summary>
        public KNmPxicb()
        {
        }

        /// <summary>
        /// Rebuilds the session after a transport failure. Set_Appserver opens a fresh channel from
        /// the stored values. Because the contract requires a session, ProgramLogin must then
        /// replay the stored login input on the new channel before the retried call can succeed.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // The outputs land in g_data_out and g_Txterror, which only this method reads back.
            int ProgramLoginResult = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);

            // A result of 1, or the integer 0 that ProgramLogin leaves in g_data_out after a
            // communication failure or timeout, is a failed login and stops the retry; any other
            // result lets the retried call go ahead.
            if (ProgramLoginResult == 1 || g_data_out is int)
            {
                // g_Txterror holds either the service's error text or, after a transport failure,
                // the exception message that ProgramLogin stored there.
                throw new COMException( g_Txterror);
            }

        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // Catch order matters: FaultException derives from CommunicationException, so it must
            // come first. Otherwise a service-side fault would trigger a reconnect and repeat the
            // update instead of being reported.
            try
            {

                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result becomes DBNull.Value so the COM caller receives a null variant
                // rather than an empty one.
                if (result == null) return DBNull.Value;
                return result;

            }
            catch (System.ServiceModel.FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // An exception from InicializaServer or from the retried call leaves the method as
                // it is, because the sibling catch clauses don't cover code inside a catch block.
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null) return DBNull.Value;
                return result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null) return DBNull.Value;
                return result;
            }
            catch (Exception e)
            {
                // The type's full name runs straight into the message with no separator, e.g.
                // "System.NullReferenceException" followed directly by its text.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params,
            ref object OwnerData)
        {

            // An empty string replaces a null CommandText and a DBNull Params, so a DBNull Params
            // ends up sent as the one-element array [""].
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";

            object[] parms;

            // An array from the caller is passed as is. Any other value, such as a single string
            // or number, is wrapped in a one-element array because the contract takes object[].
            if (Params is object[] && !(Params is DBNull))
                parms = (object[])Params;
            else
            {
                parms = new object[1];
                parms[0] = Params;
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parms, ref OwnerData);
                // Params always returns to the caller as an empty string; whatever the service
                // writes back into parms is dropped, while RecsOut and OwnerData are passed on.
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parms, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parms, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // Declared outside the try so the reconnect handler can resend the same array.
            object[] parms = null;

            try
            {
                // A non-DBNull Data must already be an object[]. Anything else raises
                // InvalidCastException inside the try, which the last handler reports as a
                // COMException.
                if (!(Data is DBNull))
                    parms = (object[])Data;
                else
                {
                    parms = new object[1];
                    parms[0] = "";
                }

                // Unlike AS_ApplyUpdates, a null result is returned unchanged.
                return com.AS_DataRequest(ProviderName, parms);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parms);
            }
            catch (System.TimeoutException e)
            {
                // Timeouts are not retried here: the caller gets the type name followed by the
                // inactivity text.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Takes no input, so a reconnect and retry simply repeat the same call on the new
                // channel.
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData flows both ways through ref, so after a retry it holds what the second
                // call wrote.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row goes through unconverted because the contract types it as object, not
                // object[].
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // No reconnect is attempted here. A dropped channel surfaces as a COMException
                // with only the communication error's message, and com keeps the failed channel
                // until something rebuilds it.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        /// <summary>
        /// Inputs of the last ProgramLogin and Set_Appserver calls, kept so InicializaServer can
        /// rebuild the channel and log in again. g_data_out and g_Txterror only receive the outputs
        /// of that replayed login.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Returns the service's result code. A communication error or timeout is not thrown: it
        /// returns 0, sets p_data_out to the boxed int 0 and puts the exception message in
        /// p_txtError, the shape InicializaServer tests for.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast so a reconnect replays exactly what the caller sent; a
                // non-array value raises InvalidCastException, reported as a COMException.
                g_data_in = p_data_in;
                object[] dataIN = (object[])p_data_in;
                object[] dataOUT;
                // The contract's out object[] is collected in a local and then assigned to the
                // object out parameter, because C# cannot bind a typed out argument to an object
                // parameter.
                int result = com.ProgramLogin(dataIN, out dataOUT, out p_txtError);
                p_data_out = dataOUT;

                return result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.TimeoutException exc)
            {
                p_data_out = 0;
                p_txtError = exc.Message;
                return 0;
            }
            catch (Exception e)
            {
            	throw new COMException(e.Message);
            }

        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIN;

            // A DBNull input is sent as [""]. The cast in the else branch sits outside the try, so
            // a non-array input escapes as InvalidCastException rather than COMException.
            if (pDataIN is DBNull)
            {
                dataIN = new object[1];
                dataIN[0] = "";
            }
            else
                dataIN = (object[])pDataIN;
            try
            {
                object[] dataOUT;
                int result = com.Generic(dataIN, out dataOUT);
                pDataOUT = dataOUT;
                return result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Generic does not reconnect: both transport errors and timeouts end with the type
                // name and the inactivity text.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                // From here on the messages put two spaces between the type name and the text,
                // unlike the AS_ methods.
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The array cast runs inside the try, so a non-array pArrPrograma comes back as a
                // COMException naming InvalidCastException.
                object[] arrPrograma = (object[])pArrPrograma;
                object[] dataOUT;

                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOUT);

                pDataOUT = dataOUT;

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] dataIN = (object[])pDataIN;
                // Returns the service's int unchanged; a dropped channel is reported without
                // reconnecting.
                return com.GenerarRMT(dataIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] dataIN = (object[])pDataIN;
                // As in GenerarRMT, any failure is reported without reconnecting, so the caller
                // must call Set_Appserver and ProgramLogin again itself.
                com.AsignaEmpresa(dataIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataIN = (object[]) pDataIN;
                object[] dataOUT;

                // pStError is set by the service and passed straight through to the COM caller.
                int result = com.EjecutarSQL(dataIN, out dataOUT, out pStError);

                pDataOUT = dataOUT;

                return result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // After reconnecting, the input is cast again because the dataIN of the try block
                // is out of scope here; pDataOUT and pStError come from the retried call.
                InicializaServer();
                object[] dataIN = (object[]) pDataIN;

                // ReSharper disable once InconsistentNaming
                object[] dataOUT;

                int result = com.EjecutarSQL(dataIN, out dataOUT, out pStError);

                pDataOUT = dataOUT;

                return result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] dataIN = (object[]) pDataIN;
                object[] dataOUT;

                int result = com.EjecutarSQL(dataIN, out dataOUT, out pStError);

                pDataOUT = dataOUT;

                return result;
            }
            catch (Exception e)
            {
            	throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Records both values for InicializaServer, then replaces the channel. The session and
        /// login of the old channel are lost, so ProgramLogin has to run again afterwards.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            var wrapper = new ServiceWrapper<ServiceReference.IKNmPxicbWCF>(valueA, valueB);

            // The old channel is aborted before it is replaced, which releases its connection and
            // session; Close would throw on a faulted channel.
            if (com != null) ((System.ServiceModel.IClientChannel)com).Abort();
            // Every later call goes through this channel until the next Set_Appserver.
            com = wrapper.Channel;

        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted because Close throws on it; otherwise Close shuts
                // the session down in an orderly way.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }
    }
}
