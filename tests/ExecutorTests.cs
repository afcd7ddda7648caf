/*
 * Tests Executor.Clear, which deletes the files in a project folder that the project file does not
 * list. MakeProject builds a fresh temporary project, which ConnectTests also uses. The tests
 * check which files survive, the report text, and the messages thrown for a missing folder or
 * project file.
 */
using System;
using System.IO;
using System.Linq;
using SpilthCleaner;
using Xunit;

namespace Tests
{
    public class ExecutorTests
    {
        /// <summary>
        /// 建一个旧式项目文件夹：列出 Class1.cs，其余的文件未列出
        /// </summary>
        public static string MakeProject(string items)
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var projectFile = Path.Combine(dir, "P.csproj");
            // The 2003 msbuild namespace marks the old project format; items is spliced in raw, so
            // it must be well-formed item elements.
            File.WriteAllText(projectFile, "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup>"
                + "<Compile Include=\"Class1.cs\" />" + items + "</ItemGroup></Project>");
            File.WriteAllText(Path.Combine(dir, "Class1.cs"), "");
            File.WriteAllText(Path.Combine(dir, "Old.cs"), "");
            return projectFile;
        }

        [Fact]
        public void ClearDeletesOnlyUnlistedFiles()
        {
            var projectFile = MakeProject("<Compile Include=\"Properties\\AssemblyInfo.cs\" /><Content Include=\"Web.config\" />"
                + "<EmbeddedResource Include=\"Strings.resx\" /><None Include=\"packages.config\" />");
            var dir = Path.GetDirectoryName(projectFile);
            Directory.CreateDirectory(Path.Combine(dir, "Properties"));
            // The project file and the source-control files (.scc, .vspscc) are not listed, yet
            // they are expected to survive, so Clear must spare them.
            var kept = new[] { "Class1.cs", "Properties/AssemblyInfo.cs", "Web.config", "Strings.resx", "packages.config",
                "P.csproj", "mssccprj.scc", "a.scc", "P.csproj.vspscc" }.Select(f => Path.Combine(dir, f)).ToArray();
            var deleted = new[] { "Old.cs", "Properties/Old.cs", "ReadOnly.txt" }.Select(f => Path.Combine(dir, f)).ToArray();
            foreach (var file in kept.Concat(deleted).Where(f => !File.Exists(f)))
            {
                File.WriteAllText(file, "");
            }
            // A read-only file is still expected to be deleted.
            File.SetAttributes(deleted[2], FileAttributes.ReadOnly);

            var msg = new Executor().Clear(dir, projectFile);

            Assert.All(kept, f => Assert.True(File.Exists(f), f));
            Assert.All(deleted, f => Assert.False(File.Exists(f), f));
            var lines = msg.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("本次被删除的文件列表", lines[0]);
            // The report is a header line followed by one full path per deleted file, in any
            // order.
            Assert.Equal(deleted.OrderBy(f => f), lines.Skip(1).OrderBy(f => f));
        }

        [Fact]
        public void ClearThrowsForMissingFolderOrProjectFile()
        {
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var e = Assert.Throws<Exception>(() => new Executor().Clear(missing, missing + ".csproj"));
            Assert.Equal($"项目文件夹:{missing}不存在！", e.Message);

            // The temp folder exists, so this call passes the folder check and fails on the
            // project file instead.
            var dir = Path.GetTempPath();
            e = Assert.Throws<Exception>(() => new Executor().Clear(dir, missing + ".csproj"));
            Assert.Equal($"项目文件:{missing}.csproj不存在！", e.Message);
        }
    }
}
