// Stand-in for the Kactus application server: hosts the contract IKNmPasoxWCF (IRemoteAppService)
// over net.tcp with transport security, as the client asks, one instance per session. Each reply is computed from its request.
// Run: dotnet run --project stubs/KNmPasoxWCF -- PORT
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KNmPasoxBD.ServiceReference;
namespace KNmPasoxWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKactus : IRemoteAppService
    {
        bool firmado;
        List<string> proveedores = new List<string>();

        public static ServiceHost Abrir(string puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKactus));
            host.AddServiceEndpoint(typeof(IRemoteAppService), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://localhost:" + puerto + "/KNmPasoxWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Console.WriteLine("Servidor Kactus escuchando en " + Abrir(args[0]).Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "[" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "]";
        }

        void Recibir(string operacion, params object[] datos)
        {
            Console.WriteLine(operacion + " " + Texto(datos));
            if (!firmado && operacion != "ProgramLogin")
            {
                throw new FaultException(operacion + ": la sesión no ha iniciado con ProgramLogin");
            }
        }

        void Nombrar(string ProviderName)
        {
            if (!proveedores.Contains(ProviderName))
            {
                proveedores.Add(ProviderName);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("ProgramLogin", pDataIN);
            pDataOUT = null;
            pStError = null;
            if (Texto(pDataIN[0]) == "")
            {
                pStError = "ProgramLogin: falta el usuario";
                return 1;
            }
            firmado = true;
            pDataOUT = pDataIN;
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibir("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = Array.ConvertAll(pArrPrograma, programa => (object)(pStTipUsua + "/" + pStCodUsua + "/" + Texto(programa) + "?" + pStParams));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("EjecutarSQL", pDataIN);
            pDataOUT = null;
            pStError = null;
            if (Texto(pDataIN[0]) == "")
            {
                pStError = "EjecutarSQL: falta el texto SQL";
                return 1;
            }
            pDataOUT = pDataIN;
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibir("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Nombrar(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Recibir("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Nombrar(ProviderName);
            RecsOut = Params.Length;
            return ProviderName + ": " + CommandText;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Recibir("AS_DataRequest", ProviderName, Data);
            Nombrar(ProviderName);
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            Recibir("AS_GetProviderNames");
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Recibir("AS_GetParams", ProviderName, OwnerData);
            Nombrar(ProviderName);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Recibir("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Nombrar(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Recibir("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Nombrar(ProviderName);
        }
    }
}
