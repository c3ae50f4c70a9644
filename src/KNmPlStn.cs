/*
 * Exposes a COM-visible object that passes each call from a COM client on to a WCF service channel
 * and returns the service's results. Most service errors come back to the client as a
 * COMException. Set_Appserver must run first: it stores the address and service name, builds the
 * channel and keeps it in com, which every other method uses. ProgramLogin stores its input in
 * g_data_in. After a CommunicationException, several methods call InicializaServer, which rebuilds
 * the channel from the stored address, replays that login, and then retries the call once. DBNull
 * input becomes a one-element array holding an empty string, and Dispose closes or aborts the
 * channel.
 */
using Microsoft.Win32;
using System;
using System.Resources;
using System.Runtime.InteropServices;
using KNmPlStnBD.ServiceReference;
using KactusDiscovery;
using System.ServiceModel;

namespace KNmPlStnBD
{
    /// <summary>
    /// The COM interface for the non-Midas operations. Its Guid fixes its COM identity, so existing
    /// registrations depend on it staying the same.
    /// </summary>
    [ComVisible(true)]
    [Guid("A6D7BDBD-4209-4778-ADBC-B58E9943EF62")]
    public interface IAppServerProxy
    {
        /// <summary>
        /// Call this before any other member, because each one forwards to the channel it builds.
        /// </summary>
        void Set_Appserver(string address, string service);
        /// <summary>
        /// Returns the service's login code. InicializaServer treats 1 as a failed login, and
        /// p_data_in must be an object[].
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        int GenerarRMT (Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
    }

    /// <summary>
    /// AutoDual exposes every public member to both early-bound and late-bound COM clients. The
    /// ProgId is the name clients use to create the object.
    /// </summary>
    [ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual), Guid("18405469-95E0-4F84-A31D-9FEFCCC39C3D"), ProgId("KNmPlStnBD.KNmPlStn")]
	public class KNmPlStn : IAppServerProxy, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Typed channel to the service. It is null until Set_Appserver runs and is replaced on
        /// each reconnect.
        /// </summary>
        private IKNmPlStnWCF com;
        /// <summary>
        /// Input of the most recent ProgramLogin, kept so that InicializaServer can replay the
        /// login.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Output of a replayed login. Nothing reads it afterwards.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from a replayed login. It becomes the COMException message when the replay
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// The address and service name are remembered so that InicializaServer can rebuild the
        /// same channel.
        /// </summary>
        private string g_address;
        private string g_service;

        /// <summary>
        /// Session-expired text appended to the exception type name for timeouts and some
        /// communication failures, in place of the underlying exception message.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmPlStn()
        {
        }

        /// <summary>
        /// Rebuilds the channel and logs in again with the stored input. It throws only when the
        /// login returns 1.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_address, g_service);
            // ProgramLogin itself turns communication and timeout errors into a return of 0. A
            // replay that fails that way does not throw here, so the caller goes on to its retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string address, string service)
        {
            g_address = address;
            g_service = service;
            // Builds a typed channel from the address and service name. Its Channel becomes com
            // below.
            var cliente = new ServiceWrapper<IKNmPlStnWCF>(address, service);
            // The old channel is aborted, not closed, because Close throws on a faulted WCF
            // channel while Abort does not.
            if (com != null) ((IClientChannel)com).Abort();
            com = cliente.Channel;
            ((IClientChannel)com).Faulted += OnChannelFaulted;
        }

        /// <summary>
        /// A null result is returned as DBNull.Value, so COM interop hands the client a Null
        /// variant instead of Empty.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object resul;
            // The catch order matters. FaultException derives from CommunicationException, so it
            // must be caught first or service faults would trigger a reconnect. TimeoutException
            // is not a CommunicationException.
            try
            {
                resul = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resul == null) return DBNull.Value;
                return resul;
            }
            catch (FaultException ex)
            {
                // The server's fault text reaches the client unchanged, without a type name in
                // front.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {    //El servidor miente dice que esta inactivo cuando se quitan las conexiones buscar esta exepcion y limpiar las variables
                // Reconnects, logs in again and retries once. Errors from the retry are not caught
                // by the handlers of this try, so they leave the method as they are.
                InicializaServer();
                resul = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resul == null) return DBNull.Value;
                return resul;
            }
            catch (TimeoutException ex)
            {
                // The server may already have applied the delta, so it is not sent again.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception en)
            {
                // The type name is joined straight to the message with no separator, for example
                // "System.InvalidCastException" followed by the text.
                throw new COMException(en.GetType().FullName + en.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";
            // DBNull Params becomes "" and is then wrapped below. DBNull gives {""}, a scalar 5
            // gives {5}, and an object[] is passed through as it is.
            if (Params is DBNull) Params = "";
            object[] ParamsIN;
            if ((Params is object[]) && (!(Params is DBNull)))  
            {
                ParamsIN = (object[])Params;
            }
            else
            {
                ParamsIN = new object[1];
                ParamsIN[0] = Params;
            }
            object data;
            try
            {
                // ParamsIN goes by ref, but the service's changes to it are not copied back into
                // Params.
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsIN, ref OwnerData);
                // After a successful call the caller's Params is reset to an empty string.
                Params = "";
                return data;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {    //El servidor miente dice que esta inactivo cuando se quitan las conexiones buscar esta exepcion y limpiar las variables
                InicializaServer();
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsIN, ref OwnerData);
                Params = "";
                return data;
            }
            catch (TimeoutException)
            {
                // Here a timeout is handled like a communication failure: the method reconnects
                // and retries once. The other AS_ methods instead report the timeout with the
                // session message.
                InicializaServer();
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsIN, ref OwnerData);
                Params = "";
                return data;
            }
            catch (System.Exception en)
            {
                throw new COMException(en.GetType().FullName + en.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] DataIN;
            if (!(Data is DBNull))
            {
                // Any non-DBNull Data must be an object[]. A failed cast happens before the try,
                // so it is not turned into a COMException.
                DataIN = (Object[])Data;
            }
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                DataIN = new Object[1];
                DataIN[0] = "";
            }
            try
            {
                // On success the service result is returned without the DBNull mapping used by
                // AS_ApplyUpdates.
                return com.AS_DataRequest(ProviderName, DataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {    //El servidor miente dice que esta inactivo cuando se quitan las conexiones buscar esta exepcion y limpiar las variables
                InicializaServer();
                return com.AS_DataRequest(ProviderName, DataIN);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception en)
            {
                throw new COMException(en.GetType().FullName + en.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Takes no arguments, so the retry after a reconnect repeats exactly the same
                // request.
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {    //El servidor miente dice que esta inactivo cuando se quitan las conexiones buscar esta exepcion y limpiar las variables
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception en)
            {
                throw new COMException(en.GetType().FullName + en.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData goes by ref straight through to the service, and the retry reuses
                // whatever value the first attempt left in it.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {    //El servidor miente dice que esta inactivo cuando se quitan las conexiones buscar esta exepcion y limpiar las variables
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception en)
            {
                throw new COMException(en.GetType().FullName + en.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is passed as it is, with no DBNull or array reshaping.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {    //El servidor miente dice que esta inactivo cuando se quitan las conexiones buscar esta exepcion y limpiar las variables
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception en)
            {
                throw new COMException(en.GetType().FullName + en.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Unlike the other AS_ methods, this one does not reconnect after a communication
                // failure. Params is passed by ref straight through, with no reshaping.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // A communication failure is reported with the exception's own message, not the
                // session message.
                throw new COMException(e.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception en)
            {
                throw new COMException(en.GetType().FullName + en.Message);
            }
        }

        /************************************************************************/

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, so it is kept for replay even when this
                // login fails.
                g_data_in = p_data_in;
                Object[] DataOutArr;
                // A p_data_in that is not an object[] fails the cast inside the try. The general
                // handler then turns it into a COMException.
                int resul = com.ProgramLogin((Object[])p_data_in, out DataOutArr, out p_txtError);
                p_data_out = DataOutArr;
                return resul;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // Communication and timeout failures do not throw. They return 0, set p_data_out
                // to a boxed 0, and put the message in p_txtError.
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
            catch (System.Exception en)
            {
                // Unlike the other methods, only the message is used here, without the exception
                // type name.
                throw new COMException(en.Message);
            }
        }
        
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] DataINArr;
            // DBNull becomes {""}. Any other value must be an object[], and it is cast outside the
            // try.
            if (pDataIN is DBNull) 
            {
                DataINArr = new Object[1];
                DataINArr[0] = "";
            }
            else
            {
                DataINArr = (Object[])pDataIN;
            }
            try
            {
                Object[] DataOUTArr;
                int resul = com.Generic(DataINArr, out DataOUTArr);
                pDataOUT = DataOUTArr;
                return resul;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // There is no reconnect here. A communication failure is reported with the type
                // name and the session message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception en)
            {
                throw new COMException(en.GetType().FullName + en.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the server's DateTime as the service sends it. From here on, the type
                // name and the text are separated by two spaces.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception en)
            {
                throw new COMException(en.GetType().FullName + "  " + en.Message);
            }
        }

        public void ActualizarSalidas(String pStCodProg){
            try
            {
                // There is no return value, so the client learns of a failure only through the
                // COMException.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception en)
            {
                throw new COMException(en.GetType().FullName + "  " + en.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, 
            String pStCodUsua, out Object pDataOUT)
        {
            try
            {
                Object[] DataOUTArr;
                // pArrPrograma must be an object[]. A failed cast is inside the try and is
                // reported by the general handler.
                com.BuscarPathProgramaArreglo((Object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out DataOUTArr);
                pDataOUT = DataOUTArr;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception en)
            {
                throw new COMException(en.GetType().FullName + "  " + en.Message);
            }
        }

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // Returns the service's integer result without changing it.
                return com.GenerarRMT((Object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception en)
            {
                throw new COMException(en.GetType().FullName + "  " + en.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // pDataIN must be an object[]. A failed cast becomes a COMException with its type
                // name.
                com.AsignaEmpresa((Object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception en)
            {
                throw new COMException(en.GetType().FullName + "  " + en.Message);
            }
        }

        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
            try
            {
                Object[] DataOUTArr;
                // pStError is filled by the service. On an exception it is left unset for the COM
                // caller.
                int resul = com.EjecutarSQL((Object[])pDataIN, out DataOUTArr, out pStError);
                pDataOUT = DataOUTArr;
                return resul;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {    //El servidor miente dice que esta inactivo cuando se quitan las conexiones buscar esta exepcion y limpiar las variables
                // Reconnects, logs in again, and runs the statement once more. The cast of pDataIN
                // is repeated for the retry.
                InicializaServer();
                Object[] DataOUTArr;
                int resul = com.EjecutarSQL((Object[])pDataIN, out DataOUTArr, out pStError);
                pDataOUT = DataOUTArr;
                return resul;
            }
            catch (TimeoutException ex)
            {
                // The server may already have run the statement, so it is not sent again.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }catch (System.Exception en)
            {
                throw new COMException(en.GetType().FullName + "  " + en.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted WCF channel throws when Close is called, so it is aborted instead. Close is
        /// used only for channels that are not faulted, and a Close that fails aborts the channel.
        /// </summary>
        public void Dispose()
        {
            // The null check covers a Dispose that runs before Set_Appserver ever built a channel.
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    try
                    {
                        ((IClientChannel)com).Close();
                    }
                    catch (CommunicationException)
                    {
                        ((IClientChannel)com).Abort();
                    }
                    catch (TimeoutException)
                    {
                        ((IClientChannel)com).Abort();
                    }
                }
            }
        }
    }

}
