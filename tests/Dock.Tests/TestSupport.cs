using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Dock.Tests
{
    /// <summary>Serves the given files on 127.0.0.1 (404 for others) until disposed.</summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        /// <summary>Each request received: "METHOD /path body".</summary>
        public readonly List<string> Requests = new List<string>();
        public readonly string BaseUrl;

        public LocalServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch { return; }
                lock (Requests) Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + new StreamReader(context.Request.InputStream).ReadToEnd());
                byte[] body;
                lock (Files) Files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out body);
                context.Response.StatusCode = body == null ? 404 : 200;
                if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose() { listener.Close(); }
    }

    public static class TestFolders
    {
        public static string New()
        {
            string dir = Path.Combine(Path.GetTempPath(), "docktest-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    /// <summary>
    /// The host starts the add-in that its .addin names, as at each start of the host. Here the dock
    /// page (WPF) throws, last of the start's steps but the options, so the start reports Failed.
    /// </summary>
    public static class TestHost
    {
        public static Autodesk.Revit.UI.Result StartDock(Autodesk.Revit.UI.UIControlledApplication host = null)
        {
            var start = Host.Program.Load(Path.Combine(Path.GetDirectoryName(typeof(Dalsara.plus4revitDock16.ApplicationControllers).Assembly.Location), "Dalsara.plus4revitDock16.addin"));
            return start.OnStartup(host ?? new Autodesk.Revit.UI.UIControlledApplication(new Autodesk.Revit.UI.UIApplication(new Autodesk.Revit.ApplicationServices.Application())));
        }
    }

    /// <summary>Sets one setting of the theme file that the add-in reads beside its assembly.</summary>
    public static class ThemeFile
    {
        public static void Set(string key, string value)
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(Dalsara.plus4revitDock16.Views.Themes.ThemeManager).Assembly.Location), "Dalsara.plus4revitDock16.Theme.xml");
            var theme = new System.Xml.XmlDocument();
            theme.Load(path);
            var element = theme.DocumentElement[key] ?? (System.Xml.XmlElement)theme.DocumentElement.AppendChild(theme.CreateElement(key));
            element.InnerText = value;
            theme.Save(path);
        }
    }

    /// <summary>Builds a Windows Installer package with Debian's wixl, holding the given files.</summary>
    public static class Packages
    {
        public static string Build(string dir, string productName, string version, params string[] files)
        {
            string components = string.Concat(files.Select((f, i) => string.Format(
                "<Component Id=\"C{0}\" Guid=\"{1}\"><File Id=\"F{0}\" Source=\"{2}\"/></Component>", i, Guid.NewGuid(), f)));
            string refs = string.Concat(files.Select((f, i) => string.Format("<ComponentRef Id=\"C{0}\"/>", i)));
            string wxs = Path.Combine(dir, productName + ".wxs");
            File.WriteAllText(wxs, string.Format(
@"<?xml version=""1.0""?>
<Wix xmlns=""http://schemas.microsoft.com/wix/2006/wi"">
  <Product Id=""*"" Name=""{0}"" Version=""{1}"" Manufacturer=""Test"" Language=""1033"" UpgradeCode=""{2}"">
    <Package InstallerVersion=""200"" Compressed=""yes""/>
    <Media Id=""1"" Cabinet=""app.cab"" EmbedCab=""yes""/>
    <Directory Id=""TARGETDIR"" Name=""SourceDir""><Directory Id=""INSTALLDIR"" Name=""{0}"">{3}</Directory></Directory>
    <Feature Id=""Main"" Level=""1"">{4}</Feature>
  </Product>
</Wix>", productName, version, Guid.NewGuid(), components, refs));
            string msi = Path.Combine(dir, productName + ".msi");
            var wixl = Process.Start(new ProcessStartInfo("wixl", "-o \"" + msi + "\" \"" + wxs + "\"") { WorkingDirectory = dir, UseShellExecute = false });
            wixl.WaitForExit();
            if (wixl.ExitCode != 0) throw new InvalidOperationException("wixl failed");
            return msi;
        }
    }
}

namespace Dock.Tests
{
    internal static class SampleAddinFirst
    {
        /// <summary>
        /// The sample add-in is loaded from the test folder before any test copies it elsewhere: the
        /// runtime keeps the first copy of an assembly for every later load of the same name, and a
        /// copy's folder is deleted with its test.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Load()
        {
            System.Reflection.Assembly.LoadFrom(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(SampleAddinFirst).Assembly.Location), "SampleAddin.dll"));
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>C# module initializers on net48, which does not declare the attribute.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
