/*
 * Exposes a remote WCF service to COM clients. Each public method converts COM variant arguments
 * into object arrays, forwards the call over the session channel held in com, and reports most
 * failures as a COMException. Set_Appserver must run first, because it creates the channel and
 * saves the server and port. ProgramLogin saves its input so that InicializaServer can rebuild the
 * channel and log in again. AS_ApplyUpdates, AS_GetRecords and EjecutarSQL reconnect and retry
 * once after a communication or timeout failure, four other AS_ methods do so only after a
 * communication failure, and the rest never retry.
 */
using KactusDiscovery;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmPrtpaBD
{
    [GuidAttribute("2FCE6BDA-A743-492E-836E-2343BD5F7218")]
    [ClassInterfaceAttribute(ClassInterfaceType.AutoDual), ComVisible(true)]
    [ProgId("KNmPrtpaBD.KNmPrtpa")]
    public class KNmPrtpa : IKNmPrtpa, IAppServer, IDisposable
    {

        #region Variables globales
        /// <summary>
        /// Null until Set_Appserver runs; a call made before that throws NullReferenceException,
        /// which the generic catch clauses report as a COMException.
        /// </summary>
        private KNmPrtpaBD.ServiceReference.IKNmPrtpaWCF com;
        /// <summary>
        /// Login input from the last ProgramLogin call, replayed by InicializaServer when the
        /// session has to be rebuilt.
        /// </summary>
        private Object g_data_in;
        private Object g_data_out;
        /// <summary>
        /// Error text from the replayed login, used as the message of the COMException that
        /// InicializaServer throws.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver so that a reconnect can reach the same server and port.
        /// </summary>
        private string g_servidor;
        private string g_puerto;
        /// <summary>
        /// Appended to the exception's type name when a lost session or a timeout is reported to
        /// the COM caller.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #endregion

        #region Metodos
        /// <summary>
        /// COM activation by ProgId needs a public parameterless constructor, so no channel is
        /// created here.
        /// </summary>
        public KNmPrtpa() { }

        /// <summary>
        /// Replaces the channel and logs in again with the saved data, so that a call can be
        /// retried on a fresh session after the old channel has failed.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);

            // A result of 1 from the server stops the reconnect here, and so does a communication
            // or timeout failure, which ProgramLogin returns as 0 with 0 in place of the reply.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string servidor,string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;

            // The channel being replaced is aborted so that it does not stay open.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }

            // The Channel obtained here is later cast to IClientChannel, so it has to implement
            // that interface.
            com = new ServiceWrapper<KNmPrtpaBD.ServiceReference.IKNmPrtpaWCF>(servidor, puerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Does nothing if Set_Appserver never ran and com is still null.
        /// </summary>
        public void Dispose()
        {
            // Closing a faulted channel throws, so a faulted channel is aborted instead, and Close
            // is used only in other states. A Close that fails aborts the channel too.
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;

                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }

                try
                {
                    channel.Close();
                }
                catch (CommunicationException)
                {
                    channel.Abort();
                }
                catch (TimeoutException)
                {
                    channel.Abort();
                }
            }
        }

        /// <summary>
        /// On success a null result becomes DBNull.Value, which COM interop passes as a Null
        /// variant instead of an Empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                {
                    return DBNull.Value;
                }

                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // An exception thrown by the reconnect or by the retry is not handled by the
                // sibling catch clauses, so it reaches the caller as it was thrown.
                InicializaServer();

                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                {
                    return DBNull.Value;
                }

                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                {
                    return DBNull.Value;
                }

                return result;
            }
            catch (Exception ex)
            {
                // The type name is joined directly to the message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service never receives a null command text.
            if (CommandText == null) { CommandText = ""; }

            // A Null variant becomes "", which the branch below wraps as a one-element array:
            // Params = DBNull gives [""].
            if (Params is DBNull) { Params = ""; }

            object[] aParametros;

            // An array from the caller is passed as is; any other single value is wrapped in a
            // one-element array.
            if (Params is object[])
            {
                aParametros = (object[])Params;
            }
            else
            {
                aParametros = new object[1];
                aParametros[0] = Params;
            }

            try
            {
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParametros, ref OwnerData);
                // Whatever the service writes back into the array is not passed on: after a
                // successful call the caller's Params always holds an empty string.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch(CommunicationException)
            {
                InicializaServer();

                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParametros, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParametros, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Any Data other than DBNull is cast to object[] outside the try block, so a non-array
        /// value throws InvalidCastException straight to the caller instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] aParametros;

            if (!(Data is DBNull))
            {
                aParametros = (object[])Data;
            }
            else
            {
                aParametros = new object[1];
                aParametros[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, aParametros);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch(CommunicationException)
            {
                // The call is retried only after a communication failure; a timeout is reported
                // with the inactivity message below.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, aParametros);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the AS_DataRequest pattern: one reconnect and retry after a communication
        /// failure, and the inactivity message on timeout.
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
            catch(CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same retry pattern as AS_GetProviderNames; OwnerData goes to the service and
        /// back by reference.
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
            catch(CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Follows the same retry pattern as AS_GetParams.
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
            catch(CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Never reconnects; a lost session is reported with the exception's own message instead of
        /// the inactivity text.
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
            catch(CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }
        #endregion

        #region Metodos obligatorios
        public int ProgramLogin(object p_data_in, out object p_data_out,out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so InicializaServer replays this input even
                // when this login fails.
                g_data_in = p_data_in;

                object[] aDatos = (object[])p_data_in;
                object[] aDataOut;

                // On success p_data_out holds an object array or null, never an int, so it cannot
                // be mistaken for the failure marker set below.
                int iReturn = com.ProgramLogin(aDatos, out aDataOut, out p_txtError);
                p_data_out = aDataOut;
                return iReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// A Null variant is sent as [""]. Any other input is cast outside the try block, so a
        /// non-array throws InvalidCastException uncaught.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] aDatos;

            if (pDataIN is DBNull) 
            { 
                aDatos = new object[1];
                aDatos[0] = "";
            }
            else
            {
                aDatos = (object[])pDataIN;
            }

            try
            {
                object[] aDataOut;

                int iReturn = com.Generic(aDatos, out aDataOut);
                pDataOUT = aDataOut;
                return iReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch(CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never retries. Here and in the methods below, two spaces separate the type name from the
        /// text.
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
            catch(CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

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
            catch(CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pDataOUT is set only when the call succeeds; every catch clause throws, so the caller
        /// never receives a partial result.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try 
            {
                // The cast is inside the try block, so input that is not an array is reported as a
                // COMException.
                object[] aDatos = (object[])pArrPrograma;

                object[] aDataOut;

                com.BuscarPathProgramaArreglo(aDatos, pStParams, pStTipUsua, pStCodUsua, out aDataOut);

                pDataOUT = aDataOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch(CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's result unchanged; failures follow the same mapping as
        /// ActualizarSalidas.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] aDatos = (object[])pDataIN;

                return com.GenerarRMT(aDatos);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch(CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the array and returns nothing; failures are mapped as in GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] aDatos = (object[])pDataIN;

                com.AsignaEmpresa(aDatos);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch(CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a communication failure or a timeout, like AS_ApplyUpdates; pStError
        /// carries the service's error text.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] aDatos = (object[])pDataIN;
                object[] aDatosDetail;

                int iReturn = com.EjecutarSQL(aDatos, out aDatosDetail, out pStError);

                pDataOUT = aDatosDetail;

                return iReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch(CommunicationException)
            {
                InicializaServer();

                // The array is cast again because the variables declared in the try block are out
                // of scope here; an InvalidCastException cannot reach this clause, since the first
                // cast would already have been caught as a general Exception.
                object[] aDatos = (object[])pDataIN;
                object[] aDatosDetail;

                int iReturn = com.EjecutarSQL(aDatos, out aDatosDetail, out pStError);

                pDataOUT = aDatosDetail;

                return iReturn;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object[] aDatos = (object[])pDataIN;
                object[] aDatosDetail;

                int iReturn = com.EjecutarSQL(aDatos, out aDatosDetail, out pStError);

                pDataOUT = aDatosDetail;

                return iReturn;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion
   }
}
