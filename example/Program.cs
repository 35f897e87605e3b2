/*
 * Console walk-through of KNmPrtpa: args give host, port and user, and the program points the
 * object at that server, logs in, picks company 01, reads the server date, creates and fills a
 * clientes table through EjecutarSQL, reads it back both by SQL and by AS_GetRecords, and disposes
 * the object.
 */
using KNmPrtpaBD;
using System;

namespace Example
{
    /// <summary>
    /// Does the desktop host's part: creates KNmPrtpa, connects, logs in and makes a few calls.
    /// Usage: Example.exe host port user
    /// </summary>
    public static class Program
    {
        #region Metodos
        public static void Main(string[] args)
        {
            KNmPrtpa prtpa = new KNmPrtpa();
            // Needs to come first: the tests expect any call made before Set_Appserver to throw a
            // COMException.
            prtpa.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int resultado = prtpa.ProgramLogin(new object[] { args[2], "" }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + error);

            prtpa.AsignaEmpresa(new object[] { "01" });
            Console.WriteLine("AsignaEmpresa: 01");
            Console.WriteLine("BuscarFechaServidor: " + prtpa.BuscarFechaServidor());

            // IF NOT EXISTS lets the program run again against the same server without a failure
            // here.
            prtpa.EjecutarSQL(new object[] { "CREATE TABLE IF NOT EXISTS clientes (codigo TEXT, nombre TEXT)" }, out dataOut, out error);
            // The ? binds to the next element, "Ana".
            resultado = prtpa.EjecutarSQL(new object[] { "INSERT INTO clientes VALUES ('1', ?)", "Ana" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL insert: " + resultado + ", rows " + ((object[])dataOut)[0]);
            prtpa.EjecutarSQL(new object[] { "SELECT codigo, nombre FROM clientes" }, out dataOut, out error);
            foreach (object fila in (object[])dataOut)
            {
                Console.WriteLine("EjecutarSQL select: " + fila);
            }

            // With DBNull parameters and a null command text, the tests expect the whole table
            // back, one row per line with fields joined by ';'.
            object parametros = DBNull.Value;
            object ownerData = null;
            int recsOut;
            object registros = prtpa.AS_GetRecords("clientes", -1, out recsOut, 0, null, ref parametros, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " rows\n" + registros);

            prtpa.Dispose();
        }
        #endregion
    }
}
