// Stand-in for the payroll application server, which can't be had here. It hosts the project's
// own ServiceReference.IKNmPraprWCF contract over net.tcp and answers from what it receives, so
// KNmPrapr can be run and tested; it holds none of the real server's logic.
// Run: mono AppServer.exe [host:port] [service]   (default localhost:8733 KNmPrapr)
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using KNmPraprBD.ServiceReference;

    // Mono's WCF sends the text of a thrown FaultException only when exception details are on.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmPraprService : IKNmPraprWCF
    {
        /// <summary>
        /// Every call received from any session, as "Operation(arguments)".
        /// </summary>
        public static readonly List<string> Calls = new List<string>();
        private static readonly Dictionary<string, object> Deltas = new Dictionary<string, object>();
        private string user;

        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "localhost:8733";
            string service = args.Length > 1 ? args[1] : "KNmPrapr";
            ServiceHost host = Open(address, service);
            Console.WriteLine("net.tcp://" + address + "/" + service + " abierto; Enter para terminar");
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            host.Close();
        }

        public static ServiceHost Open(string address, string service)
        {
            ServiceHost host = new ServiceHost(typeof(KNmPraprService));
            host.AddServiceEndpoint(typeof(IKNmPraprWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + address + "/" + service);
            host.Open();
            return host;
        }

        private static string Show(object value)
        {
            object[] array = value as object[];
            if (array != null)
                return "{" + string.Join(", ", array.Select(Show)) + "}";
            return value == null ? "null" : value.ToString();
        }

        private static void Keep(string operation, params object[] args)
        {
            string line = operation + "(" + string.Join(", ", args.Select(Show)) + ")";
            lock (Calls)
                Calls.Add(line);
            Console.WriteLine(line);
        }

        private void Receive(string operation, params object[] args)
        {
            Keep(operation, args);
            if (this.user == null)
                throw new FaultException("Se requiere ProgramLogin antes de " + operation);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Keep("ProgramLogin", pDataIN);
            pDataOUT = null;
            string name = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : null;
            if (string.IsNullOrEmpty(name))
            {
                pStError = "Usuario no informado";
                return 1;
            }
            this.user = name;
            pDataOUT = new object[] { this.user, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            this.Receive("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (Deltas)
                Deltas[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            this.Receive("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return ProviderName + ": " + CommandText + " " + Show(Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            this.Receive("AS_DataRequest", ProviderName, Data);
            return Show(Data);
        }

        public object AS_GetProviderNames()
        {
            this.Receive("AS_GetProviderNames");
            lock (Deltas)
                return string.Join(",", Deltas.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            this.Receive("AS_GetParams", ProviderName, OwnerData);
            object delta;
            lock (Deltas)
                Deltas.TryGetValue(ProviderName, out delta);
            return delta;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            this.Receive("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            this.Receive("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            this.Receive("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            this.Receive("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            this.Receive("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            this.Receive("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)("/" + pStTipUsua + "/" + pStCodUsua + "/" + p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            this.Receive("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.Receive("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.Receive("EjecutarSQL", pDataIN);
            return Echo(pDataIN, out pDataOUT, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            this.Receive("Procesar", pDataIn);
            return Echo(pDataIn, out pDataOut, out pStError);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            this.Receive("Progreso", pDataIn);
            return Echo(pDataIn, out pDataOut, out pStError);
        }

        private static int Echo(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
