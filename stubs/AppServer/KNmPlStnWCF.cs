// Stand-in for the real application server, which is not rebuilt here: it answers the IKNmPlStnWCF contract so that the library's code can run.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KNmPlStnBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmPlStnWCF : IKNmPlStnWCF
    {
        private static string usuario;
        private static string clave;
        private static int sesiones;
        // One data packet per provider name, for the whole server.
        private static readonly Dictionary<string, object> paquetes = new Dictionary<string, object>();
        private bool conectado;

        /// <summary>
        /// Opens the service at net.tcp://localhost:port/KNmPlStnWCF, over the binding that
        /// ServiceWrapper uses, accepting only the given user and password.
        /// </summary>
        public static ServiceHost Host(int port, string user, string password)
        {
            usuario = user;
            clave = password;
            var host = new ServiceHost(typeof(KNmPlStnWCF));
            host.AddServiceEndpoint(typeof(IKNmPlStnWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/KNmPlStnWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            var host = Host(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("AppServer escuchando en el puerto " + args[0]);
            Console.In.ReadToEnd();
            host.Close();
        }

        private static string Texto(object valor)
        {
            var arreglo = valor as object[];
            if (arreglo != null) return "{" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "}";
            return valor is string ? "\"" + valor + "\"" : Convert.ToString(valor);
        }

        // Prints the call with its values; every operation but ProgramLogin needs a logged-in session.
        private string Recibe(string operacion, params object[] valores)
        {
            string texto = operacion + " " + Texto(valores);
            Console.WriteLine(texto);
            if (!conectado)
                throw new FaultException("Sesion sin ingreso: " + operacion + " requiere ProgramLogin");
            return texto;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Texto(pDataIN[0]));
            conectado = Equals(pDataIN[0], usuario) && Equals(pDataIN[1], clave);
            if (!conectado)
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no validos: " + pDataIN[0];
                return 1;
            }
            pDataOUT = new object[] { usuario, Interlocked.Increment(ref sesiones) };
            pStError = "";
            return 2;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibe("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (paquetes) paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Recibe("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            OwnerData = CommandText;
            object paquete;
            lock (paquetes) paquetes.TryGetValue(ProviderName, out paquete);
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Recibe("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Recibe("AS_GetProviderNames");
            lock (paquetes) return string.Join(",", paquetes.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Recibe("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Recibe("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Recibe("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibe("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibe("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibe("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibe("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = Array.ConvertAll(pArrPrograma, codigo => (object)("programas/" + codigo + ".exe"));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibe("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibe("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibe("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
