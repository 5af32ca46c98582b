/*
 * An HTTP module that serves two special paths to local clients only. One lists or removes ASP.NET
 * runtime cache entries, and the other unloads the application domain. Either result is written
 * with ObjectStateFormatter as binary, and the response then ends. For local page requests it also
 * sets a cookie of bracketed markers: debug when the page assembly has JIT optimization disabled,
 * trace when page tracing is on, then a client URL for the application root. Per-request state
 * lives in instance fields: BeginRequest resets them, PostMapRequestHandler finds the page and
 * hooks InitComplete, PreSendRequestHeaders writes the cookie, and EndRequest unhooks.
 */
namespace solroVo.WebDevHelper.Server
{
   using System;
   using System.Collections;
   using System.ComponentModel;
   using System.Diagnostics;
   using System.Reflection;
   using System.Web;
   using System.Web.Caching;
   using System.Web.UI;

   sealed class CacheHandler
   {
      public static readonly string Path = "~/DevInfo.Cache.axd";

      CacheHandler()
      {
      }

      /// <summary>
      /// Builds one Triplet of key, value type name and text per cache entry. Strings are used as
      /// they are, value types go through ToString, and other types go through their TypeConverter
      /// if it converts to string. Otherwise, or for a null value, the text stays empty.
      /// </summary>
      static object ProcessEnumerateRequest()
      {
         Cache cache = HttpRuntime.Cache;
         ArrayList list = new ArrayList();

         foreach (DictionaryEntry de in cache)
         {
            string fullName = string.Empty;
            string text = string.Empty;

            if (de.Value != null)
            {
               Type type = de.Value.GetType();
               fullName = type.FullName;
               if (de.Value is string)
               {
                  text = (string) de.Value;
               }
               else if (de.Value is ValueType)
               {
                  text = de.Value.ToString();
               }
               else
               {
                  TypeConverter converter = TypeDescriptor.GetConverter(type);
                  if (converter != null && converter.CanConvertTo(typeof(string)))
                  {
                     text = converter.ConvertToInvariantString(de.Value);
                  }
               }
            }
            list.Add(new Triplet(de.Key, fullName, text));
         }
         return list;
      }

      /// <summary>
      /// Returns true only when an entry existed and was removed; a missing key returns false.
      /// </summary>
      static object ProcessRemoveRequest(string name)
      {
         Cache cache = HttpRuntime.Cache;
         object value = cache[name];
         if (value != null)
         {
            cache.Remove(name);
            return true;
         }
         return false;
      }

      /// <summary>
      /// No query string lists the cache. Exactly one parameter, a non-empty "name", removes that
      /// key. Anything else returns null, e.g. "?name=a&amp;x=1" has two parameters and gets null.
      /// </summary>
      public static object ProcessRequest(HttpContext context)
      {
         HttpRequest request = context.Request;
         if (request.QueryString.Count == 0)
         {
            return ProcessEnumerateRequest();
         }
         if (request.QueryString.Count == 1)
         {
            string name = request.QueryString["name"];
            if (!string.IsNullOrEmpty(name))
            {
               return ProcessRemoveRequest(name);
            }
         }
         return null;
      }
   }

   sealed class AppRestartHandler
   {
      public static readonly string Path = "~/DevInfo.AppRestart.axd";

      AppRestartHandler()
      {
      }

      /// <summary>
      /// On an exception the pair carries false and the exception message instead of failing the
      /// request.
      /// </summary>
      public static object ProcessRequest(HttpContext context)
      {
         string message = string.Empty;
         bool success = false;

         try
         {
            HttpRuntime.UnloadAppDomain();
            success = true;
         }
         catch (Exception ex)
         {
            message = ex.Message;
         }
         return new Pair(success, message);
      }
   }

   /// <summary>
   /// Web application module used to show additional information per each Web page processed.
   /// The following information is provided:
   ///     - Markers in form of "[...]"
   ///     - DevInfo.Cache.axd and DevInfo.AppRestart.axd
   /// </summary>
   public sealed class DevInfoModule : IHttpModule
   {
      private const string DevInfoCookieName = ".DEVINFO";
      private const string EmptyIndicator = "[]";
      private const string TraceIndicator = "[trace]";
      private const string DebugIndicator = "[debug]";

      private HttpApplication _application;
      private bool _isLocal;
      private bool _isPage;
      private Page _pageHandler;
      private string _indicators;
      private string _appRelativeUrl;

      /// <summary>
      /// Processes request for DevInfo.Cache.axd and DevInfo.AppRestart.axd
      /// </summary>
      private void HandleDevInfoRequest()
      {
         HttpContext context = _application.Context;
         HttpRequest request = context.Request;
         object obj = null;
         // This path starts with "~/", which is why it is compared to the handler paths ignoring
         // case.
         string path = request.AppRelativeCurrentExecutionFilePath;

         if (string.Compare(path, CacheHandler.Path, StringComparison.InvariantCultureIgnoreCase) == 0)
         {
            obj = CacheHandler.ProcessRequest(context);
         }
         else if (string.Compare(path, AppRestartHandler.Path, StringComparison.InvariantCultureIgnoreCase) == 0)
         {
            obj = AppRestartHandler.ProcessRequest(context);
         }
         // Null means the path matched no handler or the query was not recognized, so the request
         // continues through the normal pipeline.
         if (obj != null)
         {
            HttpResponse response = _application.Context.Response;
            ObjectStateFormatter formatter = new ObjectStateFormatter();
            
            response.ContentType = "application/octet-stream";
            formatter.Serialize(response.OutputStream, obj);
            // Ending here keeps the rest of the pipeline from writing to the serialized output.
            response.End();
         }
      }

      private void OnApplicationBeginRequest(object sender, EventArgs e)
      {
         HttpRequest request = _application.Context.Request;

         // Stored so later events can skip remote requests without checking again.
         _isLocal = request.IsLocal;
         // The same module instance serves successive requests of its HttpApplication, so
         // leftovers from the previous request are cleared.
         _pageHandler = null;
         _isPage = false;
         _indicators = string.Empty;

         if (_isLocal)
         {
            HandleDevInfoRequest();
         }
      }

      private void OnApplicationEndRequest(object sender, EventArgs e)
      {
         // The page is only non-null when _isPage was set, and unhooking stops the module from
         // referencing a finished page.
         if (_isPage)
         {
            _pageHandler.InitComplete -= OnPageInitComplete;
            _pageHandler = null;
         }
      }

      private void OnApplicationPostMapRequestHandler(object sender, EventArgs e)
      {
         if (!_isLocal)
         {
            return;
         }

         // The handler is known only from this event on, which is why page detection happens here.
         _pageHandler = _application.Context.Handler as Page;

         if (_pageHandler != null)
         {
            _isPage = true;
            _pageHandler.InitComplete += OnPageInitComplete;
            _appRelativeUrl = _pageHandler.ResolveClientUrl("~/");

            Assembly assembly = _pageHandler.GetType().Assembly;
            // A DebuggableAttribute on the page's compiled assembly that disables the JIT optimizer
            // is what marks the page as debug-built; compilers put the attribute on optimized
            // builds too.
            object[] attributes = assembly.GetCustomAttributes(typeof(DebuggableAttribute), true);

            // Only the first attribute found is read. Assignment is enough because the indicators
            // were reset to empty at BeginRequest.
            if (attributes != null && attributes.Length > 0 && ((DebuggableAttribute) attributes[0]).IsJITOptimizerDisabled)
            {
               _indicators = DebugIndicator;
            }
         }
      }

      private void OnApplicationPreSendRequestHeaders(object sender, EventArgs e)
      {
         if (_isPage)
         {
            HttpResponse response = _application.Context.Response;
            // With debug and trace both set, the cookie reads "[debug][trace]" followed by the
            // bracketed root URL. With neither, it starts with "[]".
            string text = _indicators.Length == 0 ? EmptyIndicator : _indicators;

            text += "[" + _appRelativeUrl + "]";

            HttpCookie cookie = new HttpCookie(DevInfoCookieName, text);

            response.Cookies.Add(cookie);
         }
      }

      private void OnPageInitComplete(object sender, EventArgs e)
      {
         // Runs after page initialization, so Trace.IsEnabled reflects the page's own settings.
         if (_pageHandler.Trace.IsEnabled)
         {
            _indicators += TraceIndicator;
         }
      }

      void IHttpModule.Dispose()
      {
         // Guards against Dispose without Init or a repeated Dispose.
         if (_application != null)
         {
            _application.BeginRequest -= OnApplicationBeginRequest;
            _application.EndRequest -= OnApplicationEndRequest;
            _application.PostMapRequestHandler -= OnApplicationPostMapRequestHandler;
            _application.PreSendRequestHeaders -= OnApplicationPreSendRequestHeaders;
            _application = null;
         }
      }

      /// <summary>
      /// All four handlers share this instance's fields, so they rely on the pipeline's event order
      /// within one request.
      /// </summary>
      void IHttpModule.Init(HttpApplication application)
      {
         _application = application;
         _application.BeginRequest += OnApplicationBeginRequest;
         _application.EndRequest += OnApplicationEndRequest;
         _application.PostMapRequestHandler += OnApplicationPostMapRequestHandler;
         _application.PreSendRequestHeaders += OnApplicationPreSendRequestHeaders;
      }
   }
}
