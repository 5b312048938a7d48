/*
 * Tests key hashing against a fixed digest and Post.HTTP_POST against a local HttpListener, with
 * and without a server on the port.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Belsavia;
using Xunit;

namespace Belsavia.Tests
{
    public class KeyGeneratorTests
    {
        [Fact]
        public void get_skey_daje_md5_tekstu()
        {
            // The expected text is the MD5 digest of "abc" written as 32 lowercase hex digits.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", new KeyGenerator().get_skey("abc"));
        }

        [Fact]
        public void HTTP_POST_wysyla_dane_i_zwraca_odpowiedz()
        {
            int port = wolnyPort();
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // GetContext blocks until a request arrives, so the server runs on another task
                // and returns the body it received for the test to check.
                Task<string> serwer = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    string body = new System.IO.StreamReader(context.Request.InputStream).ReadToEnd();
                    byte[] odpowiedz = Encoding.UTF8.GetBytes("klucz:" + body);
                    context.Response.OutputStream.Write(odpowiedz, 0, odpowiedz.Length);
                    context.Response.Close();
                    return body;
                });
                string response = Post.HTTP_POST("http://127.0.0.1:" + port + "/?eID=x", Encoding.UTF8.GetBytes("{\"mck\":1}"));
                Assert.Equal("{\"mck\":1}", serwer.Result);
                Assert.Equal("klucz:{\"mck\":1}", response);
            }
        }

        [Fact]
        public void HTTP_POST_bez_serwera_zwraca_pusty_tekst()
        {
            // Nothing listens on the freed port, so the connection fails and HTTP_POST returns an
            // empty string instead of throwing.
            Assert.Equal("", Post.HTTP_POST("http://127.0.0.1:" + wolnyPort() + "/", new byte[] { 1 }));
        }

        private static int wolnyPort()
        {
            // Port 0 lets the system pick a free port, which is read back and released for the
            // caller to bind.
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }
    }
}
