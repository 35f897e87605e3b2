// Stand-in: the operations of the application server, computed from each call; SQL work is
// handed to BaseDatos. One instance per session keeps the user and the company.
using KNmPrtpaBD.ServiceReference;
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace KNmPrtpaServer
{
    /// <summary>
    /// Stand-in implementation of IKNmPrtpaWCF, one instance per session.
    /// </summary>
    // Mono sends a thrown fault's message only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServicioKNmPrtpa : IKNmPrtpaWCF
    {
        #region Variables globales
        /// <summary>
        /// Each program exit recorded by ActualizarSalidas, as "user code".
        /// </summary>
        public static readonly List<string> Salidas = new List<string>();

        private string usuario;
        private object empresa;
        private readonly Dictionary<string, string> parametros = new Dictionary<string, string>();
        #endregion

        #region Metodos
        private static void Registrar(string linea)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + linea);
        }

        /// <summary>
        /// Fields joined by ';', rows by a newline.
        /// </summary>
        private static string Texto(IEnumerable<object[]> filas)
        {
            return string.Join("\n", filas.Select(fila => string.Join(";", fila)));
        }

        /// <summary>
        /// Runs SQL for an AS_ call: a SQLite error becomes a fault with its message.
        /// </summary>
        private static List<object[]> EjecutarAS(string sql, IList<object> valores)
        {
            try
            {
                return BaseDatos.Ejecutar(sql, valores);
            }
            catch (SqliteException ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        private void GuardarParametros(string ProviderName, IEnumerable<object> valores)
        {
            parametros[ProviderName] = string.Join(";", valores);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin " + pDataIN[0]);
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "User name is empty";
                return 1;
            }
            usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa " + pDataIN[0]);
            empresa = pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic " + pDataIN.Length);
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas " + usuario + " " + pStCodProg);
            lock (Salidas)
            {
                Salidas.Add(usuario + " " + pStCodProg);
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo " + pArrPrograma.Length);
            pDataOUT = pArrPrograma.Select(programa => (object)(pStParams + "/" + programa)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT " + pDataIN.Length);
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL " + pDataIN[0]);
            try
            {
                // Each row travels as text: Mono can't carry an array in an object slot.
                pDataOUT = BaseDatos.Ejecutar(Convert.ToString(pDataIN[0]), pDataIN.Skip(1).ToList())
                    .Select(fila => (object)string.Join(";", fila)).ToArray();
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords " + ProviderName);
            GuardarParametros(ProviderName, Params);
            string sql = CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText;
            List<object[]> filas = EjecutarAS(sql, Params);
            if (Count >= 0)
            {
                filas = filas.Take(Count).ToList();
            }
            RecsOut = filas.Count;
            return Texto(filas);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates " + ProviderName);
            ErrorCount = 0;
            string primerError = null;
            foreach (string linea in Convert.ToString(Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] campos = linea.Split(';');
                string sql = "INSERT INTO " + ProviderName + " VALUES (" + string.Join(", ", campos.Select(campo => "?")) + ")";
                try
                {
                    BaseDatos.Ejecutar(sql, campos);
                }
                catch (SqliteException ex)
                {
                    ErrorCount++;
                    primerError = primerError ?? ex.Message;
                }
            }
            return primerError;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest " + ProviderName + " " + Row);
            string clave = Convert.ToString(Row);
            return Texto(EjecutarAS("SELECT * FROM " + ProviderName, new object[0])
                .Where(fila => Convert.ToString(fila[0]) == clave));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute " + CommandText);
            object[] valores = Params == null || Params is DBNull ? new object[0] : new[] { Params };
            GuardarParametros(ProviderName, valores);
            EjecutarAS(CommandText, valores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams " + ProviderName);
            string enviados;
            parametros.TryGetValue(ProviderName, out enviados);
            return enviados;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            return string.Join(";", EjecutarAS("SELECT name FROM sqlite_master WHERE type = 'table'", new object[0]).Select(fila => fila[0]));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest " + ProviderName);
            return string.Join(";", Data);
        }
        #endregion
    }
}
