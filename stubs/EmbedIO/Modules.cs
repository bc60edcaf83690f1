// Stand-in for EmbedIO, which is not available to this build: modules (base, action, static files, CORS) and small option holders, written from the program's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace EmbedIO
{
    /// <summary>A request handler mounted at a base route. Modules are tried in registration order; the first that handles wins.</summary>
    public interface IWebModule
    {
        string BaseRoute { get; }

        /// <summary>Handles the request and returns true, or returns false to pass it to the next module.</summary>
        Task<bool> HandleRequestAsync(IHttpContext context);
    }

    public abstract class WebModuleBase : IWebModule
    {
        protected WebModuleBase(string baseRoute)
        {
            var route = string.IsNullOrEmpty(baseRoute) ? "/" : baseRoute;
            if (!route.StartsWith("/", StringComparison.Ordinal))
                route = "/" + route;
            BaseRoute = route.Length > 1 ? route.TrimEnd('/') : route;
        }

        public string BaseRoute { get; }

        public Task<bool> HandleRequestAsync(IHttpContext context)
        {
            var relative = RelativePath(context);
            return relative == null ? Task.FromResult(false) : OnRequestAsync(context, relative);
        }

        /// <summary>Called for requests under BaseRoute; relativePath starts with "/".</summary>
        protected abstract Task<bool> OnRequestAsync(IHttpContext context, string relativePath);

        private string RelativePath(IHttpContext context)
        {
            var path = (context.Request as HttpRequest)?.Path ?? Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            if (BaseRoute == "/")
                return path;
            if (!path.StartsWith(BaseRoute, StringComparison.Ordinal))
                return null;
            if (path.Length == BaseRoute.Length)
                return "/";
            return path[BaseRoute.Length] == '/' ? path.Substring(BaseRoute.Length) : null;
        }
    }
}

namespace EmbedIO.Actions
{
    /// <summary>Runs a handler for every request under the base route with the given verb (Any = all).</summary>
    public class ActionModule : WebModuleBase
    {
        private readonly HttpVerbs verb;
        private readonly Func<IHttpContext, Task> handler;

        public ActionModule(string baseRoute, HttpVerbs verb, Func<IHttpContext, Task> handler) : base(baseRoute)
        {
            this.verb = verb;
            this.handler = handler ?? throw new ArgumentNullException(nameof(handler));
        }

        protected override async Task<bool> OnRequestAsync(IHttpContext context, string relativePath)
        {
            if (verb != HttpVerbs.Any && verb != context.Request.HttpVerb)
                return false;
            await handler(context).ConfigureAwait(false);
            return true;
        }
    }
}

namespace EmbedIO.Files
{
    /// <summary>Serves the files under a folder (GET/HEAD). Missing files and folders without index.html are passed on.</summary>
    public class FileModule : WebModuleBase
    {
        private static readonly Dictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            // web_folder holds .html files only; any other file goes out as application/octet-stream.
            [".html"] = "text/html; charset=utf-8",
        };

        private readonly string root;

        public FileModule(string baseRoute, string fileSystemPath, bool isMutable) : base(baseRoute)
        {
            // isMutable: files may change while served. Nothing is cached here, so every request reads the disk.
            root = Path.GetFullPath(fileSystemPath).TrimEnd(Path.DirectorySeparatorChar);
        }

        protected override async Task<bool> OnRequestAsync(IHttpContext context, string relativePath)
        {
            if (context.Request.HttpVerb != HttpVerbs.Get && context.Request.HttpVerb != HttpVerbs.Head)
                return false;
            string full;
            try
            {
                full = Path.GetFullPath(Path.Combine(root, relativePath.TrimStart('/')));
            }
            catch (Exception)
            {
                return false;
            }
            if (full != root && !full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                return false;
            if (Directory.Exists(full))
                full = Path.Combine(full, "index.html");
            if (!File.Exists(full))
                return false;

            using (var file = new FileStream(full, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                if (context.Response is HttpResponse r)
                    r.Touched = true;
                context.Response.ContentType = MimeTypes.TryGetValue(Path.GetExtension(full), out var type)
                    ? type : "application/octet-stream";
                context.Response.ContentLength64 = file.Length;
                if (context.Request.HttpVerb == HttpVerbs.Get)
                    await file.CopyToAsync(context.Response.OutputStream, 64 * 1024).ConfigureAwait(false);
            }
            return true;
        }
    }
}

namespace EmbedIO.Security
{
    /// <summary>Adds Access-Control-Allow-* headers to every response and answers OPTIONS preflight requests.</summary>
    public class CorsModule : WebModuleBase
    {
        private readonly string origins, headers, methods;

        public CorsModule(string baseRoute, string origins = "*", string headers = "*", string methods = "*") : base(baseRoute)
        {
            this.origins = origins;
            this.headers = headers;
            this.methods = methods;
        }

        protected override Task<bool> OnRequestAsync(IHttpContext context, string relativePath)
        {
            var request = context.Request;
            var response = context.Response;
            response.Headers["Access-Control-Allow-Origin"] = origins;
            if (request.HttpVerb != HttpVerbs.Options)
                return Task.FromResult(false);

            var wantedHeaders = request.Headers["Access-Control-Request-Headers"];
            var wantedMethod = request.Headers["Access-Control-Request-Method"];
            response.Headers["Access-Control-Allow-Headers"] = headers == "*" && !string.IsNullOrEmpty(wantedHeaders) ? wantedHeaders : headers;
            response.Headers["Access-Control-Allow-Methods"] = methods == "*" && !string.IsNullOrEmpty(wantedMethod) ? wantedMethod : methods;
            response.Headers["Access-Control-Max-Age"] = "3600";
            response.StatusCode = 200;
            return Task.FromResult(true);
        }
    }
}

namespace EmbedIO.Sessions
{
    /// <summary>WebServer.WithLocalSessionManager() is in the program's chain, but no caller reads sessions: nothing is stored.</summary>
    public sealed class LocalSessionManager
    {
    }
}

namespace EmbedIO.Net
{
    public static class EndPointManager
    {
        /// <summary>False (the program's setting): listen on all IPv4 interfaces. True: IPv6 any, dual mode.</summary>
        public static bool UseIpv6 { get; set; }
    }
}
