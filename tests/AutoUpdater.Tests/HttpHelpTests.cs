/*
 * Tests HttpHelp's Get, post and postGetResponse against a local HttpListener. Each test starts
 * answer on a background task before the blocking client call, because the listener handles the
 * request only while GetContext runs. Awaiting that task afterwards passes on any server-side
 * exception and makes sure the captured fields are set before they are checked. xUnit builds a new
 * instance for each test, so every test gets its own port and listener.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using AutoUpdater.Common;
using Xunit;

namespace AutoUpdater.Tests {
    /// <summary>
    /// Runs each request against an HttpListener on 127.0.0.1 that answers once, sets a cookie and
    /// keeps what it received.
    /// </summary>
    public class HttpHelpTests : IDisposable {
        private HttpListener listener = new HttpListener();
        /// <summary>
        /// Binding port 0 makes the OS pick an unused loopback port; the TcpListener is then
        /// stopped so the HttpListener can take that port.
        /// </summary>
        private string url = "http://127.0.0.1:" + freePort() + "/";
        private string method, contentType, body;
        private long contentLength;

        public HttpHelpTests() {
            listener.Prefixes.Add( url );
            listener.Start();
        }

        public void Dispose() {
            listener.Close();
        }

        private static int freePort() {
            TcpListener tcp = new TcpListener( IPAddress.Loopback, 0 );
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }

        /// <summary>
        /// Handles exactly one request. It records the method, content type, declared length and
        /// the body decoded as UTF-8, then sets cookie session=abc, writes reply and closes the
        /// response so the client's read can finish.
        /// </summary>
        private Task answer( byte[] reply ) {
            return Task.Run( () => {
                HttpListenerContext context = listener.GetContext();
                method = context.Request.HttpMethod;
                contentType = context.Request.ContentType;
                contentLength = context.Request.ContentLength64;
                body = new StreamReader( context.Request.InputStream, Encoding.UTF8 ).ReadToEnd();
                context.Response.AppendCookie( new Cookie( "session", "abc" ) );
                context.Response.OutputStream.Write( reply, 0, reply.Length );
                context.Response.Close();
            } );
        }

        [Fact]
        public async Task GetReturnsTheBodyAndKeepsTheServersCookie() {
            Task server = answer( Encoding.UTF8.GetBytes( "2.0.0" ) );
            CookieContainer cookie = new CookieContainer();
            // The server's cookie lands in the container passed in, which is how the test can read
            // it after the call.
            Assert.Equal( "2.0.0", HttpHelp.Get( url, cookie ) );
            await server;
            Assert.Equal( "abc", cookie.GetCookies( new Uri( url ) )[ "session" ].Value );
        }

        [Fact]
        public async Task GetDecodesTheBodyWithTheGivenEncoding() {
            // These are UTF-16 little-endian bytes; decoding them as UTF-8 would not give back the
            // same text, so the assert shows the encoding argument is used.
            Task server = answer( Encoding.Unicode.GetBytes( "升级" ) );
            Assert.Equal( "升级", HttpHelp.Get( url, new CookieContainer(), Encoding.Unicode ) );
            await server;
        }

        [Fact]
        public async Task PostSendsAUtf8FormAndReturnsTheReply() {
            Task server = answer( Encoding.UTF8.GetBytes( "ok" ) );
            Assert.Equal( "ok", HttpHelp.post( url, "name=升级", new CookieContainer() ) );
            await server;
            Assert.Equal( "POST", method );
            Assert.Equal( "application/x-www-form-urlencoded", contentType );
            Assert.Equal( "name=升级", body );
            // ContentLength64 counts bytes, not characters: the 5 ASCII characters of name= plus 2
            // non-ASCII characters at 3 bytes each in UTF-8 give 11.
            Assert.Equal( Encoding.UTF8.GetByteCount( "name=升级" ), contentLength );
        }

        [Fact]
        public async Task PostGetResponseReturnsTheStatusAndTheServersCookie() {
            // An empty reply is enough, since only the status and the cookies are checked.
            Task server = answer( new byte[ 0 ] );
            HttpWebResponse response = HttpHelp.postGetResponse( url, "a=1", new CookieContainer() );
            await server;
            Assert.Equal( HttpStatusCode.OK, response.StatusCode );
            Assert.Equal( "abc", response.Cookies[ "session" ].Value );
        }

        [Fact]
        public void FailuresGiveAnEmptyResultExceptAMalformedUrl() {
            // With the listener closed, connections fail. Get and post then return an empty string
            // and postGetResponse returns null, while a string that is not a URI still throws.
            listener.Close();
            Assert.Equal( "", HttpHelp.Get( url, new CookieContainer() ) );
            Assert.Equal( "", HttpHelp.post( url, "a=1", new CookieContainer() ) );
            Assert.Null( HttpHelp.postGetResponse( url, "a=1", new CookieContainer() ) );
            Assert.ThrowsAny<Exception>( () => HttpHelp.Get( "not a url", new CookieContainer() ) );
        }
    }
}
