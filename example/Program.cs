// Hace la parte del cliente Delphi: crea KNmPasox, lo apunta al servidor, inicia sesión y hace cada llamada una vez.
// Uso: dotnet run --project example -- HOST PORT USER
using System;
using KNmPasoxBD;
namespace Ejemplo
{
    class Program
    {
        /// <summary>
        /// Arrays print as "[a, b]", recursing into nested arrays, so { "ana", new object[] { 1 } }
        /// gives [ana, [1]]; other values go through Convert.ToString, which turns null into an
        /// empty string.
        /// </summary>
        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "[" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "]";
        }

        /// <summary>
        /// args[0] to args[2] are host, port and user; they are not checked, so fewer than three
        /// arguments throw.
        /// </summary>
        static void Main(string[] args)
        {
            using (KNmPasox pasox = new KNmPasox())
            {
                // One KNmPasox serves both interfaces: IKNmPasox for the Kactus calls and
                // Midas.IAppServer for the AS_* calls.
                IKNmPasox kactus = pasox;
                Midas.IAppServer midas = pasox;
                object salida, owner = "owner", parametros = new object[] { "p1", 2 };
                string error;
                int cuenta;

                // The address must be set before ProgramLogin, and the login must succeed first,
                // since the test server rejects every other operation in a session that has not
                // logged in.
                kactus.Set_Appserver(args[0], args[1]);
                Console.WriteLine("ProgramLogin: " + kactus.ProgramLogin(new object[] { args[2], "clave" }, out salida, out error) + " " + Texto(salida) + " " + error);
                Console.WriteLine("Generic: " + kactus.Generic(new object[] { "consulta", 7 }, out salida) + " " + Texto(salida));
                Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
                kactus.ActualizarSalidas("NMPASOX");
                Console.WriteLine("ActualizarSalidas: hecho");
                kactus.BuscarPathProgramaArreglo(new object[] { "NMNOMINA", "NMLIQUID" }, "modo=1", "A", args[2], out salida);
                Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(salida));
                Console.WriteLine("GenerarRMT: " + kactus.GenerarRMT(new object[] { 2026, 12, "RMT" }));
                kactus.AsignaEmpresa(new object[] { "EMP01" });
                Console.WriteLine("AsignaEmpresa: hecho");
                Console.WriteLine("EjecutarSQL: " + kactus.EjecutarSQL(new object[] { "select * from nm_contr" }, out salida, out error) + " " + Texto(salida) + " " + error);

                // parametros is printed after the call because the call takes it by ref and can
                // replace it; the tests show it becomes an empty string and RecsOut is the length
                // of the sent array, 2 here.
                Console.WriteLine("AS_GetRecords: " + midas.AS_GetRecords("dspEmpleados", -1, out cuenta, 0, "select * from bi_emple", ref parametros, ref owner) + " RecsOut=" + cuenta + " Params='" + parametros + "'");
                Console.WriteLine("AS_GetParams: " + midas.AS_GetParams("dspContratos", ref owner));
                Console.WriteLine("AS_DataRequest: " + midas.AS_DataRequest("dspEmpleados", new object[] { "a", "b", "c" }));
                Console.WriteLine("AS_RowRequest: " + midas.AS_RowRequest("dspEmpleados", "fila 1", 1, ref owner));
                // Only the result's type name is printed; the tests show this call returning
                // DBNull.Value, so it shows DBNull.
                Console.WriteLine("AS_ApplyUpdates: " + midas.AS_ApplyUpdates("dspEmpleados", "delta", 0, out cuenta, ref owner).GetType().Name + " ErrorCount=" + cuenta);
                parametros = "p1";
                midas.AS_Execute("dspContratos", "update nm_contr set ind_acti = 'S'", ref parametros, ref owner);
                Console.WriteLine("AS_Execute: hecho");
                Console.WriteLine("AS_GetProviderNames: " + midas.AS_GetProviderNames());
            }
        }
    }
}
