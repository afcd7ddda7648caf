/*
 * Checks that Loger appends each message to Log/yyyyMMdd/<type full name>.txt under the app
 * folder, each after a header ending in "】:" and a newline.
 */
using System;
using System.IO;
using LogHelpler;
using Xunit;

namespace Tests
{
    public class LogerTests
    {
        [Fact]
        public void LogAppendsToDatedFileOfType()
        {
            var first = Guid.NewGuid().ToString();
            var second = Guid.NewGuid().ToString();
            var loger = new Loger(typeof(LogerTests));

            loger.Log(first);
            loger.Log(second);

            var text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Log", DateTime.Now.ToString("yyyyMMdd"), "Tests.LogerTests.txt"));
            Assert.Contains("】:" + Environment.NewLine + first, text);
            Assert.Contains(second, text);
        }
    }
}
