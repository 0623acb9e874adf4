/*
 * Exposes a COM object that forwards each call to a session-based WCF service through one shared
 * channel and turns results and failures into forms COM callers can consume. Set_Appserver has to
 * run first because it builds the channel. ProgramLogin saves its input so that InicializaServer
 * can rebuild the channel and log in again. Some forwarding methods, on a communication failure or
 * timeout, reconnect this way and retry once. The others rethrow at once as COMException, mostly
 * with the fixed inactivity text appended. Dispose releases the channel.
 */
using System;
using System.ServiceModel;
using KNmFuelaBD.ServiceReference;
using KactusDiscovery;
using System.Runtime.InteropServices;

namespace KNmFuelaBD
{
    /// <summary>
    /// The fixed GUID gives this COM interface a stable identity, so already registered COM clients
    /// keep binding to it after a rebuild.
    /// </summary>
    [ComVisible(true), Guid("ACF82FF8-1D4F-4D0D-9C5E-628D7CDB0A8D")]
    public interface IKNmFuela
    {
        void Set_Appserver(String valueA, String valueB);
        Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError);
        Int32 Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        Int32 GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
    }

    /// <summary>
    /// AutoDual exposes every public member, including the Midas.IAppServer methods, through a dual
    /// interface. The ProgID is the name COM clients use to create the object late-bound.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual),ProgId("KNmFuelaBD.KNmFuela"),ComVisible(true)]
    [Guid("CF3F85C5-177D-472E-BB8D-DB1F75F661D8")]
    public class KNmFuela : IKNmFuela, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the WCF service. It stays null until Set_Appserver runs, so calling any
        /// forwarding method before that throws a NullReferenceException, which the method then
        /// wraps as a COMException.
        /// </summary>
        private IKNmFuelaWCF com = null;
        /// <summary>
        /// Holds the last login input given to ProgramLogin. InicializaServer replays it, and
        /// g_data_out and g_Txterror only receive the outputs of that replayed login.
        /// </summary>
        private Object g_data_in;
        private Object g_data_out;
        private String g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver so that InicializaServer can build an identical new channel.
        /// </summary>
        private String g_valueA;
        private String g_valueB;
        /// <summary>
        /// Appended after the exception type name when a timeout or communication failure is
        /// reported to COM. The text asks the user to log in again because the inactivity time was
        /// exceeded.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public Object AS_ApplyUpdates(String ProviderName, Object Delta, Int32 MaxErrors, out Int32 ErrorCount, ref Object OwnerData)
        {
            // FaultException derives from CommunicationException, so it has to be caught first.
            // Otherwise a fault raised by the service itself would trigger a reconnect and a
            // repeated update.
            try
            {
                Object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced with DBNull.Value, so COM receives a Null variant
                // rather than an Empty one.
                if (retorno == null) return DBNull.Value;
                else return retorno;
            }
            catch (FaultException Excepcion) { throw new COMException(Excepcion.Message); }
            catch(CommunicationException) { 
                // Reconnects and repeats the call once. An exception thrown inside this handler is
                // not caught by the later catch clauses, so a second failure leaves the method as
                // its original WCF exception type.
                InicializaServer();
                Object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retorno == null) return DBNull.Value;
                else return retorno;
            }
            catch(TimeoutException) {
                InicializaServer();
                Object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retorno == null) return DBNull.Value;
                else return retorno;
            }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        public Object AS_GetRecords(String ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, String CommandText, ref Object Params, ref Object OwnerData)
        {
            // The contract takes CommandText as a string and Params as an object array. Nulls and
            // DBNull are therefore normalised before the call.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";

            object[] arr_param;
            // An array is passed through as it is, and any other value is wrapped. For example,
            // DBNull becomes "" and then [""], and the value 5 becomes [5].
            if (Params is Object[] && !(Params is DBNull)) arr_param = (Object[])Params;
            else
            {
                arr_param = new object[1];
                arr_param[0] = Params;
            }

            try
            {
                Object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr_param, ref OwnerData);

                // The caller's Params always comes back as "". Whatever the service wrote back
                // into arr_param is not copied to the caller.
                Params = "";
                return retorno;
            }
            catch (FaultException Excepcion) { throw new COMException(Excepcion.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                Object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr_param, ref OwnerData);

                Params = "";
                return retorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr_param, ref OwnerData);

                Params = "";
                return retorno;
            }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        public Object AS_DataRequest(String ProviderName, Object Data)
        {
            object[] arr_objeto;

            // Data must be DBNull or an object array. This cast sits outside the try, so any other
            // value leaves the method as an InvalidCastException rather than a COMException.
            if (!(Data is DBNull)) arr_objeto = (Object[])Data;
            else
            {
                arr_objeto = new object[1];
                arr_objeto[0] = "";
            }

            // Only a communication failure is retried here. A timeout is reported straight away
            // with the inactivity text.
            try { return com.AS_DataRequest(ProviderName, arr_objeto); }
            catch (FaultException Excepcion) { throw new COMException(Excepcion.Message); }
            catch (CommunicationException) { 
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arr_objeto);
            }
            catch (TimeoutException Excepcion3) { throw new COMException(Excepcion3.GetType().FullName + Message);
            }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        public Object AS_GetProviderNames()
        {
            try { return com.AS_GetProviderNames(); }
            catch (FaultException Excepcion) { throw new COMException(Excepcion.Message); }
            catch (CommunicationException) { 
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException Excepcion3) { throw new COMException(Excepcion3.GetType().FullName + Message);
            }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        public Object AS_GetParams(String ProviderName, ref Object OwnerData)
        {
            try { return com.AS_GetParams(ProviderName, ref OwnerData); }
            catch (FaultException Excepcion) { throw new COMException(Excepcion.Message); }
            catch (CommunicationException) { 
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException Excepcion3) { throw new COMException(Excepcion3.GetType().FullName + Message);
            }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        public Object AS_RowRequest(String ProviderName, Object Row, Int32 RequestType, ref Object OwnerData)
        {
            try { return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (FaultException Excepcion) { throw new COMException(Excepcion.Message); }
            catch (CommunicationException) { 
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException Excepcion3) { throw new COMException(Excepcion3.GetType().FullName + Message);
            }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Unlike the other AS_ methods, no failure is retried here. A communication failure passes
        /// on its own message instead of the inactivity text.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
        {
            try { com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }
            catch (FaultException Excepcion) { throw new COMException(Excepcion.Message); }
            catch (CommunicationException Excepcion2) { throw new COMException(Excepcion2.Message); }
            catch (TimeoutException Excepcion3) { throw new COMException(Excepcion3.GetType().FullName + Message);
            }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Rebuilds the channel and logs in again, using the values saved by Set_Appserver and
        /// ProgramLogin. It throws a COMException carrying the login's error text when the login
        /// returns 1.
        /// </summary>
        private void InicializaServer() {
            this.Set_Appserver(g_valueA, g_valueB);
            // ProgramLogin returns 0 when it hits a communication failure or timeout, so no
            // exception is thrown here in that case and the caller goes on to retry.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(String valueA, String valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            // Aborts the previous channel, which may have failed, and replaces it. Every later call
            // goes through this new channel.
            if (com != null) ((IClientChannel)com).Abort();
            // The values stored above are kept even if building the wrapper throws, and com then
            // still points to the aborted channel.
            com = (new ServiceWrapper<IKNmFuelaWCF>(valueA, valueB)).Channel;
        }

        public Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError)
        {
            // The input is saved before the call is attempted, so InicializaServer replays it even
            // if this login fails.
            g_data_in = p_data_in;
            try
            {
                // An input that is not an object array raises InvalidCastException here, and the
                // general handler reports it as a COMException.
                Object[] param_in = (Object[])p_data_in;
                Object[] param_out;
                Int32 resultado = com.ProgramLogin(param_in, out param_out, out p_txtError);
                p_data_out = param_out;
                return resultado;
            }
            catch(FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            {
                // Transport failures do not throw. They return 0, with the exception message as
                // the error text and a boxed 0 as the output.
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
            { throw new COMException(e.Message); }
        }

        public Int32 Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] param_in;
            // DBNull is sent as the one-element array [""]. Any other value is cast outside the
            // try, so a value that is not an array escapes as an InvalidCastException.
            if (pDataIN is DBNull)
            {
                param_in = new object[1];
                param_in[0] = "";
            }
            else param_in = (Object[])pDataIN;

            try
            {
                Object[] param_out;
                Int32 retorno = com.Generic(param_in, out param_out);
                pDataOUT = param_out;
                return retorno;
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch(CommunicationException Excepcion1) { 
                // Neither a communication failure nor a timeout is retried here. Both are reported
                // with the inactivity text.
                throw new COMException(Excepcion1.GetType().FullName + Message); 
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// This method and the four that follow it never retry. Every transport failure becomes a
        /// COMException of the form exception type name, two spaces, then the inactivity text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException Excepcion1) { throw new COMException(Excepcion1.GetType().FullName + "  " + Message); }
            catch (TimeoutException Excepcion3) { throw new COMException(Excepcion3.GetType().FullName + "  " + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException Excepcion1) { throw new COMException(Excepcion1.GetType().FullName + "  " + Message); }
            catch (TimeoutException Excepcion3) { throw new COMException(Excepcion3.GetType().FullName + "  " + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so an input that is not an array reaches the general
                // handler and is reported with its type name.
                object[] param_in = (Object[])pArrPrograma;
                object[] param_out;

                com.BuscarPathProgramaArreglo(param_in, pStParams, pStTipUsua, pStCodUsua, out param_out);
                pDataOUT = param_out;
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException Excepcion1) { throw new COMException(Excepcion1.GetType().FullName + "  " + Message); }
            catch (TimeoutException Excepcion3) { throw new COMException(Excepcion3.GetType().FullName + "  " + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        public Int32 GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] param_in = (Object[])pDataIN;
                return com.GenerarRMT(param_in);
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException Excepcion1) { throw new COMException(Excepcion1.GetType().FullName + "  " + Message); }
            catch (TimeoutException Excepcion3) { throw new COMException(Excepcion3.GetType().FullName + "  " + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] param_in = (Object[])pDataIN;
                com.AsignaEmpresa(param_in);
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException Excepcion1) { throw new COMException(Excepcion1.GetType().FullName + "  " + Message); }
            catch (TimeoutException Excepcion3) { throw new COMException(Excepcion3.GetType().FullName + "  " + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        public Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
            try
            {
                // A cast failure here goes to the general handler, not to the retry paths, because
                // InvalidCastException is neither a CommunicationException nor a TimeoutException.
                Object[] param_in = (Object[])pDataIN;

                Object[] param_out;
                Int32 retorno = com.EjecutarSQL(param_in, out param_out, out pStError);
                pDataOUT = param_out;
                return retorno;
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException) 
            { 
                // After reconnecting, the input is cast again and the call is repeated once. A
                // failure of this retry escapes uncaught by the sibling handlers.
                InicializaServer();
                object[] param_in = (Object[])pDataIN;

                object[] param_out;
                Int32 retorno = com.EjecutarSQL(param_in, out param_out, out pStError);
                pDataOUT = param_out;
                return retorno;
            }
            catch (TimeoutException) 
            {
                InicializaServer();
                object[] param_in = (Object[])pDataIN;

                object[] param_out;
                Int32 retorno = com.EjecutarSQL(param_in, out param_out, out pStError);
                pDataOUT = param_out;
                return retorno;
            }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }

        }

        private void OnChannelFaulted(object sender, EventArgs e) { }

        /// <summary>
        /// Closes the channel, or aborts it when it is faulted. com is not cleared afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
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
}
