namespace KNmPraprBD.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using AppServer;
    using Xunit;

    /// <summary>
    /// Each test opens the stand-in app server on a free localhost port and logs in through
    /// KNmPrapr, as the COM host does.
    /// </summary>
    public class KNmPraprTests : IDisposable
    {
        /// <summary>
        /// Kept so that Restart reopens the host at the address KNmPrapr already points to.
        /// </summary>
        private readonly string address;
        private ServiceHost host;
        /// <summary>
        /// The test that blanks the first element after login relies on KNmPrapr sending this same
        /// array when it logs in again.
        /// </summary>
        private readonly object[] login = { "ana", "clave" };
        private readonly KNmPrapr k = new KNmPrapr();
        private readonly int loginResult;
        private readonly object loginOut;
        /// <summary>
        /// Passed by ref as OwnerData to the provider calls.
        /// </summary>
        private object owner = "";

        public KNmPraprTests()
        {
            // Port 0 lets the OS pick a free port. Stopping the listener releases it for the
            // ServiceHost.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.address = "localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            this.host = KNmPraprService.Open(this.address, "KNmPrapr");
            // Calls is static and shared by every host and test, so clearing it here leaves the
            // constructor's own login as the first entry.
            lock (KNmPraprService.Calls)
                KNmPraprService.Calls.Clear();
            string error;
            this.k.Set_Appserver(this.address, "KNmPrapr");
            this.loginResult = this.k.ProgramLogin(this.login, out this.loginOut, out error);
        }

        public void Dispose()
        {
            this.host.Abort();
        }

        /// <summary>
        /// The new host creates fresh per-session service objects with no user set. Calls fail with
        /// a fault until ProgramLogin runs again.
        /// </summary>
        private void Restart()
        {
            this.host.Abort();
            this.host = KNmPraprService.Open(this.address, "KNmPrapr");
        }

        /// <summary>
        /// Matches by prefix. "ProgramLogin(ana" counts the line "ProgramLogin(ana, clave)".
        /// </summary>
        private static int Kept(string call)
        {
            lock (KNmPraprService.Calls)
                return KNmPraprService.Calls.FindAll(c => c.StartsWith(call)).Count;
        }

        [Fact]
        public void ProgramLoginReturnsTheUserAndRefusesAnEmptyOne()
        {
            Assert.Equal(0, this.loginResult);
            Assert.Equal("ana", ((object[])this.loginOut)[0]);

            KNmPrapr other = new KNmPrapr();
            other.Set_Appserver(this.address, "KNmPrapr");
            object dataOut;
            string error;
            // A second instance opens its own session. An empty user name is refused with 1.
            Assert.Equal(1, other.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario no informado", error);
        }

        [Fact]
        public void GetRecordsSendsTheParamsAndClearsThem()
        {
            object prms = new object[] { "2026", 12 };
            int recs;
            Assert.Equal("Empleados: SELECT * {2026, 12}", this.k.AS_GetRecords("Empleados", -1, out recs, 0, "SELECT *", ref prms, ref this.owner));
            Assert.Equal(2, recs);
            Assert.Equal("", prms);
        }

        [Fact]
        public void ApplyUpdatesTurnsANullReplyIntoDBNull()
        {
            int errors;
            Assert.Equal(DBNull.Value, this.k.AS_ApplyUpdates("Empleados", "cambios", 0, out errors, ref this.owner));
            Assert.Equal(0, errors);
            Assert.Equal(1, Kept("AS_ApplyUpdates(Empleados, cambios, 0"));
        }

        [Fact]
        public void ProviderCallsAnswerFromTheServer()
        {
            int errors;
            this.k.AS_ApplyUpdates("Empleados", "cambios", 0, out errors, ref this.owner);
            Assert.Contains("Empleados", (string)this.k.AS_GetProviderNames());
            Assert.Equal("cambios", this.k.AS_GetParams("Empleados", ref this.owner));
            Assert.Equal("{codigo, 7}", this.k.AS_DataRequest("Empleados", new object[] { "codigo", 7 }));
            Assert.Equal("fila 7", this.k.AS_RowRequest("Empleados", "fila 7", 1, ref this.owner));
            object prms = "";
            this.k.AS_Execute("Empleados", "UPDATE EMPLEADOS", ref prms, ref this.owner);
            Assert.Equal("UPDATE EMPLEADOS", prms);
        }

        [Fact]
        public void GenericReturnsTheServersData()
        {
            object dataOut;
            Assert.Equal(2, this.k.Generic(new object[] { "G1", 1 }, out dataOut));
            Assert.Equal(new object[] { "G1", 1 }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersTime()
        {
            // Client and server share a clock, so a one-minute window each side is enough.
            Assert.InRange(this.k.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramPathsAndExitsReachTheServer()
        {
            object paths;
            this.k.BuscarPathProgramaArreglo(new object[] { "NOMINA", "LIQUIDA" }, "-p", "A", "ana", out paths);
            Assert.Collection((object[])paths, p => Assert.Contains("NOMINA", (string)p), p => Assert.Contains("LIQUIDA", (string)p));
            this.k.ActualizarSalidas("NOMINA");
            Assert.Equal(1, Kept("ActualizarSalidas(NOMINA)"));
        }

        [Fact]
        public void CompanyAndRmtReachTheServer()
        {
            this.k.AsignaEmpresa(new object[] { "EMP01" });
            Assert.Equal(1, Kept("AsignaEmpresa(EMP01)"));
            Assert.Equal(2, this.k.GenerarRMT(new object[] { "EMP01", "2026-12" }));
        }

        [Fact]
        public void EjecutarSQLReturnsTheServersData()
        {
            object dataOut;
            string error;
            Assert.Equal(1, this.k.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProcesarAndProgresoReturnTheServersData()
        {
            object dataOut;
            string error;
            Assert.Equal(2, this.k.Procesar(new object[] { "P1", 3 }, out dataOut, out error));
            Assert.Equal(new object[] { "P1", 3 }, dataOut);
            Assert.Equal(1, this.k.Progreso(new object[] { "P1" }, out dataOut, out error));
            Assert.Equal(new object[] { "P1" }, dataOut);
        }

        [Fact]
        public void ADroppedConnectionIsRebuiltAndTheLoginRepeated()
        {
            this.Restart();
            object dataOut;
            string error;
            // The call succeeds after the restart. The second login entry, alongside the
            // constructor's, shows KNmPrapr logged in again on its own.
            Assert.Equal(1, this.k.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(2, Kept("ProgramLogin(ana"));
        }

        [Fact]
        public void ARefusedRepeatedLoginIsAComException()
        {
            // Blanking the user makes the automatic re-login fail. Its error text comes back as
            // the COMException message.
            this.login[0] = "";
            this.Restart();
            object dataOut;
            string error;
            COMException e = Assert.Throws<COMException>(() => this.k.Progreso(new object[] { "P1" }, out dataOut, out error));
            Assert.Equal("Usuario no informado", e.Message);
        }

        [Fact]
        public void ProgramLoginReportsAServerThatWentAway()
        {
            this.host.Abort();
            object dataOut;
            string error;
            // An unreachable server gives 0 rather than the refusal code 1, with dataOut 0 and a
            // non-empty error.
            Assert.Equal(0, this.k.ProgramLogin(this.login, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void DBNullIsSentAsAnEmptyValueAndASingleValueWrapped()
        {
            int recs;
            object prms = DBNull.Value;
            // DBNull is sent as {""}: Show prints it as {} and its length gives recs 1. The null
            // command text concatenates as empty, which leaves two spaces.
            Assert.Equal("Empleados:  {}", this.k.AS_GetRecords("Empleados", -1, out recs, 0, null, ref prms, ref this.owner));
            Assert.Equal(1, recs);
            prms = 5;
            // A single value is wrapped into a one-element array.
            Assert.Equal("Empleados:  {5}", this.k.AS_GetRecords("Empleados", -1, out recs, 0, null, ref prms, ref this.owner));
            Assert.Equal("", prms);
            Assert.Equal("{}", this.k.AS_DataRequest("Empleados", DBNull.Value));
            object dataOut;
            Assert.Equal(1, this.k.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void FaultsAndMissingConnectionsAreComExceptions()
        {
            KNmPrapr other = new KNmPrapr();
            Assert.Throws<COMException>(() => other.AS_GetProviderNames());
            other.Set_Appserver(this.address, "KNmPrapr");
            object dataOut;
            COMException e = Assert.Throws<COMException>(() => other.Generic(new object[] { 1 }, out dataOut));
            Assert.Equal("Se requiere ProgramLogin antes de Generic", e.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            this.k.Dispose();
            // Reads the private field "com" by reflection, so renaming that field breaks this
            // test.
            object channel = typeof(KNmPrapr).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.k);
            Assert.Equal(CommunicationState.Closed, ((ICommunicationObject)channel).State);
        }
    }
}
