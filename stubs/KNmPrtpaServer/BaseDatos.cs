// Stand-in: the SQL store behind the stand-in server, one in-memory SQLite database for the
// process, used under a lock.
using Mono.Data.Sqlite;
using System.Collections.Generic;

namespace KNmPrtpaServer
{
    /// <summary>
    /// Runs SQL on the process's in-memory SQLite database.
    /// </summary>
    public static class BaseDatos
    {
        #region Variables globales
        private static readonly object bloqueo = new object();
        private static readonly SqliteConnection conexion = Abrir();
        #endregion

        #region Metodos
        private static SqliteConnection Abrir()
        {
            SqliteConnection nueva = new SqliteConnection("Data Source=:memory:");
            nueva.Open();
            return nueva;
        }

        /// <summary>
        /// Runs sql with the values bound to its ?, in order; values beyond its ? count are left
        /// out. Gives one object[] per row, or [rows affected] for a statement without rows.
        /// </summary>
        public static List<object[]> Ejecutar(string sql, IList<object> valores)
        {
            lock (bloqueo)
            {
                using (SqliteCommand comando = new SqliteCommand(sql, conexion))
                {
                    int marcas = sql.Split('?').Length - 1;
                    for (int i = 0; i < marcas && i < valores.Count; i++)
                    {
                        comando.Parameters.Add(new SqliteParameter { Value = valores[i] });
                    }

                    List<object[]> filas = new List<object[]>();
                    using (SqliteDataReader lector = comando.ExecuteReader())
                    {
                        if (lector.FieldCount == 0)
                        {
                            filas.Add(new object[] { lector.RecordsAffected });
                            return filas;
                        }

                        while (lector.Read())
                        {
                            object[] fila = new object[lector.FieldCount];
                            lector.GetValues(fila);
                            for (int i = 0; i < fila.Length; i++)
                            {
                                // DBNull can't travel in an object slot; null can.
                                if (fila[i] is System.DBNull) { fila[i] = null; }
                            }
                            filas.Add(fila);
                        }
                    }
                    return filas;
                }
            }
        }
        #endregion
    }
}
