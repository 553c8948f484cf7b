using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.UI;

namespace Tests
{
    // Runs inside the site's ASP.NET application domain (ApplicationHost.CreateApplicationHost).
    public class SiteHost : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        // A whole request through the markup and code-behind, as the host runs it.
        public PageResponse Request(string method, string page, string query, string cookies, string form)
        {
            var output = new StringWriter();
            var worker = new Worker(method, page, query, cookies, form, output);
            OnOwnThread(() => HttpRuntime.ProcessRequest(worker));
            worker.Done.WaitOne(TimeSpan.FromSeconds(120));
            return new PageResponse { Status = worker.Status, Location = worker.Location, SetCookies = worker.SetCookies.ToArray(), Body = output.ToString() };
        }

        // A page built from its markup without running its load (its licence gate): the test calls the methods after it.
        public PageSession Open(string page, string cookies)
        {
            var worker = new Worker("GET", page, "", cookies, null, new StringWriter());
            var context = new HttpContext(worker);
            Page instance = null;
            OnOwnThread(() =>
            {
                HttpContext.Current = context;
                instance = (Page)BuildManager.CreateInstanceFromVirtualPath("~/" + page, typeof(Page));
                SetField(typeof(Page), instance, "_context", context);
                SetField(typeof(Page), instance, "_request", context.Request);
                SetField(typeof(Page), instance, "_response", context.Response);
                Invoke(typeof(Page), instance, "FrameworkInitialize");
                Invoke(typeof(Page), instance, "ApplyMasterPage");
                typeof(Control).GetMethod("InitRecursive", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(instance, new object[] { null });
            });
            return new PageSession(instance, context);
        }

        // Runs the site as on a server in the given time zone (a tz database name), or in the machine's own with null.
        public void UseTimeZone(string name)
        {
            Environment.SetEnvironmentVariable("TZ", name ?? machineZone);
            TimeZoneInfo.ClearCachedData();
            TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
            Environment.SetEnvironmentVariable("TZ", machineZone);
            typeof(TimeZone).GetField("currentTimeZone", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        static readonly string machineZone = Environment.GetEnvironmentVariable("TZ");

        // Runs what the site runs on a thread of its own and waits for it. ASP.NET aborts the thread a request runs on
        // (Response.End, the request's time-out timer), and such an abort has been seen to land on the caller's thread
        // in a later test; here it can only end this thread, never the test runner's.
        internal static void OnOwnThread(Action work)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { work(); }
                catch (ThreadAbortException) { Thread.ResetAbort(); }
                catch (Exception e) { error = e; }
            });
            thread.Start();
            thread.Join();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        static void SetField(Type type, object target, string name, object value)
        {
            type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        static void Invoke(Type type, object target, string name)
        {
            type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, Type.EmptyTypes, null).Invoke(target, null);
        }
    }

    public class PageSession : MarshalByRefObject
    {
        readonly Page page;
        readonly HttpContext context;
        CultureInfo culture;
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy;

        internal PageSession(Page page, HttpContext context)
        {
            this.page = page;
            this.context = context;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        // Calls one of the page's methods, or "Control.Method" on one of its controls; missing arguments
        // (event handlers' sender and args) are null.
        public string Call(string method, params object[] args)
        {
            string[] parts = method.Split('.');
            object target = parts.Length == 2 ? FieldOf(parts[0]).GetValue(page) : page;
            IEnumerable<Type> types = parts.Length == 2 ? new[] { target.GetType() } : Hierarchy();
            MethodInfo m = types.SelectMany(t => t.GetMethods(Members | (parts.Length == 2 ? 0 : BindingFlags.DeclaredOnly)))
                .First(x => x.Name == parts.Last() && x.GetParameters().Length >= args.Length);
            object[] all = args.Concat(Enumerable.Repeat<object>(null, m.GetParameters().Length - args.Length)).ToArray();
            object result = null;
            SiteHost.OnOwnThread(() =>
            {
                HttpContext.Current = context;
                if (culture != null) Thread.CurrentThread.CurrentCulture = culture;
                result = m.Invoke(target, all);
            });
            return Convert.ToString(result);
        }

        // The page's own calls run in this culture, as on a server set up for it (its requests take the site's own).
        public void UseCulture(string name)
        {
            culture = new CultureInfo(name);
        }

        public void Set(string field, object value)
        {
            FieldOf(field).SetValue(page, value);
        }

        // Sets one of the page's fields to what one of its own methods returns, as its load does after its gate.
        public void SetFromCall(string field, string method, params object[] args)
        {
            Set(field, Call(method, args));
        }

        // "Control.Property" = the page's field, as the page's load does (e.g. a chart's DataSource).
        public void Assign(string target, string field)
        {
            string[] parts = target.Split('.');
            object control = FieldOf(parts[0]).GetValue(page);
            control.GetType().GetProperty(parts[1]).SetValue(control, FieldOf(field).GetValue(page));
        }

        // The cookies the page wrote to its response, each as "name=value".
        public string[] ResponseCookies()
        {
            HttpCookieCollection written = context.Response.Cookies;
            return written.AllKeys.Select(name => name + "=" + written[name].Value).ToArray();
        }

        // The texts of the items of one of the page's list controls (a list box renders only inside the page's form).
        public string[] Items(string field)
        {
            return ((System.Web.UI.WebControls.ListControl)FieldOf(field).GetValue(page)).Items.Cast<System.Web.UI.WebControls.ListItem>().Select(i => i.Text).ToArray();
        }

        // The HTML of one of the page's controls, found by its field.
        public string Render(string field)
        {
            var control = (Control)FieldOf(field).GetValue(page);
            var text = new StringWriter();
            SiteHost.OnOwnThread(() =>
            {
                HttpContext.Current = context;
                control.RenderControl(new HtmlTextWriter(text));
            });
            return text.ToString();
        }

        FieldInfo FieldOf(string name)
        {
            FieldInfo field = Hierarchy().Select(t => t.GetField(name, Members | BindingFlags.DeclaredOnly)).FirstOrDefault(f => f != null);
            if (field == null) throw new MissingFieldException(page.GetType().Name, name);
            return field;
        }

        IEnumerable<Type> Hierarchy()
        {
            for (Type t = page.GetType(); t != null; t = t.BaseType) yield return t;
        }
    }

    [Serializable]
    public class PageResponse
    {
        public int Status;
        public string Location;
        public string[] SetCookies;
        public string Body;
    }

    class Worker : SimpleWorkerRequest
    {
        readonly string method, cookies;
        readonly byte[] body;
        public int Status = 200;
        public string Location;
        public readonly List<string> SetCookies = new List<string>();
        public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);

        public Worker(string method, string page, string query, string cookies, string form, TextWriter output) : base(page, query, output)
        {
            this.method = method;
            this.cookies = cookies;
            body = form == null ? null : Encoding.UTF8.GetBytes(form);
        }

        public override string GetHttpVerbName() { return method; }
        public override byte[] GetPreloadedEntityBody() { return body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override string GetRemoteAddress() { return "127.0.0.1"; }

        public override string GetKnownRequestHeader(int index)
        {
            switch (index)
            {
                case HeaderCookie: return cookies;
                case HeaderContentType: return body == null ? null : "application/x-www-form-urlencoded";
                case HeaderContentLength: return body == null ? null : body.Length.ToString();
                default: return base.GetKnownRequestHeader(index);
            }
        }

        public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }

        public override void SendKnownResponseHeader(int index, string value)
        {
            if (index == HeaderLocation) Location = value;
            if (index == HeaderSetCookie) SetCookies.Add(value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (name.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase)) SetCookies.Add(value);
            if (name.Equals("Location", StringComparison.OrdinalIgnoreCase)) Location = value;
        }

        public override void EndOfRequest()
        {
            base.EndOfRequest();
            Done.Set();
        }
    }
}
