using KNmPrtpaServer;
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmPrtpaBD.Tests
{
    /// <summary>
    /// Tests of KNmPrtpa, called as the COM host calls it, against the stand-in server started
    /// in-process on a free localhost port.
    /// </summary>
    public class KNmPrtpaTests : IDisposable
    {
        #region Variables globales
        private readonly int puerto;
        private ServiceHost host;
        private readonly KNmPrtpa prtpa = new KNmPrtpa();
        private readonly int login;
        private readonly object loginOut;
        private object dataOut;
        private string error;
        private object ownerData;
        private int cuenta;
        #endregion

        #region Preparacion
        public KNmPrtpaTests()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped at once so the server
            // can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = Servidor.Iniciar(puerto);

            prtpa.Set_Appserver("localhost", puerto.ToString());
            string loginError;
            // The login result and output are kept in fields so ProgramLoginReturnsZeroAndTheUser
            // can check them.
            login = prtpa.ProgramLogin(new object[] { "ana", "clave" }, out loginOut, out loginError);
        }

        public void Dispose()
        {
            prtpa.Dispose();
            // Abort drops the host at once without waiting for open sessions to close.
            host.Abort();
        }

        private object[] Sql(params object[] datos)
        {
            // Fails the test unless EjecutarSQL returns 0; the rows come back as strings with
            // fields joined by ';'.
            Assert.Equal(0, prtpa.EjecutarSQL(datos, out dataOut, out error));
            return (object[])dataOut;
        }
        #endregion

        #region Antes de Set_Appserver
        [Fact]
        public void CallBeforeSetAppserverThrowsComException()
        {
            KNmPrtpa sinServidor = new KNmPrtpa();

            Assert.Throws<COMException>(() => sinServidor.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        }
        #endregion

        #region Un test por trabajo
        [Fact]
        public void ProgramLoginReturnsZeroAndTheUser()
        {
            Assert.Equal(0, login);
            Assert.Equal(new object[] { "ana" }, (object[])loginOut);
        }

        [Fact]
        public void AsignaEmpresaIsSeenInGeneric()
        {
            prtpa.AsignaEmpresa(new object[] { "01" });

            // Generic returns the count of inputs, 2, and its output is the session's user and
            // company followed by the inputs.
            Assert.Equal(2, prtpa.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "ana", "01", "a", "b" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServerTime()
        {
            // The server runs in this process, so it shares the test's clock; the one-minute
            // window absorbs the time the call takes.
            Assert.InRange(prtpa.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasRecordsTheExit()
        {
            prtpa.ActualizarSalidas("NMP001");

            // Salidas is static and collects exits from every session in the process, so the test
            // checks only that this entry is present.
            Assert.Contains("ana NMP001", ServicioKNmPrtpa.Salidas);
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesOnePathPerProgram()
        {
            prtpa.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "/apps", "A", "ana", out dataOut);

            Assert.Equal(new object[] { "/apps/P1", "/apps/P2" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMTCountsItsItems()
        {
            Assert.Equal(3, prtpa.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQLBindsValuesAndReturnsRows()
        {
            Sql("CREATE TABLE sql_clientes (codigo TEXT, nombre TEXT)");

            // The INSERT yields [rows affected], here "1"; "ignored" is beyond the single ? and is
            // not bound.
            Assert.Equal(new object[] { "1" }, Sql("INSERT INTO sql_clientes VALUES ('1', ?)", "Ana", "ignored"));
            Assert.Equal(new object[] { "1;Ana" }, Sql("SELECT * FROM sql_clientes"));
        }

        [Fact]
        public void AS_ApplyUpdatesRowsAreReadByGetRecordsAndRowRequest()
        {
            Sql("CREATE TABLE as_clientes (codigo TEXT, nombre TEXT)");
            int errores;

            Assert.Equal(DBNull.Value, prtpa.AS_ApplyUpdates("as_clientes", "1;Ana\n2;Luis", 0, out errores, ref ownerData));
            Assert.Equal(0, errores);

            object parametros = "1";
            // "1" binds to the ?, so codigo > '1' leaves only row 2; Count 1 keeps at most one
            // row, which makes RecsOut 1.
            object filas = prtpa.AS_GetRecords("as_clientes", 1, out cuenta, 0, "SELECT * FROM as_clientes WHERE codigo > ?", ref parametros, ref ownerData);
            Assert.Equal("2;Luis", filas);
            Assert.Equal(1, cuenta);
            Assert.Equal("1;Ana", prtpa.AS_RowRequest("as_clientes", "1", 0, ref ownerData));
        }

        [Fact]
        public void AS_ExecuteRunsTheCommandWithItsParam()
        {
            Sql("CREATE TABLE ex_notas (texto TEXT)");
            object parametros = "hola";

            prtpa.AS_Execute("ex_notas", "INSERT INTO ex_notas VALUES (?)", ref parametros, ref ownerData);

            Assert.Equal(new object[] { "hola" }, Sql("SELECT * FROM ex_notas"));
        }

        [Fact]
        public void AS_GetParamsGivesTheParamsLastSent()
        {
            object parametros = new object[] { "7", "8" };

            prtpa.AS_GetRecords("gp", 0, out cuenta, 0, "SELECT ?, ?", ref parametros, ref ownerData);

            Assert.Equal("7;8", prtpa.AS_GetParams("gp", ref ownerData));
        }

        [Fact]
        public void AS_GetProviderNamesListsTheTables()
        {
            Sql("CREATE TABLE pn_tabla (x TEXT)");

            Assert.Contains("pn_tabla", ((string)prtpa.AS_GetProviderNames()).Split(';'));
        }

        [Fact]
        public void AS_DataRequestJoinsItsData()
        {
            Assert.Equal("a;b", prtpa.AS_DataRequest("dr", new object[] { "a", "b" }));
        }
        #endregion

        #region Conversiones
        [Fact]
        public void NullAndDBNullArgumentsAreConverted()
        {
            Sql("CREATE TABLE cv_clientes (codigo TEXT)");
            Sql("INSERT INTO cv_clientes VALUES ('1')");

            object parametros = DBNull.Value;
            Assert.Equal("1", prtpa.AS_GetRecords("cv_clientes", -1, out cuenta, 0, null, ref parametros, ref ownerData));
            Assert.Equal("", parametros);

            Assert.Equal(1, prtpa.Generic(DBNull.Value, out dataOut));
            // No AsignaEmpresa runs in this test, so the company slot is null; the DBNull argument
            // is expected to reach the server as one element, "".
            Assert.Equal(new object[] { "ana", null, "" }, (object[])dataOut);
            Assert.Equal("", prtpa.AS_DataRequest("dr", DBNull.Value));
        }
        #endregion

        #region Errores
        [Fact]
        public void ErrorsAreReportedAsTheCodeSays()
        {
            KNmPrtpa sinUsuario = new KNmPrtpa();
            sinUsuario.Set_Appserver("localhost", puerto.ToString());
            // A separate KNmPrtpa is used so the shared prtpa keeps its login for the rest of the
            // test.
            Assert.Equal(1, sinUsuario.ProgramLogin(new object[] { "", "" }, out dataOut, out error));
            Assert.Equal("User name is empty", error);

            // "SELEC" makes SQLite raise a syntax error. EjecutarSQL reports it as return code 1,
            // with the message and an empty output.
            Assert.Equal(1, prtpa.EjecutarSQL(new object[] { "SELEC 1" }, out dataOut, out error));
            Assert.Contains("syntax error", error);
            Assert.Empty((object[])dataOut);

            object parametros = DBNull.Value;
            COMException falla = Assert.Throws<COMException>(() => prtpa.AS_GetRecords("no_existe", -1, out cuenta, 0, null, ref parametros, ref ownerData));
            Assert.Contains("no such table: no_existe", falla.Message);
        }
        #endregion

        #region Reconexion
        [Fact]
        public void AfterADropCallsReconnectAndReplayTheLogin()
        {
            Sql("CREATE TABLE rc_clientes (codigo TEXT)");
            // Restarting the host ends the client's session. The table survives because the
            // database belongs to the process, not to the host.
            host.Abort();
            host = Servidor.Iniciar(puerto);

            Assert.Equal(new object[] { "1" }, Sql("INSERT INTO rc_clientes VALUES (?)", "1"));
            // The new session knows the user only if KNmPrtpa logged in again, so index 0 must be
            // "ana".
            prtpa.Generic(new object[0], out dataOut);
            Assert.Equal("ana", ((object[])dataOut)[0]);

            host.Abort();
            host = Servidor.Iniciar(puerto);
            object parametros = DBNull.Value;
            Assert.Equal("1", prtpa.AS_GetRecords("rc_clientes", -1, out cuenta, 0, null, ref parametros, ref ownerData));

            host.Abort();
            // With no server listening, the call is expected to fail with a COMException rather
            // than hang or return.
            Assert.Throws<COMException>(() => prtpa.Generic(new object[0], out dataOut));
            prtpa.Dispose();
        }
        #endregion
    }
}
