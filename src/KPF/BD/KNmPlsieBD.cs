/*
 * Wraps a WCF channel to the remote app-server service in a COM-visible class, so COM clients can
 * call the server's data-provider and business operations. Set_Appserver must run first; it builds
 * the channel and remembers the host and port. ProgramLogin then stores its input, so
 * InicializaServer can later rebuild the channel and log in again with the same data. Methods
 * unpack COM variants into object arrays, forward the call and turn errors into COMException. On
 * network failures some methods reconnect and repeat the call once, while others rethrow or return
 * an error code.
 */
namespace KNmPlsieBD
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KactusDiscovery;
    using KNmPlsieBD.ServiceReference;

    /// <summary>
    /// AutoDual puts the public methods, including the IAppServer ones, on a generated class
    /// interface, so COM clients can also bind to the class itself. ProgId is the name they use to
    /// create it.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("F8566960-542B-40E4-B727-7805046303BE")]
    [ProgId("KNmPlsieBD.KNmPlsie")]
    public class KNmPlsie : IKNmPlsie, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Typed channel proxy created by Set_Appserver. It stays null until then, so a service
        /// call made before it raises a NullReferenceException, which the general catch turns into
        /// a COMException.
        /// </summary>
        private IAppServerService com = null;
        /// <summary>
        /// Login input saved by ProgramLogin and replayed by InicializaServer on every reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Output and error text of the replayed login. InicializaServer only reads the error text,
        /// when the login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Host and port saved by Set_Appserver so InicializaServer can rebuild the channel to the
        /// same endpoint.
        /// </summary>
        private string g_Servidor = null;
        private string g_Puerto = null;
        /// <summary>
        /// Fixed inactivity text used in place of the exception's own message for most timeout and
        /// communication failures.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmPlsie()
        {
        }

        #region IAppServer Members

        /// <summary>
        /// A null result from the service is returned as DBNull.Value, so the COM caller gets a
        /// null variant.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object obj2 = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj2 == null)
                {
                    return DBNull.Value;
                }
                return obj2;
            }
            catch (FaultException exception)
            {
                // A FaultException carries the server-side error, and only its message is passed
                // to the COM caller.
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and logs in again, then repeats the call once. If the repeat also
                // fails, that exception leaves the method unwrapped, because sibling catch blocks
                // do not catch each other.
                InicializaServer();
                object obj3 = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj3 == null)
                {
                    return DBNull.Value;
                }
                return obj3;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object obj4 = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj4 == null)
                {
                    return DBNull.Value;
                }
                return obj4;
            }
            catch (Exception exception2)
            {
                // The type name is joined to the message with no separator, e.g.
                // "System.InvalidCastException" followed directly by the text.
                throw new COMException(exception2.GetType().FullName + exception2.Message);
            }
        }

        /// <summary>
        /// The contract needs a typed object[], so Params is normalised first. DBNull becomes ""
        /// and then {""}; an object[] passes through as is; a single value such as 5 becomes {5}. A
        /// null CommandText is sent as "".
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] objArray = Params is object[] ? (object[])Params : new object[] { Params };
            try
            {
                object obj2 = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArray, ref OwnerData);
                // Params is reset to an empty string after the call, so the COM caller never
                // receives the array the service returned through ref objArray.
                Params = "";
                return obj2;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object obj3 = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArray, ref OwnerData);
                Params = "";
                return obj3;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object obj4 = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArray, ref OwnerData);
                Params = "";
                return obj4;
            }
            catch (Exception exception2)
            {
                throw new COMException(exception2.GetType().FullName + exception2.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // DBNull becomes {""}, and any other value is cast to object[]. The cast runs outside
            // the try, so a non-array value raises InvalidCastException straight to the caller
            // without being wrapped.
            object[] objArray = !(Data is DBNull) ? ((object[])Data) : new object[] { "" };
            try
            {
                return this.com.AS_DataRequest(ProviderName, objArray);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                // Only communication failures are retried here; a timeout is reported with the
                // inactivity text.
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, objArray);
            }
            catch (TimeoutException exception2)
            {
                throw new COMException(exception2.GetType().FullName + Message);
            }
            catch (Exception exception3)
            {
                throw new COMException(exception3.GetType().FullName + exception3.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Takes no input, so there is nothing to normalise before forwarding.
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException exception2)
            {
                throw new COMException(exception2.GetType().FullName + Message);
            }
            catch (Exception exception3)
            {
                throw new COMException(exception3.GetType().FullName + exception3.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by ref, so whatever the service writes to it flows back to
                // the COM caller.
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException exception2)
            {
                throw new COMException(exception2.GetType().FullName + Message);
            }
            catch (Exception exception3)
            {
                throw new COMException(exception3.GetType().FullName + exception3.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row goes to the service as received; unlike Data in AS_DataRequest, it is not
                // converted to an array.
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException exception2)
            {
                throw new COMException(exception2.GetType().FullName + Message);
            }
            catch (Exception exception3)
            {
                throw new COMException(exception3.GetType().FullName + exception3.Message);
            }
        }

        /// <summary>
        /// This method does not reconnect: a CommunicationException becomes a COMException carrying
        /// its own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                throw new COMException(exception2.Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + exception4.Message);
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the channel from the saved host and port and repeats the login with the saved
        /// input. ProgramLogin returns 1 both for a rejected login and when the server is still
        /// unreachable. Either way this raises a COMException with the returned error text, so the
        /// caller's retry is skipped.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_Servidor, this.g_Puerto);
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
            {
                throw new COMException(this.g_Txterror);
            }
        }

        #region IKNmPlsie Members

        /// <summary>
        /// Calling this again replaces the channel in com. Later reconnects use whichever host and
        /// port were set last.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            this.g_Servidor = pStServidor;
            this.g_Puerto = pStPuerto;
            this.com = new ServiceWrapper<IAppServerService>(pStServidor, pStPuerto).Channel;
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is saved before the call, so reconnects replay this login even if this
                // attempt fails.
                this.g_data_in = p_data_in;
                object[] pDataIN = (object[]) p_data_in;
                object[] pDataOUT;
                int num = this.com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return num;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                // Network failures and timeouts do not throw here. They return 1 with the
                // exception message in p_txtError and the boxed integer 0 in p_data_out;
                // InicializaServer relies on that 1.
                p_data_out = 0;
                p_txtError = exception2.Message;
                return 1;
            }
            catch (TimeoutException exception3)
            {
                p_data_out = 0;
                p_txtError = exception3.Message;
                return 1;
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull becomes {""}, and any other value is cast outside the try, so a non-array
            // value throws an unwrapped InvalidCastException.
            object[] objArray = pDataIN is DBNull ? new object[] {""} : (object[]) pDataIN;
            try
            {
                object[] objArray2;
                int num = this.com.Generic(objArray, out objArray2);
                pDataOUT = objArray2;
                return num;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                // Generic does not reconnect; both network failures are reported with the
                // inactivity text.
                throw new COMException(exception2.GetType().FullName + Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + exception4.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                // From here on, the type name and message are separated by two spaces.
                throw new COMException(exception2.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // This cast sits inside the try, so a non-array value reaches the caller as a
                // COMException through the general catch.
                object[] objArray = (object[]) pArrPrograma;
                object[] objArray2;
                this.com.BuscarPathProgramaArreglo(objArray, pStParams, pStTipUsua, pStCodUsua, out objArray2);
                pDataOUT = objArray2;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The cast is inside the try, so a bad input type surfaces as a COMException.
                return this.com.GenerarRMT((object[]) pDataIN);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Returns nothing; success is only the absence of a COMException.
                this.com.AsignaEmpresa((object[]) pDataIN);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] objArray = (object[]) pDataIN;
                object[] objArray2;
                int num = this.com.EjecutarSQL(objArray, out objArray2, out pStError);
                pDataOUT = objArray2;
                return num;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects, recasts the same input and repeats the call once; a failure during
                // the repeat propagates unwrapped.
                InicializaServer();
                object[] objArray3 = (object[]) pDataIN;
                object[] objArray4;
                int num2 = this.com.EjecutarSQL(objArray3, out objArray4, out pStError);
                pDataOUT = objArray4;
                return num2;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] objArray5 = (object[]) pDataIN;
                object[] objArray6;
                int num3 = this.com.EjecutarSQL(objArray5, out objArray6, out pStError);
                pDataOUT = objArray6;
                return num3;
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] objArray = (object[]) pDataIn;
                object[] objArray2;
                int num = this.com.Procesar(objArray, out objArray2, out pStError);
                pDataOut = objArray2;
                return num;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                // Like ProgramLogin, network failures return 1 with the message in pStError and 0
                // in pDataOut instead of throwing or reconnecting.
                pDataOut = 0;
                pStError = exception2.Message;
                return 1;
            }
            catch (TimeoutException exception3)
            {
                pDataOut = 0;
                pStError = exception3.Message;
                return 1;
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] objArray = (object[]) pDataIn;
                object[] objArray2;
                int num = this.com.Progreso(objArray, out objArray2, out pStError);
                pDataOut = objArray2;
                return num;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and retries once, as EjecutarSQL does.
                InicializaServer();
                object[] objArray3 = (object[]) pDataIn;
                object[] objArray4;
                int num2 = this.com.Progreso(objArray3, out objArray4, out pStError);
                pDataOut = objArray4;
                return num2;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] objArray5 = (object[]) pDataIn;
                object[] objArray6;
                int num3 = this.com.Progreso(objArray5, out objArray6, out pStError);
                pDataOut = objArray6;
                return num3;
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public int Terceros(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] objArray = (object[]) pDataIn;
                object[] objArray2;
                int num = this.com.Terceros(objArray, out objArray2, out pStError);
                pDataOut = objArray2;
                return num;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                // Terceros does not reconnect; network failures become a COMException with the
                // inactivity text.
                throw new COMException(exception2.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        #endregion

        #region IDisposable

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The proxy is cast to IClientChannel to reach its state. A faulted channel is aborted
        /// because Close on it would throw; otherwise Close shuts it down gracefully. Nothing is
        /// done when Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }
        #endregion
    }
}
