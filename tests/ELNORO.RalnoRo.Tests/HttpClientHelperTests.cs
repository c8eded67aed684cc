/*
 * Checks HttpClientHelper against a local HttpListener that answers exactly one request. Serve
 * returns that listener's URL together with a task that completes with the Authorization header
 * the helper sent. The tests check Basic auth built from user and password, Bearer auth built from
 * a token, and a null result for a null body or an error status.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ELNORO.RalnoRo.Classes;
using Xunit;

namespace ELNORO.RalnoRo.Tests
{
    public class HttpClientHelperTests
    {
        // A one-shot local listener that answers the next request with the given status and body
        // and hands back the request's Authorization header.
        static (string url, Task<string> auth) Serve(int status, string body)
        {
            // HttpListener prefixes must end in '/'; the port was free only when FreePort probed
            // it.
            var url = $"http://127.0.0.1:{AppSteps.FreePort()}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // The answer runs on the thread pool, so Serve returns before the request arrives.
            var auth = Task.Run(async () =>
            {
                var ctx = await listener.GetContextAsync();
                var header = ctx.Request.Headers["Authorization"];
                ctx.Response.StatusCode = status;
                var bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
                // Stopping after one answer means each Serve call serves a single request.
                listener.Stop();
                return header;
            });
            return (url, auth);
        }

        [Fact]
        public async Task Get_SendsBasicAuthAndReadsJson()
        {
            var (url, auth) = Serve(200, "[1,2,3]");
            var result = await HttpClientHelper.Get<int[]>(new HttpClient(), url, user: "u", password: "p");
            Assert.Equal(new[] { 1, 2, 3 }, result);
            // "u:p" in Base64, as Basic authentication requires.
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("u:p")), await auth);
        }

        [Fact]
        public async Task Get_NullBodyAndFailureGiveDefault_BearerWhenToken()
        {
            // A 200 answer whose body is NULL must give null.
            var (url, auth) = Serve(200, "NULL");
            Assert.Null(await HttpClientHelper.Get<int[]>(new HttpClient(), url, token: "t1"));
            Assert.Equal("Bearer t1", await auth);

            (url, _) = Serve(500, "[1]");
            // A 500 status must give null from Post as well; the header task of this second
            // listener is not awaited.
            Assert.Null(await HttpClientHelper.Post<int[]>(new HttpClient(), url, new { a = 1 }));
        }
    }
}
