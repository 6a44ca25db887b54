namespace KNmPraprBD.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using AppServer;
    using Xunit;

    /// <summary>
    /// Each test opens the stand-in app server on a free localhost port and logs in through
    /// KNmPrapr, as the COM host does.
    /// </summary>
    public class KNmPraprTests : IDisposable
    {
        private readonly string address;
        private ServiceHost host;
        private readonly object[] login = { "ana", "clave" };
        private readonly KNmPrapr k = new KNmPrapr();
        private readonly int loginResult;
        private readonly object loginOut;
        private object owner = "";

        public KNmPraprTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.address = "localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            this.host = KNmPraprService.Open(this.address, "KNmPrapr");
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

        private void Restart()
        {
            this.host.Abort();
            this.host = KNmPraprService.Open(this.address, "KNmPrapr");
        }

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
            Assert.Equal(1, other.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario no informado", error);
        }
    }
}
