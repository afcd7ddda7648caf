// 这是 Visual Studio 的替身（stand-in）：本机没有 Visual Studio，它只做宿主对插件的那一部分：
// 按 SpitchCleaner.AddIn 加载插件，调用 OnConnection/OnDisconnection，并只回答插件用到的成员。
using EnvDTE;
using EnvDTE80;
using Extensibility;
using Microsoft.VisualStudio.CommandBars;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace VisualStudio
{
    /// <summary>
    /// 用一个小类回答互操作接口的成员：按成员名交给 answer
    /// </summary>
    public class Fake : DispatchProxy
    {
        private Func<string, object[], object> answer;

        protected override object Invoke(MethodInfo method, object[] args)
        {
            return answer(method.Name, args);
        }

        public static T Make<T>(Func<string, object[], object> answer)
        {
            var proxy = Create<T, Fake>();
            ((Fake)(object)proxy).answer = answer;
            return proxy;
        }
    }

    public class Host
    {
        public IDTExtensibility2 AddIn;
        public List<CommandBarControl> ProjectMenu = new List<CommandBarControl>();
        public List<KeyValuePair<string, StringBuilder>> Panes = new List<KeyValuePair<string, StringBuilder>>();
        private Dictionary<CommandBarControl, _dispCommandBarControlEvents_ClickEventHandler> clicks = new Dictionary<CommandBarControl, _dispCommandBarControlEvents_ClickEventHandler>();
        private DTE2 dte;

        public Host(string projectFile)
        {
            var project = Fake.Make<Project>((name, args) => name == "get_FullName" ? projectFile : throw new NotImplementedException(name));
            var controls = Fake.Make<CommandBarControls>((name, args) => name == "Add" ? NewButton() : ProjectMenu.First(b => b.Caption == (string)args[0]));
            // In this stub, asking for any command bar other than "Project" throws, while Visual
            // Studio returns the named bar.
            var commandBars = Fake.Make<CommandBars>((name, args) => (string)args[0] == "Project" ? Fake.Make<CommandBar>((n, a) => controls) : throw new NotImplementedException(name));
            // Every call on the pane collection, not only Add, makes a new pane named by its first
            // argument; Visual Studio creates a pane only on Add.
            var panes = Fake.Make<OutputWindowPanes>((name, args) => NewPane((string)args[0]));
            var toolWindows = Fake.Make<ToolWindows>((name, args) => Fake.Make<OutputWindow>((n, a) => panes));
            var events = Fake.Make<Events>((name, args) => Fake.Make<CommandBarEvents>((n, a) => clicks[(CommandBarControl)args[0]] = (_dispCommandBarControlEvents_ClickEventHandler)a[0]));
            var vs = Fake.Make<DTE>((name, args) => commandBars);
            dte = Fake.Make<DTE2>((name, args) =>
            {
                switch (name)
                {
                    case "get_DTE": return vs;
                    case "get_Events": return events;
                    case "get_ToolWindows": return toolWindows;
                    // ActiveSolutionProjects always holds just the project given to the
                    // constructor here, unlike Visual Studio, where it follows the projects
                    // selected in Solution Explorer.
                    case "get_ActiveSolutionProjects": return new object[] { project };
                    default: throw new NotImplementedException(name);
                }
            });
        }

        private CommandBarControl NewButton()
        {
            CommandBarControl button = null;
            string caption = null;
            button = Fake.Make<CommandBarControl>((name, args) =>
            {
                switch (name)
                {
                    case "set_Caption": return caption = (string)args[0];
                    case "get_Caption": return caption;
                    case "Delete": return ProjectMenu.Remove(button);
                    default: throw new NotImplementedException(name);
                }
            });
            ProjectMenu.Add(button);
            return button;
        }

        private OutputWindowPane NewPane(string paneName)
        {
            var text = new StringBuilder();
            Panes.Add(new KeyValuePair<string, StringBuilder>(paneName, text));
            return Fake.Make<OutputWindowPane>((name, args) => text.Append((string)args[0]));
        }

        /// <summary>
        /// 像 Visual Studio 一样按 .AddIn 文件加载插件并连接
        /// </summary>
        public void Connect()
        {
            var document = new XmlDocument();
            document.Load(Path.Combine(AppContext.BaseDirectory, "SpitchCleaner.AddIn"));
            var nsmgr = new XmlNamespaceManager(document.NameTable);
            nsmgr.AddNamespace("ae", "http://schemas.microsoft.com/AutomationExtensibility");
            var assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, document.SelectSingleNode("//ae:Addin/ae:Assembly", nsmgr).InnerText));
            AddIn = (IDTExtensibility2)assembly.CreateInstance(document.SelectSingleNode("//ae:Addin/ae:FullClassName", nsmgr).InnerText);
            Array custom = new object[0];
            // The AddIn object passed here throws on every member, whereas Visual Studio passes a
            // working one.
            AddIn.OnConnection(dte, ext_ConnectMode.ext_cm_Startup, Fake.Make<AddIn>((name, args) => throw new NotImplementedException(name)), ref custom);
        }

        /// <summary>
        /// 用户点击项目菜单中的按钮
        /// </summary>
        public void Click(string caption)
        {
            var button = ProjectMenu.First(b => b.Caption == caption);
            bool handled = false, cancelDefault = false;
            clicks[button](button, ref handled, ref cancelDefault);
        }

        public void Disconnect()
        {
            Array custom = new object[0];
            AddIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }

        public static void Main(string[] args)
        {
            var host = new Host(Path.GetFullPath(args[0]));
            host.Connect();
            Console.WriteLine("项目菜单: " + string.Join(", ", host.ProjectMenu.Select(b => b.Caption)));
            host.Click("垃圾清除");
            foreach (var pane in host.Panes)
            {
                Console.WriteLine($"输出窗格 {pane.Key}:");
                Console.WriteLine(pane.Value);
            }
            host.Disconnect();
            Console.WriteLine("项目菜单: " + string.Join(", ", host.ProjectMenu.Select(b => b.Caption)));
        }
    }
}
