/*
 * Exposes a COM-visible class that forwards each COM call to the session-required WCF contract
 * IRemoteAppService through a single channel. Along the way it turns COM values such as DBNull and
 * single objects into the object arrays the contract expects. Set_Appserver must run first to
 * build the channel, and ProgramLogin records its input so that InicializaServer can rebuild the
 * channel and log in again with the same data. Several methods catch CommunicationException,
 * reconnect through InicializaServer and repeat the call once, while other failures are rethrown
 * as COMException so COM callers see an error. Dispose closes or aborts the channel depending on
 * its state.
 */
using System;
using KNmPasoxBD.ServiceReference;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;
namespace KNmPasoxBD
{
    /// <summary>
    /// Registers the class for COM with a fixed CLSID and ProgId; AutoDual generates a dual class
    /// interface, so COM clients can bind to the public members either early or late.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [GuidAttribute("F1FF3C01-FDF1-4B95-890B-3A5BAE2BB81F")]
    [ProgId("KNmPasoxBD.KNmPasox")]
    public class KNmPasox : IKNmPasox, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// WCF channel created by Set_Appserver and replaced on each reconnect; every forwarding
        /// method dereferences it, so Set_Appserver must be called before any other member.
        /// </summary>
        IRemoteAppService com;
        /// <summary>
        /// Last input passed to ProgramLogin, kept so InicializaServer can replay the login on a
        /// new channel; it stays null until the first login.
        /// </summary>
        object g_data_in = null;
        /// <summary>
        /// Receives the output data of the login that InicializaServer replays.
        /// </summary>
        object g_data_out = null;
        /// <summary>
        /// Error text from the replayed login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused to rebuild the channel on
        /// reconnect.
        /// </summary>
        string g_servidor, g_puerto;
        /// <summary>
        /// Fixed inactivity message appended to the exception type name when a call times out or,
        /// in some methods, loses its connection.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
 
        /// <summary>
        /// Forwards the update to the service and maps a null result to DBNull.Value so the COM
        /// caller receives a database-null value.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object cur = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (cur == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return cur;
                }
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must come
                // before the CommunicationException one; service-side faults are reported without
                // reconnecting.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The channel is rebuilt and logged in again, then the update is sent once more
                // with the same arguments.
                InicializaServer();
                object cur = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (cur == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return cur;
                }
            }
            catch (TimeoutException ex)
            {
                // A timeout still rebuilds the channel so the next call starts on a fresh one, but
                // this call fails with the type name plus the inactivity message.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalises the COM arguments before forwarding: a null CommandText becomes an empty
        /// string and Params is always sent to the service as an object array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull becomes an empty string, which the next step wraps, so the service receives
            // the one-element array {""}.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] ParamsArreglo;
            // An array is passed as is; any other value is wrapped in a one-element array, so
            // Params = 5 is sent as {5}.
            if (Params is object[])
            {
                ParamsArreglo = (object[])Params;
            }
            else
            {
                ParamsArreglo = new object[1];
                ParamsArreglo[0] = Params;
            }
            try
            {
                object cur = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsArreglo, ref OwnerData);
                // After a successful call Params is reset to an empty string for the caller; the
                // array passed by ref to the service is not copied back into Params.
                Params = "";
                return cur;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object cur = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsArreglo, ref OwnerData);

                Params = "";
                return cur;
            }
            catch (TimeoutException)
            {
                // Unlike most other methods, a timeout here also triggers a reconnect and one
                // retry.
                InicializaServer();
                object cur = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsArreglo, ref OwnerData);
                Params = "";
                return cur;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Data must be DBNull or an object array; the cast runs before the try, so any other type
        /// raises InvalidCastException straight to the caller.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] DataArreglo;
            if (Data is System.DBNull == false)
            {
                DataArreglo = (object[])Data;
            }
            else
            {
                // DBNull is sent as the one-element array {""}.
                DataArreglo = new object[1];
                DataArreglo[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, DataArreglo);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect and retry once; a timeout in this method is reported without
                // reconnecting.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, DataArreglo);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same reconnect-and-retry handling as AS_DataRequest, with no arguments to normalise.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData travels by ref to the service and back to the COM caller unchanged by this
        /// class.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded without conversion, unlike the array arguments of AS_GetRecords and
        /// AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The only AS_ method that does not reconnect on a connection failure; the WCF message is
        /// passed through unchanged as the COMException text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Logs in on the current channel and returns the service's result code. Connection
        /// failures and timeouts are not thrown: they return 0, with p_data_out set to 0 and the
        /// exception message in p_txtError.
        /// </summary>
        public Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast so InicializaServer can replay this login after a
                // reconnect; it is kept even if the cast or the call then fails.
                this.g_data_in = p_data_in;
                // p_data_in must be an object array; any other type ends in the general handler as
                // a COMException.
                object[] dataIN = (object[])p_data_in;
                object[] dataOUT;
                Int32 i = com.ProgramLogin(dataIN, out dataOUT, out p_txtError);
                p_data_out = dataOUT;
                return i;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as {""}; any other value must be an object array, cast before the
        /// try. Connection failures are reported with the inactivity message and no reconnect.
        /// </summary>
        public Int32 Generic(object pDataIN, out object pDataOUT)
        {
            object[] DataIN;
            if (pDataIN is DBNull)
            {
                DataIN = new object[1];
                DataIN[0] = "";
            }
            else
            {
                DataIN = (object[])pDataIN;
            }
            try
            {
                object[] dataOUT;
                Int32 i = com.Generic(DataIN, out dataOUT);
                pDataOUT = dataOUT;
                return i;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #region IKNmPasox Members

        /// <summary>
        /// Returns the server's date and time; errors become COMExceptions whose text joins the
        /// exception type name and a message with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {

                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Passes the string straight through; errors are reported with the same two-space format
        /// as BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object array; the service's output array is handed back to COM
        /// through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pArr = (object[])pArrPrograma;
                object[] dataOUT;
                com.BuscarPathProgramaArreglo(pArr, pStParams, pStTipUsua, pStCodUsua, out dataOUT);
                pDataOUT = dataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The input is cast inside the try, so a non-array value surfaces as a COMException naming
        /// InvalidCastException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                return com.GenerarRMT(pData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Same conversion and error handling as GenerarRMT, with no result returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                com.AsignaEmpresa(pData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once on a connection failure. The input is cast again in the
        /// handler because locals declared in the try block are out of scope there.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                object[] dataOUT;
                int respuesta=com.EjecutarSQL(pData, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return respuesta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] pData = (object[])pDataIN;
                object[] dataOUT;
                int respuesta=com.EjecutarSQL(pData, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return respuesta;
            }
            catch (TimeoutException e)
            {
                // Rebuilds the channel for later calls, then fails this one with the inactivity
                // message.
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
        /// <summary>
        /// Rebuilds the channel from the stored server and port and replays the stored login,
        /// raising a result of 1 as a COMException with the service's error text. ProgramLogin
        /// returns 0 on connection failures, so a login that cannot reach the server does not throw
        /// here. In that case the retried call that follows meets the failure instead.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Records the address so InicializaServer can reuse it, then replaces the channel with a
        /// new one from ServiceWrapper.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;
            com = new ServiceWrapper<IRemoteAppService>(servidor, puerto).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Releases the channel: a faulted WCF channel is aborted because Close on a faulted
        /// channel throws, and any other state is closed normally. The cast requires the channel
        /// object to implement IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }



    }
    /// <summary>
    /// COM interface for the class's own operations; the AS_ methods are not declared here.
    /// </summary>
    [ComVisible(true)]
    [Guid("9FD2BC84-F896-4FAA-9239-8D8D8F64FDBC")]
    public interface IKNmPasox
    {
        void Set_Appserver(string servidor, string puerto);
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

}
