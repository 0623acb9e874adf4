// Stand-in for the application server that KNmFuela reaches over net.tcp: the company's own back
// end, with its database and sign-in, is not rebuilt. Every answer is computed from what was sent.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KNmFuelaBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// One instance per session: it keeps whether the session has logged in and what
    /// AS_ApplyUpdates stored per provider name.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKNmFuela : IKNmFuelaWCF
    {
        private Boolean ingresado = false;
        private Dictionary<String, Object> proveedores = new Dictionary<String, Object>();

        static void Main(String[] args)
        {
            ServiceHost host = Abrir(Int32.Parse(args[0]));
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens the service on net.tcp://localhost:{puerto}/KNmFuelaWCF.
        /// </summary>
        public static ServiceHost Abrir(Int32 puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKNmFuela));
            host.AddServiceEndpoint(typeof(IKNmFuelaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/KNmFuelaWCF");
            host.Open();
            return host;
        }

        private void VerificarIngreso()
        {
            if (!ingresado) throw new FaultException("La sesión no ha ingresado al servidor");
        }

        public Int32 ProgramLogin(Object[] pDataIN, out Object[] pDataOUT, out String pStError)
        {
            if (pDataIN == null || pDataIN.Length < 2 || String.IsNullOrEmpty(Convert.ToString(pDataIN[0])) || String.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
            {
                pDataOUT = new Object[0];
                pStError = "El usuario o la contraseña están vacíos";
                return 1;
            }
            ingresado = true;
            pDataOUT = new Object[] { pDataIN[0] };
            pStError = "";
            return 0;
        }

        public Int32 Generic(Object[] pDataIN, out Object[] pDataOUT)
        {
            VerificarIngreso();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            VerificarIngreso();
            return DateTime.Now;
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            VerificarIngreso();
            Console.WriteLine("ActualizarSalidas: " + pStCodProg);
        }

        public void AsignaEmpresa(Object[] pDataIN)
        {
            VerificarIngreso();
            Console.WriteLine("AsignaEmpresa: " + String.Join(", ", pDataIN));
        }

        public Int32 GenerarRMT(Object[] pDataIN)
        {
            VerificarIngreso();
            Console.WriteLine("GenerarRMT: " + String.Join(", ", pDataIN));
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(Object[] pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object[] pDataOUT)
        {
            VerificarIngreso();
            pDataOUT = new Object[pArrPrograma.Length];
            for (Int32 i = 0; i < pArrPrograma.Length; i++) pDataOUT[i] = pArrPrograma[i] + ".exe";
        }

        public Int32 EjecutarSQL(Object[] pDataIN, out Object[] pDataOUT, out String pStError)
        {
            VerificarIngreso();
            // There is no database here: the items received come back as the rows.
            if (String.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = new Object[0];
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public Object AS_ApplyUpdates(String ProviderName, Object Delta, Int32 MaxErrors, out Int32 ErrorCount, ref Object OwnerData)
        {
            VerificarIngreso();
            proveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public Object AS_GetRecords(String ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, String CommandText, ref Object[] Params, ref Object OwnerData)
        {
            VerificarIngreso();
            Object registros;
            proveedores.TryGetValue(ProviderName, out registros);
            RecsOut = registros == null ? 0 : 1;
            return registros;
        }

        public Object AS_GetProviderNames()
        {
            VerificarIngreso();
            return String.Join(",", proveedores.Keys);
        }

        public Object AS_DataRequest(String ProviderName, Object[] Data)
        {
            VerificarIngreso();
            return Data[0];
        }

        public Object AS_RowRequest(String ProviderName, Object Row, Int32 RequestType, ref Object OwnerData)
        {
            VerificarIngreso();
            return Row;
        }

        public Object AS_GetParams(String ProviderName, ref Object OwnerData)
        {
            VerificarIngreso();
            return OwnerData;
        }

        public void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
        {
            VerificarIngreso();
            Params = CommandText;
        }
    }
}
