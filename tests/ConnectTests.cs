/*
 * Drives the add-in through the stub Host: loading it from its .AddIn file, clicking its
 * Project-menu button, and disconnecting it. The tests check the button caption, which files
 * survive the click, and the pane name and text. They also check that disconnecting removes the
 * button, that a missing project yields a pane message rather than a throw, and that the command
 * target claims only its own command name.
 */
using System;
using System.IO;
using System.Linq;
using EnvDTE;
using VisualStudio;
using Xunit;

namespace Tests
{
    public class ConnectTests
    {
        [Fact]
        public void ConnectClickDisconnect()
        {
            // No extra items leaves Class1.cs as the only listed source, so Old.cs is unlisted and
            // the click should delete it while Class1.cs stays.
            var projectFile = ExecutorTests.MakeProject("");
            var dir = Path.GetDirectoryName(projectFile);
            var host = new Host(projectFile);

            host.Connect();
            Assert.Equal(new[] { "垃圾清除" }, host.ProjectMenu.Select(b => b.Caption));
            host.Click("垃圾清除");
            Assert.True(File.Exists(Path.Combine(dir, "Class1.cs")));
            Assert.False(File.Exists(Path.Combine(dir, "Old.cs")));
            Assert.Equal("垃圾清理", host.Panes.Single().Key);
            Assert.Contains(Path.Combine(dir, "Old.cs"), host.Panes.Single().Value.ToString());
            host.Disconnect();
            Assert.Empty(host.ProjectMenu);
        }

        [Fact]
        public void ClickOnMissingProjectWritesErrorToPane()
        {
            var projectFile = Path.Combine(Path.GetTempPath(), "Missing.csproj");
            var host = new Host(projectFile);

            host.Connect();
            host.Click("垃圾清除");

            // The whole pane text must equal the message, so nothing else may be written to the
            // pane in this case.
            Assert.Equal($"项目文件:{projectFile}不存在！", host.Panes.Single().Value.ToString());
        }

        [Fact]
        public void AnswersOnlyItsOwnCommand()
        {
            var host = new Host("");
            host.Connect();
            var target = (IDTCommandTarget)host.AddIn;
            var status = vsCommandStatus.vsCommandStatusUnsupported;
            object text = null, varIn = null, varOut = null;
            bool handled = false;

            target.QueryStatus("SpitchCleaner.Connect.SpitchCleaner", vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
            Assert.Equal(vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported, status);
            target.Exec("SpitchCleaner.Connect.SpitchCleaner", vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
            Assert.True(handled);
            // handled was left true by the previous Exec, so this assertion needs the add-in to
            // reset it to false for a name it does not own.
            target.Exec("Other.Command", vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
            Assert.False(handled);
        }
    }
}
