// Stand-in for EmbedIO, which is not available to this build: Web API controllers and routes, written from the program's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using EmbedIO.Routing;

namespace EmbedIO.Routing
{
    /// <summary>Marks a public, parameterless controller method as the handler of a verb and a path under the module's base route.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public sealed class RouteAttribute : Attribute
    {
        public RouteAttribute(HttpVerbs verb, string route)
        {
            Verb = verb;
            Route = route ?? "/";
        }

        public HttpVerbs Verb { get; }
        public string Route { get; }
    }
}

namespace EmbedIO.WebApi
{
    /// <summary>Base of controllers; a new instance serves each request.</summary>
    public abstract class WebApiController
    {
        public IHttpContext HttpContext { get; internal set; }
        public IHttpRequest Request => HttpContext?.Request;
        public IHttpResponse Response => HttpContext?.Response;
    }

    /// <summary>
    /// Dispatches requests under the base route to controller methods by [Route]. The method's result (T, or Task&lt;T&gt;'s
    /// result) is sent as JSON unless the method wrote the response itself; void and Task send an empty 200.
    /// A path with no matching route is passed to the next module.
    /// </summary>
    public class WebApiModule : WebModuleBase
    {
        private sealed class Entry
        {
            public HttpVerbs Verb;
            public string Route;
            public MethodInfo Method;
            public Func<WebApiController> Factory;
        }

        private readonly List<Entry> routes = new List<Entry>();

        public WebApiModule(string baseRoute) : base(baseRoute) { }

        public WebApiModule WithController<TController>() where TController : WebApiController, new()
        {
            foreach (var method in typeof(TController).GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                foreach (var attribute in method.GetCustomAttributes<RouteAttribute>(true))
                {
                    if (method.GetParameters().Length != 0)
                        throw new NotSupportedException($"Route method {typeof(TController).Name}.{method.Name} must take no parameters.");
                    routes.Add(new Entry { Verb = attribute.Verb, Route = Normalize(attribute.Route), Method = method, Factory = () => new TController() });
                }
            }
            return this;
        }

        private static string Normalize(string path)
        {
            if (string.IsNullOrEmpty(path)) return "/";
            if (!path.StartsWith("/", StringComparison.Ordinal)) path = "/" + path;
            return path.Length > 1 ? path.TrimEnd('/') : path;
        }

        protected override async Task<bool> OnRequestAsync(IHttpContext context, string relativePath)
        {
            var path = Normalize(relativePath);
            var verb = context.Request.HttpVerb;
            var entry = routes.FirstOrDefault(e => e.Route == path && (e.Verb == HttpVerbs.Any || e.Verb == verb));
            if (entry == null)
                return false;

            var controller = entry.Factory();
            controller.HttpContext = context;
            object result;
            try
            {
                result = entry.Method.Invoke(controller, null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }

            var returnType = entry.Method.ReturnType;
            var hasResult = returnType != typeof(void);
            if (result is Task task)
            {
                await task.ConfigureAwait(false);
                hasResult = returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>);
                result = hasResult ? returnType.GetProperty("Result").GetValue(task) : null;
            }

            var response = context.Response as HttpResponse;
            if (hasResult && (response == null || !response.Touched))
                await context.SendDataAsync(result).ConfigureAwait(false);
            return true;
        }
    }
}
