/*
 * Exposes a COM object, KNmPrapr, that forwards each call from a COM client to a WCF service
 * through an IKNmPraprWCF channel, converting COM variants to and from the object[] arrays the
 * contract takes. A client first calls Set_Appserver to build the channel and then ProgramLogin,
 * whose input is saved. When a transport error or timeout occurs, several methods call
 * InicializaServer, which rebuilds the channel from the saved arguments, replays the saved login
 * and retries the call once. Most other failures are rethrown as COMException, so the COM client
 * sees an error with a text message, and Dispose closes or aborts the channel.
 */
namespace KNmPraprBD
{
    using System;
    using System.ServiceModel;
    using System.Runtime.InteropServices;
    using KactusDiscovery;

    /// <summary>
    /// COM-facing contract for the non-AS_ operations. The fixed Guid keeps the interface identity
    /// stable for early-bound clients, so adding, removing or reordering members changes what those
    /// clients bind to.
    /// </summary>
    [ComVisible(true), Guid("99C9CC0E-C304-41A1-923C-D63E9CD30DE6")]
    public interface IKNmPrapr
    {
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// KNmPrapr treats a return of 1 from the service as a failed login when it replays this
        /// call.
        /// </summary>
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
        Int32 Procesar(object pDataIn, out object pDataOut, out string pStError);
        Int32 Progreso(object pDataIn, out object pDataOut, out string pStError);
    }

    /// <summary>
    /// AutoDual exposes every public member to both early-bound and IDispatch clients, and ProgId
    /// lets clients create the object by name. The AS_ methods forward to the matching AS_
    /// operations of the service.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), Guid("C0256C47-9B4C-4E45-8F82-65EC2A4217B8"), ProgId("KNmPraprBD.KNmPrapr")]
    public class KNmPrapr : Midas.IAppServer, IKNmPrapr, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs, so a call made before then fails with a
        /// NullReferenceException, which the general catch turns into a COMException.
        /// </summary>
        private ServiceReference.IKNmPraprWCF com;
        /// <summary>
        /// Login input saved by ProgramLogin so that InicializaServer can replay it on a new
        /// channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of a login replayed by InicializaServer.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from a replayed login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Arguments of the last Set_Appserver call, reused by InicializaServer to rebuild the
        /// channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Text appended to the exception type name when a timeout or transport error is reported
        /// instead of retried; the underlying exception's own message is dropped in that case.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmPrapr()
        {
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a Null variant
                // instead of an empty one.
                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (FaultException xe)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // ahead of the CommunicationException one. Otherwise service faults would trigger
                // a reconnect instead of being reported.
                throw new COMException(xe.Message);
            }
            catch (CommunicationException)
            {
                // Rebuild the channel and replay the login, then retry once. ErrorCount and
                // OwnerData come from this second call.
                this.InicializaServer();
                object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (System.Exception e)
            {
                // Other errors keep the exception type in the text, e.g.
                // "System.InvalidCastException" followed directly by its message with no
                // separator.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives an empty string in place of null.
            if (CommandText == null)
                CommandText = "";

            // A DBNull Params is first turned into "", so below it becomes the single element of a
            // one-item array.
            if (Params is System.DBNull)
                Params = "";

            object[] ObjParam;
            // The contract takes object[]. An array is passed as is, and any other value, e.g. 5,
            // is wrapped as {5}.
            if (Params is object[] && !(Params is System.DBNull))
            {
                ObjParam = (object[])Params;
            }
            else
            {
                ObjParam = new object[1];
                ObjParam[0] = Params;
            }

            try
            {
                object xml = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ObjParam, ref OwnerData);
                // The caller's Params always comes back as ""; whatever the service wrote into
                // ObjParam is not handed back.
                Params = "";
                return xml;
            }
            catch (FaultException xe)
            {
                throw new COMException(xe.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect and retry once, as in AS_ApplyUpdates; a timeout below is handled the
                // same way.
                this.InicializaServer();
                object xml = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ObjParam, ref OwnerData);
                Params = "";
                return xml;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object xml = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ObjParam, ref OwnerData);
                Params = "";
                return xml;
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] ObjParam;
            // Data must be DBNull or an object[]. The cast runs before the try, so any other type
            // raises InvalidCastException without being wrapped.
            if (!(Data is System.DBNull))
            {
                ObjParam = (object[])Data;
            }
            else
            {
                // DBNull is sent as the one-element array {""}.
                ObjParam = new object[1];
                ObjParam[0] = "";
            }            
            
            try
            {
                return this.com.AS_DataRequest(ProviderName, ObjParam);
            }
            catch (FaultException xe)
            {
                throw new COMException(xe.Message);
            }
            catch (CommunicationException)
            {
                // Transport errors reconnect and retry once. Unlike AS_ApplyUpdates and
                // AS_GetRecords, a timeout here is reported with Message and not retried.
                this.InicializaServer();
                return this.com.AS_DataRequest(ProviderName, ObjParam);
            }
            catch (TimeoutException te)
            {
                // The type name and Message are joined without a space, e.g.
                // "System.TimeoutException" + Message.
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (System.Exception ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + ex2.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException xe)
            {
                throw new COMException(xe.Message);
            }
            catch (CommunicationException)
            {
                // Same pattern as AS_DataRequest: a transport error triggers one retry after
                // reconnecting, and a timeout is reported.
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (System.Exception ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + ex2.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException xe)
            {
                throw new COMException(xe.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // Retried once after reconnecting; the retry passes the same OwnerData reference,
                // so the caller sees whatever the second call writes.
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (System.Exception ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + ex2.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException xe)
            {
                throw new COMException(xe.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // Retried once after reconnecting, with the same Row and RequestType.
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (System.Exception ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + ex2.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException xe)
            {

                throw new COMException(xe.Message);
            }
            catch (CommunicationException xe)
            {
                // No reconnect here. A transport error is reported with its own message, and the
                // channel is left as it is.
                throw new COMException(xe.Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (System.Exception ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + ex2.Message);
            }
        }

        public Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so InicializaServer replays exactly this
                // input even if this login fails.
                this.g_data_in = p_data_in;

                // p_data_in must be an object[]; any other type ends in the general catch as a
                // COMException.
                object[] ObjParam = (object[])p_data_in;
                object[] ObjParamOut;
                int result = this.com.ProgramLogin(ObjParam, out ObjParamOut, out p_txtError);
                p_data_out = ObjParamOut;
                return result;
            }
            catch (FaultException xe)
            {
                throw new COMException(xe.Message);
            }
            catch (CommunicationException xe)
            {
                // Transport errors and timeouts do not throw. The method returns 0, sets
                // p_data_out to a boxed 0 and puts the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = xe.Message;
                return 0;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (System.Exception ex2)
            {
                // Unlike the other methods, only the message is kept here, without the type name.
                throw new System.Runtime.InteropServices.COMException(ex2.Message);
            }
        }

        public Int32 Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] pArrayIN;
            // DBNull input is sent as {""}. Anything else must be an object[], and the cast
            // happens before the try.
            if (pDataIN is System.DBNull)
            {
                pArrayIN = new object[1];
                pArrayIN[0] = "";
            }                
            else
                pArrayIN = (object[])pDataIN;

            try
            {
                object[] ObjParam;
                int result = this.com.Generic(pArrayIN, out ObjParam);
                pDataOUT = ObjParam;
                return result;
            }
            catch (FaultException xe)
            {
                throw new COMException(xe.Message);
            }
            catch (CommunicationException xe)
            {
                 // Generic never reconnects. Transport errors and timeouts both become a
                 // COMException with the type name plus Message.
                 throw new System.Runtime.InteropServices.COMException(xe.GetType().FullName + Message);
            }
            catch (TimeoutException te)
            {
                 throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (System.Exception ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + ex2.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException xe)
            {
                throw new COMException(xe.Message);
            }
            catch (CommunicationException ce)
            {
                // From here on, the type name and the text are separated by two spaces, e.g.
                // "System.TimeoutException  " + Message.
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + ex2.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException xe)
            {
                throw new COMException(xe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + ex2.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] objArrPrograma = (object[])pArrPrograma;

                object[] ObjParam;
                // The array the service returns through its out parameter is handed back as
                // pDataOUT.
                this.com.BuscarPathProgramaArreglo(objArrPrograma, pStParams, pStTipUsua, pStCodUsua, out ObjParam);
                pDataOUT = ObjParam;
            }
            catch (FaultException xe)
            {
                throw new COMException(xe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + ex2.Message);
            }
        }

        public Int32 GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] pArrayIN = (object[])pDataIN;

                // The service's return code is passed through unchanged.
                return this.com.GenerarRMT(pArrayIN);
            }
            catch (FaultException xe)
            {
                throw new COMException(xe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + ex2.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // pDataIN must be an object[]; any other type ends in the general catch.
                object[] pArrayIN = (object[])pDataIN;
                this.com.AsignaEmpresa(pArrayIN);
            }
            catch (FaultException xe)
            {
                throw new COMException(xe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] pArrayIN = (object[])pDataIN;

                object[] ObjParam;
                int result = this.com.EjecutarSQL(pArrayIN, out ObjParam, out pStError);
                pDataOUT = ObjParam;
                return result;
            }
            catch (FaultException xe)
            {
                throw new COMException(xe.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect, then repeat both the cast and the call once. The input is cast again
                // because the try block's local is out of scope here.
                this.InicializaServer();
                object[] pArrayIN = (object[])pDataIN;
                object[] ObjParam;
                int result = this.com.EjecutarSQL(pArrayIN, out ObjParam, out pStError);
                pDataOUT = ObjParam;
                return result;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object[] pArrayIN = (object[])pDataIN;
                object[] ObjParam;
                int result = this.com.EjecutarSQL(pArrayIN, out ObjParam, out pStError);
                pDataOUT = ObjParam;
                return result;
            }
            catch (System.Exception ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + ex2.Message);
            }
        }

        public Int32 Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pArrayIN = (object[])pDataIn;

                object[] pArrayOUT;
                int result = this.com.Procesar(pArrayIN, out pArrayOUT, out pStError);
                pDataOut = pArrayOUT;
                return result;
            }
            catch (FaultException xe)
            {
                throw new COMException(xe.Message);
            }
            catch (CommunicationException xe)
            {
                // As in ProgramLogin, transport errors and timeouts return 0 without reconnecting,
                // with pDataOut set to a boxed 0 and the exception text in pStError.
                pDataOut = 0;
                pStError = xe.Message;
                return 0;
            }
            catch (TimeoutException te)
            {
                pDataOut = 0;
                pStError = te.Message;
                return 0;
            }
            catch (System.Exception ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + ex2.Message);
            }
        }

        public Int32 Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pArrayIN = (object[])pDataIn;

                object[] pArrayOUT;
                int result = this.com.Progreso(pArrayIN, out pArrayOUT, out pStError);
                pDataOut = pArrayOUT;
                return result;
            }
            catch (FaultException xe)
            {
                throw new COMException(xe.Message);
            }
            catch (CommunicationException)
            {
                // Retried once after reconnecting, for both transport errors and timeouts, as in
                // EjecutarSQL.
                this.InicializaServer();
                object[] pArrayIN = (object[])pDataIn;
                object[] pArrayOUT;
                int result = this.com.Progreso(pArrayIN, out pArrayOUT, out pStError);
                pDataOut = pArrayOUT;
                return result;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object[] pArrayIN = (object[])pDataIn;
                object[] pArrayOUT;
                int result = this.com.Progreso(pArrayIN, out pArrayOUT, out pStError);
                pDataOut = pArrayOUT;
                return result;
            }
            catch (System.Exception ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + ex2.Message);
            }
        }

        /// <summary>
        /// Relies on Set_Appserver and ProgramLogin having run earlier, because it reuses what they
        /// stored. If the replayed login returns 1, it throws a COMException with the login's error
        /// text, so the caller's retry never runs. A 0 returned from a transport failure inside
        /// ProgramLogin does not throw, so the retry goes ahead on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_valueA, this.g_valueB);
            // g_data_out and g_Txterror are passed as out fields, so each replay overwrites them;
            // ProgramLogin also stores g_data_in again with the same value.
            if(this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(this.g_Txterror);
        }

        /// <summary>
        /// Each call aborts the old channel, whatever its state, and creates a new one; the
        /// arguments are kept for later reconnects.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            this.g_valueA = valueA;
            this.g_valueB = valueB;
            if (this.com != null)
                ((IClientChannel)this.com).Abort();
            // The Channel value is cast to IClientChannel here and in Dispose, so it must
            // implement that interface as well as IKNmPraprWCF.
            this.com = new ServiceWrapper<ServiceReference.IKNmPraprWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (this.com != null)
            {
                IClientChannel channel = (IClientChannel)this.com;
                // Calling Close on a faulted channel throws, so a faulted channel is aborted
                // instead. A channel in any other state is closed normally.
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
    }
}
