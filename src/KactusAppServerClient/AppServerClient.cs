/*
 * Exposes a COM-visible client that passes calls from COM callers to the WCF application-server
 * contract IAppServerWcf and turns most failures into a COMException. Set_Appserver must run
 * first, because it stores host and port and builds the channel in com, which every other method
 * uses. ProgramLogin saves its input in g_data_in so that InicializaServer can rebuild the channel
 * and replay the login after a CommunicationException. Several methods then repeat their call
 * once. Arguments arrive from COM as object and are cast or wrapped into object[] before the call
 * goes out, and Dispose closes the channel or aborts it when it is faulted.
 */
using System;

using Midas;
using KactusDiscovery;
using System.Runtime.InteropServices;
using System.ServiceModel;


namespace KactusAppServerClient
{
    /// <summary>
    /// COM-facing contract whose parameters are plain object, so that COM Variants, usually arrays,
    /// can cross. AppServerClient carries out each member by delegating to the WCF channel.
    /// </summary>
    [ComVisible(true), Guid("FBDF6F08-3645-4495-AD56-C8E1C20E174B")]
    public interface IAppServerClient
    {

        /// <summary>
        /// Must be called before any other member, since the channel field stays null until this
        /// runs.
        /// </summary>
        void Set_Appserver(string host, string port);

        /// <summary>
        /// Returns the server's result code. When the server cannot be reached or times out, the
        /// implementation returns 1 with the reason in p_txtError instead of throwing.
        /// </summary>
        int ProgramLogin(object p_data_in,
                          out object p_data_out
                          , out string p_txtError
                          );

        /// <summary>
        /// pDataIN may be DBNull, which is sent as a one-element array holding an empty string;
        /// anything else must be an object[].
        /// </summary>
        int Generic
        (
             object pDataIN,
             out object pDataOUT
        )
        ;

        System.DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo
        (
             object pArrPrograma,
             string pStParams,
             string pStTipUsua,
             string pStCodUsua,
             out object pDataOUT
        )
        ;


        int GenerarRMT
        (
             object pDataIN
        );

        void AsignaEmpresa
        (
             object pDataIN
        );

        int EjecutarSQL
        (
             object pDataIN,
             out object pDataOUT,
             out string pStError
        );
    }
    /// <summary>
    /// Besides the COM interface, the class implements IAppServer, whose AS_ members pass provider
    /// calls through. AutoDual exposes every public member to COM late and early binding.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]

    [Guid("E51684C2-2D1A-4A3D-A412-2D42F06F74BA"), ProgId("GaltaTor.KGnVwepx")]
    public class AppServerClient : IAppServerClient, IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs. It is replaced each time InicializaServer reconnects.
        /// </summary>
        private KactusAppServerClient.ServiceReference.IAppServerWcf com;
        /// <summary>
        /// Appended to the exception type name when a call fails through lost connection or
        /// timeout, so the COM caller sees a fixed inactivity notice instead of the WCF text.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Input of the most recent ProgramLogin call, kept so that InicializaServer can replay the
        /// same login on a new channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login; nothing in this class reads it back.
        /// </summary>
        object g_data_out;
        String g_Txterror;
        /// <summary>
        /// Endpoint from the last Set_Appserver call, reused to rebuild the channel.
        /// </summary>
        string g_host;
        string g_port;

        public AppServerClient()
        {
        }
        #region Metodos No Midas.org
        /// <summary>
        /// Rebuilds the channel from the stored host and port, then logs in again with the stored
        /// login data. It relies on Set_Appserver and ProgramLogin having run earlier in the
        /// object's life.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            // ProgramLogin also returns 1 on communication and timeout failures, so a server that
            // is still down ends here as a COMException carrying that failure's message.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }


        #endregion

        #region Metodos mindas.org
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object resultado;
            try
            {
                // The result crosses COM as a Variant. A null reply is swapped for DBNull.Value so
                // the caller receives a Null Variant rather than an empty one.
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (resultado == null)
                    return DBNull.Value;
                else
                    return resultado;
            }
            catch (FaultException acEx)
            {

                throw new COMException(acEx.Message);
            }
            catch (CommunicationException)    //cubre caida total del Server o los Proxies (WCF)
            {
                // Reconnect and repeat the call once. An exception thrown by this second attempt
                // is not caught by the sibling handlers, so it leaves the method unwrapped.
                InicializaServer();
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (resultado == null)
                    return DBNull.Value;
                else
                    return resultado;
            }
            catch (TimeoutException acEx)   //evalua perdida de conexion unicamente
            {
                // Timeouts are not retried here; only the type name and the fixed message reach
                // the caller.
                throw new COMException(acEx.GetType().FullName + Message);
            }
            catch (Exception acEx)
            {
                throw new COMException(acEx.GetType().FullName + acEx.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract sends a string, so a missing CommandText is sent as an empty string.
            if (CommandText == null)
            { CommandText = ""; }

            // A DBNull Params becomes "" and is then wrapped below, so the server receives a
            // one-element array holding an empty string.
            if (Params is DBNull)
                Params = "";

            object[] aParams = null;        //reservo espacio
            // The contract needs object[]. A single value is wrapped, so Params = 5 becomes {5},
            // while an array passes as is.
            if (Params is object[])
            {
                aParams = (object[])Params;
            }
            else
            {
                aParams = new object[1];
                aParams[0] = Params;
            }

            try
            {


                object r = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParams, ref OwnerData);
                // Whatever the service writes back into aParams stays there. The caller's Params
                // always reads "" after a successful call.
                Params = "";
                return r;
            }
            catch (FaultException acEx)
            {
                throw new COMException(acEx.Message);
            }
            catch (CommunicationException)    //cubre caida total del Server o los Proxies (WCF)
            {
                InicializaServer();

                object r = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParams, ref OwnerData);
                Params = "";

                return r;

            }
            catch (TimeoutException)   //evalua perdida de conexion unicamente
            {
                // Unlike the other AS_ methods, a timeout here also reconnects and repeats the
                // call.
                InicializaServer();


                object r = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParams, ref OwnerData);
                Params = "";

                return r;
            }
            catch (Exception acEx)
            {
                throw new COMException(acEx.GetType().FullName + acEx.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] aParams;
            // Data that is neither DBNull nor object[] makes this cast throw before the try block,
            // so that InvalidCastException is not wrapped in a COMException.
            if (!(Data is DBNull))
                aParams = (object[])Data;
            else
            {
                aParams = new object[1];
                aParams[0] = "";
            }


            try
            {
                return com.AS_DataRequest(ProviderName, aParams);

            }
            catch (FaultException acEx)
            {
                throw new COMException(acEx.Message);
            }
            catch (CommunicationException)    //cubre caida total del Server o los Proxies (WCF)
            {
                InicializaServer();

                return com.AS_DataRequest(ProviderName, aParams);

            }
            catch (TimeoutException acEx)   //evalua perdida de conexion unicamente
            {
                throw new COMException(acEx.GetType().FullName + Message);
            }
            catch (Exception acEx)
            {
                throw new COMException(acEx.GetType().FullName + acEx.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Same pattern as the other provider calls: a fault passes its message through, a
                // lost connection reconnects and retries once, and everything else is wrapped with
                // its type name.
                return com.AS_GetProviderNames();
            }
            catch (FaultException acEx)
            {
                throw new COMException( acEx.Message);
            }
             catch (CommunicationException) //cubre caida total del Server o los Proxies (WCF)
             {
                 InicializaServer();
                 return com.AS_GetProviderNames();
             }
            catch (TimeoutException acEx)   //evalua perdida de conexion unicamente
            {
               throw new COMException(acEx.GetType().FullName + Message);
            }
            catch (Exception acEx)
            {
                throw new COMException(acEx.GetType().FullName + acEx.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException acEx)
            {
                throw new COMException(acEx.Message);
            }
            catch (CommunicationException)    //cubre caida total del Server o los Proxies (WCF)
            {
                    InicializaServer();
                    return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException acEx)   //evalua perdida de conexion unicamente
            {
                throw new COMException(acEx.GetType().FullName + Message);
            }
            catch (Exception acEx)
            {
                throw new COMException(acEx.GetType().FullName + acEx.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException acEx)
            {
                throw new COMException(acEx.Message);
            }
            catch (CommunicationException)    //cubre caida total del Server o los Proxies (WCF)
            {
                    InicializaServer();
                    return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException acEx)   //evalua perdida de conexion unicamente
            {
                throw new COMException(acEx.GetType().FullName + Message);
            }
            catch (Exception acEx)
            {
                throw new COMException(acEx.GetType().FullName + acEx.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, a CommunicationException here is not retried. Its message
        /// goes straight to the caller.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException acEx)
            {
                throw new COMException(acEx.Message);
            }
            catch (CommunicationException acEx)
            {
                throw new COMException(acEx.Message);
            }
            catch (TimeoutException acEx)   //evalua perdida de conexion unicamente
            {
                throw new COMException(acEx.GetType().FullName + Message);
            }
            catch (Exception acEx)
            {
                throw new COMException(acEx.GetType().FullName + acEx.Message);
            }
        }
        #endregion

        #region Producto
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            // The channel is rebuilt on every call, so calling this again points all later calls
            // at the new endpoint.
            com = new ServiceWrapper<KactusAppServerClient.ServiceReference.IAppServerWcf>(host, port).Channel;

        }
        #endregion

        #region Midas.IAppSever_Members
   
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so the input is kept for replay even if this login
                // fails.
                g_data_in = p_data_in;
                object[] P_DATA_IN = (object[])p_data_in;
                object[] p_DATA_OUT;
                int resultado = com.ProgramLogin(P_DATA_IN, out p_DATA_OUT, out p_txtError);
                p_data_out = p_DATA_OUT;
                return resultado;
            }
            catch (FaultException acEx)
            {
                throw new COMException(acEx.Message);
            }
            catch (CommunicationException ex)    //cubre caida total del Server o los Proxies (WCF)
            {
                // Connectivity failures are reported through the return value instead of an
                // exception. InicializaServer depends on this, and p_data_out carries a boxed 0
                // instead of an array.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)   //evalua perdida de conexion unicamente
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception acEx)
            {
                throw new COMException(acEx.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] in_obj;
            // DBNull from COM is sent as {""} so the contract always receives an array.
            if (pDataIN is DBNull)
            {
                in_obj = new object[1];
                in_obj[0] = "";

            }
            else
                in_obj = (object[])pDataIN;

            try
            {
                object[] PD;
                int resultado = com.Generic(in_obj, out PD);
                pDataOUT = PD;
                return resultado;
            }
            catch (FaultException acEx)
            {
                throw new COMException(acEx.Message);
            }
            catch (CommunicationException acEx)
            {
                // Generic does not reconnect. Communication and timeout failures both surface with
                // the fixed inactivity message.
                throw new COMException(acEx.GetType().FullName + Message);
            }
            catch (TimeoutException acEx)
            {
                throw new COMException(acEx.GetType().FullName + Message);
            }
            catch (Exception acEx)
            {
                throw new COMException(acEx.GetType().FullName + acEx.Message);
            }

        }

        public System.DateTime BuscarFechaServidor()
        {
            try
            {

                // No reconnect is attempted for this call. Each failure is reported with the
                // exception type name, two spaces and either the fixed message or the original
                // text.
                return com.BuscarFechaServidor();
            }
            catch (FaultException acEx)
            {
                throw new COMException(acEx.Message);
            }
            catch (CommunicationException acEx)
            {
                throw new COMException(acEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException acEx)
            {
                throw new COMException(acEx.GetType().FullName + "  " + Message);
            }
            catch (Exception acEx)
            {
                throw new COMException(acEx.GetType().FullName + "  " + acEx.Message);
            }

        }

       public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException acEx)
            {
                throw new COMException(acEx.Message);
            }
            catch (CommunicationException acEx)
            {
                throw new COMException(acEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException acEx)
            {
                throw new COMException(acEx.GetType().FullName + "  " + Message);
            }
            catch (Exception acEx)
            {
                throw new COMException(acEx.GetType().FullName + "  " + acEx.Message);
            }

        }

         public void BuscarPathProgramaArreglo
        (
             object pArrPrograma,
             string pStParams,
             string pStTipUsua,
             string pStCodUsua,
             out object pDataOUT
        )
        {

            try
            {
                
                object[] PD;
                // The cast sits inside the try block, so an argument that is not an array is
                // reported through the general handler as a wrapped InvalidCastException.
                object[] arPro=(object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(arPro, pStParams, pStTipUsua, pStCodUsua, out PD);

                pDataOUT = PD;
              
            }
            catch (FaultException acEx)
            {
                throw new COMException(acEx.Message);
            }
            catch (CommunicationException acEx)
            {
                throw new COMException(acEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException acEx)
            {
                throw new COMException(acEx.GetType().FullName + "  " + Message);
            }
            catch (Exception acEx)
            {
                throw new COMException(acEx.GetType().FullName + "  " + acEx.Message);
            }

        }


        /// <summary>
        /// The server's integer result is returned unchanged. pDataIN must be an object[], and the
        /// cast is checked inside the try block.
        /// </summary>
        public int GenerarRMT
        (
            object pDataIN
        )
        {

            try
            {
                object[] aParams = (object[])pDataIN;
                return com.GenerarRMT(aParams);

            }
            catch (FaultException acEx)
            {
                throw new COMException(acEx.Message);
            }
            catch (CommunicationException acEx)
            {
                throw new COMException(acEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException acEx)
            {

                throw new COMException(acEx.GetType().FullName + "  " + Message);
            }
            catch (Exception acEx)
            {

                throw new COMException(acEx.GetType().FullName + "  " + acEx.Message);
            }

        }

        public void AsignaEmpresa
      (
            object pDataIN
      )
        {
            try
            {
                // No reconnect is attempted. Lost connection and timeout both report the fixed
                // message.
                object[] aParams = (object[])pDataIN;
                com.AsignaEmpresa(aParams);

            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException acEx)
            {
                throw new COMException(acEx.GetType().FullName + "  " + Message);
            }
            catch (Exception acEx)
            {
                throw new COMException(acEx.GetType().FullName + "  " + acEx.Message);
            }
        }


        public int EjecutarSQL
        (
             object pDataIN,
             out object pDataOUT,
             out string pStError
        )
        {
            try
            {

                object[] PD;
                object[] PdataIn = (object[])pDataIN;

                int resultado = com.EjecutarSQL(PdataIn, out PD, out pStError);

                pDataOUT = PD;
                return resultado;

                    
            }
            catch (FaultException acEx)
            {
                throw new COMException(acEx.Message);
            }
            catch (CommunicationException)
            {
                // EjecutarSQL is the only one of the interface methods that reconnects after a
                // lost connection. It redoes the cast because the locals of the try block are out
                // of scope here.
                InicializaServer();
                object[] PD;
                object[] PdataIn = (object[])pDataIN;
                int resultado = com.EjecutarSQL(PdataIn, out PD, out pStError);
                pDataOUT = PD;
                return resultado;
            }
            catch (TimeoutException acEx)
            {
                // Timeouts are not retried here, unlike a lost connection.
                throw new COMException(acEx.GetType().FullName + "  " + Message);
            }
            catch (Exception acEx)
            {
                throw new COMException(acEx.GetType().FullName + "  " + acEx.Message);
            }
        }

        #endregion

        /// <summary>
        /// The channel is null when Set_Appserver was never called, and nothing is released in that
        /// case.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel cannot be closed gracefully, so it is aborted and the method
                // returns without calling Close.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                    return;
                }

                ((IClientChannel)com).Close();
            }
            
        }
    }
}
