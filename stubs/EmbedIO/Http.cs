// Stand-in for EmbedIO, which is not available to this build: HTTP context, request, response and the context extension methods, written from the program's calls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EmbedIO
{
    public enum HttpVerbs { Any, Delete, Get, Head, Options, Patch, Post, Put }

    /// <summary>Thrown from a handler to answer with the given status code.</summary>
    public class HttpException : Exception
    {
        public HttpException(int statusCode, string message = null)
            : base(message ?? statusCode + " " + HttpResponse.Reason(statusCode))
        {
            StatusCode = statusCode;
            HasCustomMessage = message != null;
        }

        public int StatusCode { get; }

        internal bool HasCustomMessage { get; }

        public static HttpException BadRequest(string message = null) => new HttpException(400, message);
        public static HttpException Unauthorized(string message = null) => new HttpException(401, message);
        public static HttpException NotFound(string message = null) => new HttpException(404, message);
    }

    public interface IHttpContext
    {
        string Id { get; }
        IHttpRequest Request { get; }
        IHttpResponse Response { get; }
        IPEndPoint RemoteEndPoint { get; }
    }

    public interface IHttpRequest
    {
        string HttpMethod { get; }
        HttpVerbs HttpVerb { get; }
        Uri Url { get; }
        string RawUrl { get; }
        NameValueCollection Headers { get; }
        NameValueCollection QueryString { get; }
        string ContentType { get; }
        long ContentLength64 { get; }
        Stream InputStream { get; }
        IPEndPoint RemoteEndPoint { get; }
    }

    public interface IHttpResponse
    {
        int StatusCode { get; set; }
        string ContentType { get; set; }
        /// <summary>-1 when unknown: the body is then sent chunked if it does not fit the buffer.</summary>
        long ContentLength64 { get; set; }
        NameValueCollection Headers { get; }
        Stream OutputStream { get; }
    }

    internal sealed class HttpContext : IHttpContext
    {
        private static long counter;

        internal HttpContext(HttpRequest request, BufferedConnection connection, TcpClient client,
            IPEndPoint remote, IPEndPoint local, Func<bool> serverStopping)
        {
            Id = "ctx" + Interlocked.Increment(ref counter).ToString("x") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            HttpRequest = request;
            Connection = connection;
            Client = client;
            RemoteEndPoint = remote;
            LocalEndPoint = local;
            HttpResponse = new HttpResponse(this, serverStopping);
        }

        public string Id { get; }
        public IHttpRequest Request => HttpRequest;
        public IHttpResponse Response => HttpResponse;
        public IPEndPoint RemoteEndPoint { get; }
        internal IPEndPoint LocalEndPoint { get; }

        internal HttpRequest HttpRequest { get; }
        internal HttpResponse HttpResponse { get; }
        internal BufferedConnection Connection { get; }
        internal TcpClient Client { get; }
        /// <summary>Set when a module took the connection over (WebSocket): no HTTP response follows.</summary>
        internal bool Upgraded { get; set; }
    }

    internal sealed class HttpRequest : IHttpRequest
    {
        private HttpRequest() { }

        public string HttpMethod { get; private set; }
        public HttpVerbs HttpVerb { get; private set; }
        public Uri Url { get; private set; }
        public string RawUrl { get; private set; }
        public NameValueCollection Headers { get; } = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
        public NameValueCollection QueryString { get; private set; }
        public string ContentType => Headers["Content-Type"];
        public long ContentLength64 { get; private set; } = -1;
        public Stream InputStream => Body;
        public IPEndPoint RemoteEndPoint { get; private set; }

        internal bool HasEntityBody => Body is ChunkedBody || ContentLength64 > 0;
        internal Version ProtocolVersion { get; private set; }
        internal bool KeepAlive { get; private set; }

        /// <summary>The URL path, percent-decoded, used for routing.</summary>
        internal string Path { get; private set; }
        internal BodyStream Body { get; private set; }
        internal bool ExpectsContinue { get; private set; }

        /// <summary>Reads one request head from the connection; null at end of stream before a request line.</summary>
        internal static async Task<HttpRequest> ReadAsync(BufferedConnection connection, bool secure, IPEndPoint remote, IPEndPoint local)
        {
            string line;
            do
            {
                line = await connection.ReadLineAsync().ConfigureAwait(false);
                if (line == null)
                    return null;
            } while (line.Length == 0); // tolerate stray CRLF between requests

            var parts = line.Split(' ');
            if (parts.Length != 3 || !parts[2].StartsWith("HTTP/", StringComparison.Ordinal))
                throw new IOException("Bad request line");
            var request = new HttpRequest
            {
                HttpMethod = parts[0].ToUpperInvariant(),
                RawUrl = parts[1],
                ProtocolVersion = Version.TryParse(parts[2].Substring(5), out var v) ? v : new Version(1, 0),
                RemoteEndPoint = remote,
            };
            request.HttpVerb = request.HttpMethod != "ANY" && request.HttpMethod.All(char.IsLetter)
                && Enum.TryParse(request.HttpMethod, true, out HttpVerbs verb) ? verb : HttpVerbs.Any;

            for (var count = 0; ; count++)
            {
                line = await connection.ReadLineAsync().ConfigureAwait(false);
                if (line == null)
                    throw new IOException("Connection closed in request head");
                if (line.Length == 0)
                    break;
                if (count > 200)
                    throw new IOException("Too many headers");
                var colon = line.IndexOf(':');
                if (colon <= 0)
                    continue;
                request.Headers.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
            }

            // Target: origin form "/path?query" or absolute form "http://host/path?query".
            var target = request.RawUrl;
            if (!target.StartsWith("/", StringComparison.Ordinal)
                && Uri.TryCreate(target, UriKind.Absolute, out var absolute))
                target = absolute.PathAndQuery;
            var host = request.Headers["Host"];
            if (string.IsNullOrEmpty(host))
                host = local.ToString();
            var scheme = secure ? "https" : "http";
            if (!Uri.TryCreate(scheme + "://" + host + target, UriKind.Absolute, out var url)
                && !Uri.TryCreate(scheme + "://" + local + target, UriKind.Absolute, out url))
                url = new Uri(scheme + "://" + local + "/");
            request.Url = url;
            request.Path = Uri.UnescapeDataString(url.AbsolutePath);
            var q = target.IndexOf('?');
            request.QueryString = ParseQuery(q >= 0 ? target.Substring(q + 1) : "");

            var connectionHeader = request.Headers["Connection"] ?? "";
            request.KeepAlive = request.ProtocolVersion >= new Version(1, 1)
                ? connectionHeader.IndexOf("close", StringComparison.OrdinalIgnoreCase) < 0
                : connectionHeader.IndexOf("keep-alive", StringComparison.OrdinalIgnoreCase) >= 0;

            var transferEncoding = request.Headers["Transfer-Encoding"];
            if (transferEncoding != null && transferEncoding.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                request.Body = new ChunkedBody(connection);
            }
            else
            {
                long length = 0;
                var cl = request.Headers["Content-Length"];
                if (cl != null && (!long.TryParse(cl, out length) || length < 0))
                    throw new IOException("Bad Content-Length");
                request.ContentLength64 = cl != null ? length : -1;
                request.Body = new LengthBody(connection, length);
            }
            request.ExpectsContinue = string.Equals(request.Headers["Expect"], "100-continue", StringComparison.OrdinalIgnoreCase)
                && request.HasEntityBody;
            return request;
        }

        internal static NameValueCollection ParseQuery(string query)
        {
            var result = new NameValueCollection();
            foreach (var pair in (query ?? "").Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                var eq = pair.IndexOf('=');
                var key = WebUtility.UrlDecode(eq >= 0 ? pair.Substring(0, eq) : pair);
                var value = eq >= 0 ? WebUtility.UrlDecode(pair.Substring(eq + 1)) : "";
                result.Add(key, value);
            }
            return result;
        }
    }

    internal sealed class HttpResponse : IHttpResponse
    {
        private const int BufferLimit = 64 * 1024;
        private readonly HttpContext context;
        private readonly Func<bool> serverStopping;
        private readonly ResponseBody body;

        internal HttpResponse(HttpContext context, Func<bool> serverStopping)
        {
            this.context = context;
            this.serverStopping = serverStopping;
            body = new ResponseBody(this);
        }

        public int StatusCode { get; set; } = 200;
        public string ContentType { get; set; }
        public long ContentLength64 { get; set; } = -1;
        public NameValueCollection Headers { get; } = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
        public Stream OutputStream => body;

        /// <summary>True once a handler opened or wrote the body (the Web API then sends no result of its own).</summary>
        internal bool Touched { get; set; }
        internal bool Committed { get; private set; }
        internal bool KeepAliveSent { get; set; }
        private bool chunked;
        private bool IsHead => context.HttpRequest.HttpMethod == "HEAD";

        internal void Reset()
        {
            body.Buffer.SetLength(0);
            ContentType = null;
            ContentLength64 = -1;
            Touched = false;
        }

        /// <summary>Sends the status line and headers; final means the whole body is in the buffer.</summary>
        private void Commit(bool final)
        {
            Committed = true;
            KeepAliveSent = context.HttpRequest.KeepAlive && context.HttpRequest.Body.Complete && !serverStopping();
            var head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(StatusCode).Append(' ').Append(Reason(StatusCode)).Append("\r\n");
            head.Append("Date: ").Append(DateTime.UtcNow.ToString("r")).Append("\r\n");
            if (ContentType != null)
                head.Append("Content-Type: ").Append(ContentType).Append("\r\n");
            if (ContentLength64 >= 0)
                head.Append("Content-Length: ").Append(ContentLength64).Append("\r\n");
            else if (final)
                head.Append("Content-Length: ").Append(body.Buffer.Length).Append("\r\n");
            else
            {
                chunked = true;
                head.Append("Transfer-Encoding: chunked\r\n");
            }
            head.Append("Connection: ").Append(KeepAliveSent ? "keep-alive" : "close").Append("\r\n");
            foreach (string name in Headers)
            {
                if (name == null) continue;
                foreach (var value in Headers.GetValues(name))
                    head.Append(name).Append(": ").Append(value).Append("\r\n");
            }
            head.Append("\r\n");
            context.Connection.WriteAscii(head.ToString());
        }

        private void WriteData(byte[] buffer, int offset, int count)
        {
            if (count == 0 || IsHead)
                return;
            if (chunked)
                context.Connection.WriteAscii(count.ToString("X") + "\r\n");
            context.Connection.Write(buffer, offset, count);
            if (chunked)
                context.Connection.WriteAscii("\r\n");
        }

        internal void Write(byte[] buffer, int offset, int count)
        {
            Touched = true;
            if (Committed)
            {
                WriteData(buffer, offset, count);
                return;
            }
            body.Buffer.Write(buffer, offset, count);
            if (body.Buffer.Length > BufferLimit)
            {
                Commit(false);
                WriteData(body.Buffer.GetBuffer(), 0, (int)body.Buffer.Length);
                body.Buffer.SetLength(0);
            }
        }

        internal void Finish()
        {
            if (!Committed)
            {
                Commit(true);
                WriteData(body.Buffer.GetBuffer(), 0, (int)body.Buffer.Length);
                body.Buffer.SetLength(0);
            }
            else if (chunked && !IsHead)
            {
                context.Connection.WriteAscii("0\r\n\r\n");
            }
            context.Connection.Flush();
        }

        /// <summary>The codes a response is sent with here; 100 and 101 are written out where they are sent.</summary>
        internal static string Reason(int code)
        {
            // Codes without a case here get a generic phrase: 201 goes out as "OK" and 403 as
            // "Error". That phrase is used both in the status line and in the default
            // HttpException message, for example "403 Error". EmbedIO instead sends the standard
            // reason phrase for each code, such as "Created" or "Forbidden".
            switch (code)
            {
                case 200: return "OK";
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 404: return "Not Found";
                case 500: return "Internal Server Error";
                default: return code < 400 ? "OK" : "Error";
            }
        }

        /// <summary>The response body stream. Disposing it (e.g. a using block in a handler) does not end the response.</summary>
        private sealed class ResponseBody : Stream
        {
            private readonly HttpResponse owner;
            internal readonly MemoryStream Buffer = new MemoryStream();

            internal ResponseBody(HttpResponse owner) { this.owner = owner; }

            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => owner.Write(buffer, offset, count);

            public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                owner.Write(buffer, offset, count);
                return Task.CompletedTask;
            }

            public override Task FlushAsync(CancellationToken cancellationToken) => Task.CompletedTask;

            protected override void Dispose(bool disposing) { }
        }
    }

    /// <summary>The connection stream with a read buffer, so request heads can be read by line and the rest handed on.</summary>
    internal sealed class BufferedConnection : Stream
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        private readonly Stream inner;
        private readonly byte[] buffer = new byte[16 * 1024];
        private int position, length;

        internal BufferedConnection(Stream inner) { this.inner = inner; }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        public override int Read(byte[] dest, int offset, int count)
        {
            if (position < length)
                return TakeBuffered(dest, offset, count);
            return inner.Read(dest, offset, count);
        }

        public override async Task<int> ReadAsync(byte[] dest, int offset, int count, CancellationToken cancellationToken)
        {
            if (position < length)
                return TakeBuffered(dest, offset, count);
            return await inner.ReadAsync(dest, offset, count, cancellationToken).ConfigureAwait(false);
        }

        private int TakeBuffered(byte[] dest, int offset, int count)
        {
            var n = Math.Min(count, length - position);
            Array.Copy(buffer, position, dest, offset, n);
            position += n;
            return n;
        }

        public override void Write(byte[] source, int offset, int count) => inner.Write(source, offset, count);

        public override Task WriteAsync(byte[] source, int offset, int count, CancellationToken cancellationToken)
            => inner.WriteAsync(source, offset, count, cancellationToken);

        public override void Flush() => inner.Flush();

        public override Task FlushAsync(CancellationToken cancellationToken) => inner.FlushAsync(cancellationToken);

        internal void WriteAscii(string text)
        {
            var bytes = Latin1.GetBytes(text);
            inner.Write(bytes, 0, bytes.Length);
        }

        internal async Task<string> ReadLineAsync()
        {
            while (true)
            {
                if (TryTakeLine(out var line))
                    return line;
                var n = await inner.ReadAsync(buffer, length, buffer.Length - length).ConfigureAwait(false);
                if (n <= 0)
                    return null;
                length += n;
            }
        }

        internal string ReadLine()
        {
            while (true)
            {
                if (TryTakeLine(out var line))
                    return line;
                var n = inner.Read(buffer, length, buffer.Length - length);
                if (n <= 0)
                    return null;
                length += n;
            }
        }

        /// <summary>Takes a line ending in LF from the buffer, or compacts the buffer to make room for more bytes.</summary>
        private bool TryTakeLine(out string line)
        {
            var lf = Array.IndexOf(buffer, (byte)'\n', position, length - position);
            if (lf >= 0)
            {
                var end = lf > position && buffer[lf - 1] == '\r' ? lf - 1 : lf;
                line = Latin1.GetString(buffer, position, end - position);
                position = lf + 1;
                return true;
            }
            line = null;
            if (position > 0)
            {
                Array.Copy(buffer, position, buffer, 0, length - position);
                length -= position;
                position = 0;
            }
            if (length == buffer.Length)
                throw new IOException("Line too long");
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }

    internal abstract class BodyStream : Stream
    {
        protected readonly BufferedConnection Connection;

        protected BodyStream(BufferedConnection connection) { Connection = connection; }

        /// <summary>True when the whole body has been read off the connection.</summary>
        internal abstract bool Complete { get; }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        protected override void Dispose(bool disposing) { } // the connection outlives the request
    }

    internal sealed class LengthBody : BodyStream
    {
        private long remaining;

        internal LengthBody(BufferedConnection connection, long length) : base(connection) { remaining = length; }

        internal override bool Complete => remaining == 0;

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (remaining == 0 || count == 0)
                return 0;
            var n = Connection.Read(buffer, offset, (int)Math.Min(count, remaining));
            if (n <= 0)
                throw new IOException("Connection closed before the end of the request body");
            remaining -= n;
            return n;
        }
    }

    internal sealed class ChunkedBody : BodyStream
    {
        private long chunkLeft;
        private bool done;

        internal ChunkedBody(BufferedConnection connection) : base(connection) { }

        internal override bool Complete => done;

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (done || count == 0)
                return 0;
            if (chunkLeft == 0)
            {
                var line = Connection.ReadLine() ?? throw new IOException("Connection closed in chunked body");
                var semi = line.IndexOf(';');
                var sizeText = (semi >= 0 ? line.Substring(0, semi) : line).Trim();
                if (!long.TryParse(sizeText, System.Globalization.NumberStyles.HexNumber, null, out chunkLeft) || chunkLeft < 0)
                    throw new IOException("Bad chunk size");
                if (chunkLeft == 0)
                {
                    string trailer;
                    do { trailer = Connection.ReadLine(); } while (!string.IsNullOrEmpty(trailer));
                    done = true;
                    return 0;
                }
            }
            var n = Connection.Read(buffer, offset, (int)Math.Min(count, chunkLeft));
            if (n <= 0)
                throw new IOException("Connection closed in chunked body");
            chunkLeft -= n;
            if (chunkLeft == 0)
                Connection.ReadLine(); // CRLF after the chunk data
            return n;
        }
    }

    public static class HttpContextExtensions
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        /// <summary>
        /// Reads the request body as JSON into T, whatever its content type.
        /// A body that cannot be read as T gives HttpException 400.
        /// </summary>
        public static async Task<T> GetRequestDataAsync<T>(this IHttpContext context)
        {
            string text;
            using (var reader = new StreamReader(context.Request.InputStream, Utf8, true, 4096, true))
                text = await reader.ReadToEndAsync().ConfigureAwait(false);
            try
            {
                return JsonConvert.DeserializeObject<T>(text);
            }
            catch (JsonException e)
            {
                throw HttpException.BadRequest("Cannot read the request body: " + e.Message);
            }
        }

        public static NameValueCollection GetRequestQueryData(this IHttpContext context)
            => new NameValueCollection(context.Request.QueryString);

        public static Stream OpenResponseStream(this IHttpContext context)
        {
            if (context.Response is HttpResponse r)
                r.Touched = true;
            if (context.Response.ContentType == null)
                context.Response.ContentType = "application/octet-stream";
            return context.Response.OutputStream;
        }

        public static TextWriter OpenResponseText(this IHttpContext context, Encoding encoding = null)
        {
            if (context.Response is HttpResponse r)
                r.Touched = true;
            if (context.Response.ContentType == null)
                context.Response.ContentType = "text/plain; charset=utf-8";
            return new StreamWriter(context.Response.OutputStream, encoding ?? Utf8);
        }

        /// <summary>Sends data serialized as JSON.</summary>
        public static Task SendDataAsync(this IHttpContext context, object data)
        {
            if (context.Response is HttpResponse r)
                r.Touched = true;
            context.Response.ContentType = "application/json; charset=utf-8";
            var bytes = Utf8.GetBytes(JsonConvert.SerializeObject(data));
            return context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
        }
    }
}
