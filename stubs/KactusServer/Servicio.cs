// Stand-in for the Kactus application server: the service of contract IKBeIncopWCF, one instance a
// session (its user and company), doing each call's work on the in-memory database of kactus.sql.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KBeIncopBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class Servicio : IKBeIncopWCF
    {
        internal static SqliteConnection Base;
        private string usuario;
        private string empresa;

        // Ejecuta sql con los valores en orden: da las filas de una consulta, o null y las filas afectadas.
        internal static object[] Ejecutar(string sql, IEnumerable<object> valores, out int afectadas)
        {
            lock (Base)
            using (SqliteCommand cmd = new SqliteCommand(sql, Base))
            {
                foreach (object valor in valores ?? new object[0])
                    cmd.Parameters.Add(new SqliteParameter { Value = valor ?? DBNull.Value });
                using (SqliteDataReader lector = cmd.ExecuteReader())
                {
                    List<object> filas = new List<object>();
                    while (lector.Read())
                    {
                        object[] fila = new object[lector.FieldCount];
                        lector.GetValues(fila);
                        filas.Add(fila.Select(v => v is DBNull ? null : v).ToArray());
                    }
                    afectadas = lector.RecordsAffected;
                    return lector.FieldCount > 0 ? filas.ToArray() : null;
                }
            }
        }

        private static object[] Consultar(string sql, params object[] valores)
        {
            int afectadas;
            return Ejecutar(sql, valores, out afectadas);
        }

        private static object[] PrimeraColumna(object[] filas)
        {
            return filas.Select(f => ((object[])f)[0]).ToArray();
        }

        private void ValidarIngreso()
        {
            if (usuario == null)
                throw new FaultException("La sesión no ha ingresado: llame primero ProgramLogin");
        }

        private void ValidarProveedor(string proveedor)
        {
            ValidarIngreso();
            if (Consultar("SELECT name FROM sqlite_master WHERE type = 'table' AND name = ?", proveedor).Length == 0)
                throw new FaultException("Proveedor desconocido: " + proveedor);
        }

        private static object[] Columnas(string proveedor)
        {
            return PrimeraColumna(Consultar("SELECT name FROM pragma_table_info(?)", proveedor));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidarProveedor(ProviderName);
            List<object> errores = new List<object>();
            foreach (object[] fila in (object[])Delta)
            {
                try
                {
                    Consultar("INSERT OR REPLACE INTO " + ProviderName + " VALUES (" + string.Join(", ", fila.Select(v => "?")) + ")", fila);
                }
                catch (SqliteException e)
                {
                    errores.Add(e.Message);
                }
            }
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : errores.ToArray();
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidarProveedor(ProviderName);
            object[] filas = string.IsNullOrEmpty(CommandText) ? Consultar("SELECT * FROM " + ProviderName) : Consultar(CommandText, Params);
            if (Count != -1 && filas.Length > Count)
                Array.Resize(ref filas, Count);
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidarProveedor(ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            ValidarIngreso();
            return PrimeraColumna(Consultar("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name"));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidarProveedor(ProviderName);
            return Columnas(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidarProveedor(ProviderName);
            return Consultar("SELECT * FROM " + ProviderName + " WHERE " + Columnas(ProviderName)[0] + " = ?", Row).FirstOrDefault();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidarProveedor(ProviderName);
            Consultar(CommandText, Params as object[]);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            object[] filas = Consultar("SELECT usuario, nombre FROM usuarios WHERE usuario = ? AND clave = ?", pDataIN[0], pDataIN[1]);
            pStError = "";
            pDataOUT = new object[0];
            if (filas.Length == 0)
            {
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = (object[])filas[0];
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarIngreso();
            pDataOUT = pDataIN;
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarIngreso();
            Consultar("INSERT INTO salidas VALUES (?, ?, ?)", pStCodProg, usuario, DateTime.Now);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarIngreso();
            pDataOUT = pArrPrograma.Select(codigo => PrimeraColumna(Consultar("SELECT ruta || ' ' || ? FROM programas WHERE codigo = ?", pStParams, codigo)).FirstOrDefault() ?? "").ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarIngreso();
            Consultar("INSERT INTO rmt VALUES (?, ?, ?)", usuario, empresa, string.Join(";", pDataIN));
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarIngreso();
            if (Consultar("SELECT codigo FROM empresas WHERE codigo = ?", pDataIN[0]).Length == 0)
                throw new FaultException("Empresa desconocida: " + pDataIN[0]);
            empresa = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidarIngreso();
            pStError = "";
            try
            {
                int afectadas;
                pDataOUT = Ejecutar((string)pDataIN[0], pDataIN.Skip(1), out afectadas) ?? new object[] { afectadas };
                return 0;
            }
            catch (SqliteException e)
            {
                pDataOUT = new object[0];
                pStError = e.Message;
                return 1;
            }
        }
    }
}
