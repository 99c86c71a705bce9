/*
 * Integration tests that drive KNmPasox over net.tcp against ServidorKactus hosted in the same
 * process, with a new host on a fresh loopback port for each test instance. Conectar sets the
 * address and logs in, since the server rejects other operations before ProgramLogin. The server
 * writes each received operation to Console, so Salida captures that output to show a call
 * arrived. Vencida adds a slow writer and a short client timeout to count how often a timed-out
 * call reached the server. Server faults and timeouts reach the caller as COMException.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using KNmPasoxBD;
using KNmPasoxWCF;
using Xunit;
namespace KNmPasoxBD.Tests
{
    // Cada prueba abre su propio servidor Kactus (stubs/KNmPasoxWCF) en un puerto libre de localhost.
    public class KNmPasoxTests : IDisposable
    {
        string puerto;
        ServiceHost host;

        public KNmPasoxTests()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped before the host binds
            // that number.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            host = ServidorKactus.Abrir(puerto);
        }

        public void Dispose()
        {
            // Abort tears the host down at once, without waiting for open client sessions to
            // close.
            host.Abort();
        }

        KNmPasox Conectar()
        {
            KNmPasox pasox = new KNmPasox();
            pasox.Set_Appserver("localhost", puerto);
            object salida;
            string error;
            // Asserting here stops the test at the login if it fails, before the operation under
            // test runs.
            Assert.Equal(0, pasox.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            return pasox;
        }

        /// <summary>
        /// The in-process server logs to Console.Out; finally restores it even when accion throws,
        /// and Vencida passes a Lenta as texto.
        /// </summary>
        static string Salida(Action accion, StringWriter texto = null)
        {
            TextWriter consola = Console.Out;
            texto = texto ?? new StringWriter();
            Console.SetOut(texto);
            try
            {
                accion();
            }
            finally
            {
                Console.SetOut(consola);
            }
            return texto.ToString();
        }

        // El servidor tarda un segundo en cada llamada que recibe.
        class Lenta : StringWriter
        {
            /// <summary>
            /// Recibir writes its line before returning, so sleeping here holds the reply past the
            /// 300 ms timeout while the arrival is already recorded.
            /// </summary>
            public override void WriteLine(string linea)
            {
                base.WriteLine(linea);
                Thread.Sleep(1000);
            }
        }

        // La llamada vence cuando el servidor ya la recibió: da cuántas veces le llegó la operación.
        static int Vencida(KNmPasox pasox, string operacion, Action accion)
        {
            ((IContextChannel)typeof(KNmPasox).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pasox)).OperationTimeout = TimeSpan.FromMilliseconds(300);
            // The private field com holds the client's channel; its OperationTimeout is cut to 300
            // ms so the one-second Lenta delay makes the call time out on the client.
            string salida = Salida(() => Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(accion).Message), new Lenta());
            // The operation name is used as a regex pattern and counted in the server log; a count
            // of 1 means the timed-out call was not sent again.
            return Regex.Matches(salida, operacion).Count;
        }

        [Fact]
        public void ProgramLogin_da_0_con_la_respuesta_y_1_con_el_error_cuando_se_rechaza()
        {
            IKNmPasox pasox = new KNmPasox();
            pasox.Set_Appserver("localhost", puerto);
            object salida;
            string error;
            // An empty user makes the server answer 1 with an error text, and the client passes
            // both through instead of throwing.
            Assert.Equal(1, pasox.ProgramLogin(new object[] { "", "clave" }, out salida, out error));
            Assert.Contains("falta el usuario", error);
            Assert.Equal(0, pasox.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            Assert.Equal(new object[] { "ana", "clave" }, (object[])salida);
        }

        [Fact]
        public void Generic_da_el_numero_y_la_respuesta_del_servidor()
        {
            object salida;
            Assert.Equal(2, Conectar().Generic(new object[] { "consulta", 7 }, out salida));
            Assert.Equal(new object[] { "consulta", 7 }, (object[])salida);
        }

        [Fact]
        public void BuscarFechaServidor_da_el_reloj_del_servidor()
        {
            Assert.InRange(Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_llega_al_servidor()
        {
            KNmPasox pasox = Conectar();
            Assert.Contains("ActualizarSalidas [NMPASOX]", Salida(() => pasox.ActualizarSalidas("NMPASOX")));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_da_la_respuesta_del_servidor()
        {
            object salida;
            Conectar().BuscarPathProgramaArreglo(new object[] { "NMNOMINA", "NMLIQUID" }, "modo=1", "A", "ana", out salida);
            Assert.Equal(new object[] { "A/ana/NMNOMINA?modo=1", "A/ana/NMLIQUID?modo=1" }, (object[])salida);
        }

        [Fact]
        public void GenerarRMT_da_el_numero_del_servidor()
        {
            Assert.Equal(3, Conectar().GenerarRMT(new object[] { 2026, 12, "RMT" }));
        }

        [Fact]
        public void AsignaEmpresa_llega_al_servidor()
        {
            KNmPasox pasox = Conectar();
            Assert.Contains("AsignaEmpresa [EMP01]", Salida(() => pasox.AsignaEmpresa(new object[] { "EMP01" })));
        }

        [Fact]
        public void EjecutarSQL_da_el_resultado_las_filas_y_el_error()
        {
            KNmPasox pasox = Conectar();
            object salida;
            string error;
            Assert.Equal(0, pasox.EjecutarSQL(new object[] { "select * from nm_contr" }, out salida, out error));
            Assert.Equal(new object[] { "select * from nm_contr" }, (object[])salida);
            Assert.Equal(1, pasox.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Contains("falta el texto SQL", error);
            Assert.Equal(1, Vencida(pasox, "EjecutarSQL", () => pasox.EjecutarSQL(new object[] { "update nm_contr" }, out salida, out error)));
        }

        [Fact]
        public void Lecturas_DataSnap_por_Midas_IAppServer()
        {
            Midas.IAppServer midas = Conectar();
            object owner = "owner", parametros = new object[] { "p1", 2 };
            int recs;
            // The server returns "ProviderName: CommandText" and sets RecsOut to the length of the
            // sent Params, 2 here; afterwards the ref parametros holds an empty string rather than
            // the array.
            Assert.Equal("dspEmpleados: select * from bi_emple", midas.AS_GetRecords("dspEmpleados", -1, out recs, 0, "select * from bi_emple", ref parametros, ref owner));
            Assert.Equal(2, recs);
            Assert.Equal("", parametros);
            Assert.Equal("dspContratos", midas.AS_GetParams("dspContratos", ref owner));
            Assert.Equal(3, midas.AS_DataRequest("dspEmpleados", new object[] { "a", "b", "c" }));
            Assert.Equal("fila 1", midas.AS_RowRequest("dspEmpleados", "fila 1", 1, ref owner));
            // The server records each provider name once, in order of first use, so the list is
            // dspEmpleados then dspContratos.
            Assert.Equal("dspEmpleados,dspContratos", midas.AS_GetProviderNames());
        }

        [Fact]
        public void DBNull_se_envia_como_un_arreglo_con_una_cadena_vacia()
        {
            KNmPasox pasox = Conectar();
            object salida, owner = null, parametros = DBNull.Value;
            int recs;
            // DBNull.Value is sent as { "" }: Generic answers the array length 1 and echoes the
            // array back.
            Assert.Equal(1, pasox.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);
            // A DBNull Params likewise arrives as a one-element array, so RecsOut is 1; a null
            // CommandText is accepted.
            pasox.AS_GetRecords("dspEmpleados", -1, out recs, 0, null, ref parametros, ref owner);
            Assert.Equal(1, recs);
            Assert.Equal(1, pasox.AS_DataRequest("dspEmpleados", DBNull.Value));
        }

        [Fact]
        public void Escrituras_DataSnap_por_Midas_IAppServer()
        {
            Midas.IAppServer midas = Conectar();
            object owner = "owner", parametros = "p1";
            int errores;
            // The server returns null and the client hands back DBNull.Value; Assert.Same works
            // because DBNull.Value is a single shared instance.
            Assert.Same(DBNull.Value, midas.AS_ApplyUpdates("dspEmpleados", "delta", 0, out errores, ref owner));
            Assert.Equal(0, errores);
            Assert.Contains("AS_Execute [dspContratos, update nm_contr, p1, owner]", Salida(() => midas.AS_Execute("dspContratos", "update nm_contr", ref parametros, ref owner)));
            Assert.Equal(1, Vencida((KNmPasox)midas, "AS_ApplyUpdates", () => midas.AS_ApplyUpdates("dspEmpleados", "delta", 0, out errores, ref owner)));
        }

        [Fact]
        public void El_rechazo_del_servidor_llega_como_COMException_con_su_texto()
        {
            KNmPasox pasox = new KNmPasox();
            pasox.Set_Appserver("localhost", puerto);
            // Without ProgramLogin the server raises a FaultException; the client turns it into a
            // COMException that keeps the fault's text.
            COMException ex = Assert.Throws<COMException>(() => pasox.BuscarFechaServidor());
            Assert.Contains("la sesión no ha iniciado con ProgramLogin", ex.Message);
        }

        [Fact]
        public void Tras_reiniciar_el_servidor_AS_GetRecords_inicia_sesion_de_nuevo_y_las_demas_avisan()
        {
            KNmPasox lectura = Conectar(), fecha = Conectar(), login = Conectar();
            host.Abort();
            host = ServidorKactus.Abrir(puerto);
            object salida, owner = null, parametros = "p1";
            string error;
            int recs;
            // AS_GetRecords still gets the server's answer after the restart, while the next two
            // calls only report the lost session.
            Assert.Equal("dspEmpleados: select 1", lectura.AS_GetRecords("dspEmpleados", -1, out recs, 0, "select 1", ref parametros, ref owner));
            COMException ex = Assert.Throws<COMException>(() => fecha.BuscarFechaServidor());
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            Assert.Equal(0, login.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            // ProgramLogin still returns 0 but puts 0 in salida and a non-empty error, so callers
            // must check error as well as the result.
            Assert.Equal(0, salida);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Dispose_cierra_la_conexion()
        {
            KNmPasox pasox = Conectar();
            pasox.Dispose();
            COMException ex = Assert.Throws<COMException>(() => pasox.BuscarFechaServidor());
            Assert.Contains("ObjectDisposedException", ex.Message);
        }
    }
}
