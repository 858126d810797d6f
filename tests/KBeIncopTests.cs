using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KBeIncopBD.Tests
{
    // Each job of KBeIncop, called as a COM client calls it, against the stand-in server.
    public class KBeIncopTests : IClassFixture<ServidorKactus>
    {
        private readonly ServidorKactus servidor;

        public KBeIncopTests(ServidorKactus servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Returns the client even when the login fails, so the caller must check retorno. The
        /// password "kactus" succeeds and "errada" fails.
        /// </summary>
        private KBeIncop Conectar(string clave, out int retorno, out object datos, out string error)
        {
            KBeIncop kbe = new KBeIncop();
            kbe.Set_Appserver(servidor.Direccion, "KBeIncopWCF");
            retorno = kbe.ProgramLogin(new object[] { "admin", clave }, out datos, out error);
            return kbe;
        }

        /// <summary>
        /// Logs in and assigns company 01, the session state that GenerarRMT records next to the
        /// user.
        /// </summary>
        private KBeIncop Conectar()
        {
            int retorno;
            object datos;
            string error;
            KBeIncop kbe = Conectar("kactus", out retorno, out datos, out error);
            kbe.AsignaEmpresa(new object[] { "01" });
            return kbe;
        }

        /// <summary>
        /// The first element is the SQL and the rest fill its ? marks in order. A query gives its
        /// rows, and a statement gives a one-element array with the affected count. A failure fails
        /// the assertion here.
        /// </summary>
        private static object[] Consultar(KBeIncop kbe, params object[] datos)
        {
            object salida;
            string error;
            Assert.Equal(0, kbe.EjecutarSQL(datos, out salida, out error));
            return (object[])salida;
        }

        [Fact]
        public void ProgramLogin_DaCeroYLosDatosDelUsuario()
        {
            int retorno;
            object datos;
            string error;
            using KBeIncop kbe = Conectar("kactus", out retorno, out datos, out error);
            Assert.Equal(0, retorno);
            // datos is the usuario and nombre row of the matching user.
            Assert.Equal(new object[] { "admin", "Administrador" }, datos);
        }

        [Fact]
        public void GenerarRMT_GuardaLaSolicitudConElUsuarioYLaEmpresaAsignada()
        {
            using KBeIncop kbe = Conectar();
            Assert.Equal(0, kbe.GenerarRMT(new object[] { "RMT", 2026 }));
            // GenerarRMT joins its data with ';', so { "RMT", 2026 } is stored as "RMT;2026" along
            // with user admin and company 01.
            Assert.Equal(new object[] { new object[] { "admin", "01" } }, Consultar(kbe, "SELECT usuario, empresa FROM rmt WHERE datos = ?", "RMT;2026"));
        }

        [Fact]
        public void BuscarFechaServidor_DaLaFechaDelServidor()
        {
            using KBeIncop kbe = Conectar();
            // A minute either way allows for the round trip between two processes on the same
            // machine.
            Assert.InRange(kbe.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Generic_DevuelveLosDatosYUnDBNullComoVacio()
        {
            using KBeIncop kbe = Conectar();
            object salida;
            Assert.Equal(0, kbe.Generic(new object[] { "a", 1 }, out salida));
            Assert.Equal(new object[] { "a", 1 }, salida);
            // The server echoes its input, so this expects KBeIncop to send a DBNull input as a
            // single empty string.
            kbe.Generic(DBNull.Value, out salida);
            Assert.Equal(new object[] { "" }, salida);
        }

        [Fact]
        public void ActualizarSalidas_RegistraLaSalidaDelUsuario()
        {
            using KBeIncop kbe = Conectar();
            kbe.ActualizarSalidas("BIEMPLEA");
            // Contains rather than Equal, because the salidas table can hold more rows from
            // earlier calls in the same server process.
            Assert.Contains(new object[] { "admin" }, Consultar(kbe, "SELECT usuario FROM salidas WHERE programa = ?", "BIEMPLEA"));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DaLaRutaConLosParametrosOVacio()
        {
            using KBeIncop kbe = Conectar();
            object salida;
            kbe.BuscarPathProgramaArreglo(new object[] { "NMNOMINA", "NOEXISTE" }, "/auto", "A", "admin", out salida);
            // The path is ruta, a space and pStParams. An unknown code gives "" in its position
            // rather than dropping it, so the output stays aligned with the input.
            Assert.Equal(new object[] { @"C:\Kactus\NmNomina.exe /auto", "" }, salida);
        }

        [Fact]
        public void EjecutarSQL_DaLasFilasDeUnaConsultaYLasAfectadasDeUnaSentencia()
        {
            using KBeIncop kbe = Conectar();
            // SQLite gives integer columns back as long, hence 1L rather than 1.
            Assert.Equal(new object[] { new object[] { 1L, "Carlos Gómez" } }, Consultar(kbe, "SELECT codigo, nombre FROM empleados WHERE codigo = ?", 1));
            // The UPDATE touches every row of empleados, which holds two rows, so the affected
            // count is 2.
            Assert.Equal(new object[] { 2 }, Consultar(kbe, "UPDATE empleados SET cargo = cargo"));
        }

        [Fact]
        public void AS_GetProviderNames_DaLasTablas()
        {
            using KBeIncop kbe = Conectar();
            // Names come back in alphabetical order because the server sorts them with ORDER BY
            // name.
            Assert.Equal(new object[] { "empleados", "empresas", "programas", "rmt", "salidas", "usuarios" }, kbe.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetRecords_DaLosRegistrosHastaCountYLosDeUnaConsulta()
        {
            using KBeIncop kbe = Conectar();
            int registros;
            object parametros = DBNull.Value;
            object propietario = null;
            // A null command text reads the whole table, and Count -1 leaves the row count
            // unlimited.
            Assert.Equal(2, ((object[])kbe.AS_GetRecords("empleados", -1, out registros, 0, null, ref parametros, ref propietario)).Length);
            Assert.Equal(2, registros);
            // This expects KBeIncop to turn the DBNull sent in Params into an empty string on the
            // way back.
            Assert.Equal("", parametros);
            // Count 1 cuts the two rows down to one.
            Assert.Single((object[])kbe.AS_GetRecords("empleados", 1, out registros, 0, "", ref parametros, ref propietario));
            parametros = new object[] { 2 };
            // With a command text, the Params array supplies the ? values: codigo 2 selects a
            // single name.
            Assert.Equal(new object[] { new object[] { "Luisa Martínez" } }, kbe.AS_GetRecords("empleados", -1, out registros, 0, "SELECT nombre FROM empleados WHERE codigo = ?", ref parametros, ref propietario));
        }

        [Fact]
        public void AS_ApplyUpdates_EscribeLasFilasYDaDBNullSinErrores()
        {
            using KBeIncop kbe = Conectar();
            int errores;
            object propietario = null;
            // The server returns null when there are no errors, and this expects KBeIncop to hand
            // that on as DBNull.Value. INSERT OR REPLACE lets the same row be written again
            // without an error.
            Assert.Equal(DBNull.Value, kbe.AS_ApplyUpdates("empresas", new object[] { new object[] { "03", "Empresa Tres" } }, -1, out errores, ref propietario));
            Assert.Equal(0, errores);
            Assert.Equal(new object[] { new object[] { "Empresa Tres" } }, Consultar(kbe, "SELECT nombre FROM empresas WHERE codigo = '03'"));
        }

        [Fact]
        public void AS_DataRequest_DevuelveLosDatosYUnDBNullComoVacio()
        {
            using KBeIncop kbe = Conectar();
            Assert.Equal(new object[] { "x", 7 }, kbe.AS_DataRequest("empleados", new object[] { "x", 7 }));
            Assert.Equal(new object[] { "" }, kbe.AS_DataRequest("empleados", DBNull.Value));
        }

        [Fact]
        public void AS_GetParams_DaLasColumnasDelProveedor()
        {
            using KBeIncop kbe = Conectar();
            object propietario = null;
            Assert.Equal(new object[] { "codigo", "nombre", "cargo" }, kbe.AS_GetParams("empleados", ref propietario));
        }

        [Fact]
        public void AS_RowRequest_DaLaFilaDeLaClave()
        {
            using KBeIncop kbe = Conectar();
            object propietario = null;
            // RowRequest matches Row against the provider's first column, here codigo, and gives
            // the whole row.
            Assert.Equal(new object[] { 2L, "Luisa Martínez", "Contadora" }, kbe.AS_RowRequest("empleados", 2, 0, ref propietario));
        }

        [Fact]
        public void AS_Execute_EjecutaLaSentenciaConLosParametros()
        {
            using KBeIncop kbe = Conectar();
            object parametros = new object[] { "Empresa Dos S.A.", "02" };
            object propietario = null;
            kbe.AS_Execute("empresas", "UPDATE empresas SET nombre = ? WHERE codigo = ?", ref parametros, ref propietario);
            Assert.Equal(new object[] { new object[] { "Empresa Dos S.A." } }, Consultar(kbe, "SELECT nombre FROM empresas WHERE codigo = '02'"));
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KBeIncop kbe = Conectar();
            kbe.Dispose();
            // Disposed without using, because the point is that a call after Dispose fails with a
            // COMException whose message names the disposed state.
            Assert.Contains("Disposed", Assert.Throws<COMException>(() => kbe.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ProgramLogin_ConClaveErrada_DaUnoYElMotivo()
        {
            int retorno;
            object datos;
            string error;
            using KBeIncop kbe = Conectar("errada", out retorno, out datos, out error);
            Assert.Equal(1, retorno);
            Assert.Equal("Usuario o clave no válidos", error);
        }

        [Fact]
        public void FallasDelServidor_DanCOMExceptionConSuMensajeYLaSesionSigue()
        {
            using KBeIncop kbe = Conectar();
            // The FaultException's text reaches the client unchanged as the COMException message.
            Assert.Equal("Empresa desconocida: 99", Assert.Throws<COMException>(() => kbe.AsignaEmpresa(new object[] { "99" })).Message);
            int registros;
            object parametros = DBNull.Value;
            object propietario = null;
            Assert.Equal("Proveedor desconocido: nomina", Assert.Throws<COMException>(() => kbe.AS_GetRecords("nomina", -1, out registros, 0, "", ref parametros, ref propietario)).Message);
            // The session is still logged in with its company after both faults, since GenerarRMT
            // would otherwise be refused.
            Assert.Equal(0, kbe.GenerarRMT(new object[] { "sigue" }));
        }

        [Fact]
        public void EjecutarSQL_ConSQLErrado_DaUnoYElMensaje()
        {
            using KBeIncop kbe = Conectar();
            object salida;
            string error;
            Assert.Equal(1, kbe.EjecutarSQL(new object[] { "SELEC 1" }, out salida, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void AS_GetRecords_TrasReiniciarElServidor_IngresaDeNuevoYResponde()
        {
            using KBeIncop kbe = Conectar();
            // Killing the process drops its sessions and in-memory data, so the next call fails.
            servidor.Detener();
            int registros;
            object parametros = DBNull.Value;
            object propietario = null;
            Assert.Throws<COMException>(() => kbe.AS_GetRecords("empleados", -1, out registros, 0, "", ref parametros, ref propietario));
            // The new process has no session for this client and refuses calls before
            // ProgramLogin, so this succeeding means KBeIncop logged in again by itself.
            servidor.Iniciar();
            kbe.AS_GetRecords("empleados", -1, out registros, 0, "", ref parametros, ref propietario);
            Assert.Equal(2, registros);
        }

        // Gives kbe's channel a timeout shorter than the slow statement it is about to send.
        private static void Vencer(KBeIncop kbe)
        {
            ((IContextChannel)typeof(KBeIncop).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kbe)).OperationTimeout = TimeSpan.FromMilliseconds(200);
        }

        [Fact]
        public void AS_ApplyUpdatesYEjecutarSQL_QueVencenElTiempo_DanCOMExceptionSinEnviarseDeNuevo()
        {
            using KBeIncop kbe = Conectar(), otro = Conectar(), tercero = Conectar();
            // The recursive count to three million is meant to run well past the 200 ms timeout.
            // The server runs every session on one SQLite connection, so this TEMP view and the
            // trigger also apply to inserts sent through kbe and otro.
            Consultar(tercero, "CREATE TEMP VIEW lenta AS WITH RECURSIVE c(x) AS (SELECT 1 UNION ALL SELECT x + 1 FROM c WHERE x < 3000000) SELECT count(*) FROM c");
            // The trigger fires only for usuario 'lento', so other rmt inserts stay fast.
            Consultar(tercero, "CREATE TEMP TRIGGER lento AFTER INSERT ON main.rmt WHEN new.usuario = 'lento' BEGIN SELECT * FROM lenta; END");
            int errores;
            object propietario = null;
            object salida;
            string error;
            Vencer(kbe);
            // The message is expected to start with the timeout exception's type name.
            Assert.StartsWith("System.TimeoutException", Assert.Throws<COMException>(() => kbe.AS_ApplyUpdates("rmt", new object[] { new object[] { "lento", "01", "delta" } }, -1, out errores, ref propietario)).Message);
            Vencer(otro);
            Assert.StartsWith("System.TimeoutException", Assert.Throws<COMException>(() => otro.EjecutarSQL(new object[] { "INSERT INTO rmt VALUES ('lento', '01', 'sql')" }, out salida, out error)).Message);
            // The server holds a lock on its connection, so this query waits until both slow
            // inserts end. Exactly one "delta" and one "sql" row show that neither timed-out call
            // was sent again.
            object[] filas = Consultar(tercero, "SELECT datos FROM rmt WHERE usuario = 'lento'");
            tercero.Dispose();
            // Mono's host may take no new connection for a minute after clients drop mid-call: start it anew.
            servidor.Detener();
            // The restart comes before the assertion so that a failing assertion cannot skip it
            // and leave the shared server unusable for other tests.
            servidor.Iniciar();
            Assert.Equal(new object[] { new object[] { "delta" }, new object[] { "sql" } }, filas);
        }
    }
}
