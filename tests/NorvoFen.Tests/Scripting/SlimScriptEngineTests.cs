using System;
using System.Text;
using NorvoFen.JavaScriptEngineRunner;
using NorvoFen.JavaScriptEngineRunner.Logging;
using NorvoFen.SuperSlimScriptingEngine;
using NorvoFen.SuperSlimScriptingEngine.Logging;
using NorvoFen.SuperSlimScriptingEngineProfiler.Helper;
using Xunit;

namespace NorvoFen.Tests.Scripting
{
    public class SlimScriptEngineTests
    {
        public sealed class Output
        {
            public readonly StringBuilder Text = new StringBuilder();
            public int factor => 3;
            public void write(object text) => Text.Append(text);
        }

        /// <summary>
        /// A host object whose method fails the way 006's interpreters do: through ThrowHostException.
        /// </summary>
        public sealed class Failing
        {
            public IJsRunner Runner;
            public void fail() => Runner.ThrowHostException(new InvalidOperationException("Host failed."));
        }

        private sealed class Logger : ISlimScriptEngineLogger, IJsRunnerLogger
        {
            public bool IsLoggingActive => false;
            public SlimeScriptEngineStatistics Statistics => null;
            JsRunnerStatistics IJsRunnerLogger.Statistics => null;
            public void Log(string text) { }
            public void Log(Exception x, string text = "") { }
        }

        [Fact]
        public void RunsScriptsWithHostObjects()
        {
            var output = new Output();
            using (var engine = new SlimScriptEngine(new Logger(), null))
            {
                engine.AddHostObject("output", output);
                engine.Execute("function times(x) { return x * output.factor; }\noutput.write(times(14));");
                // The second run finds the engine connected and what the first one defined.
                engine.Execute("output.write('/' + times(2));");
            }
            Assert.Equal("42/6", output.Text.ToString());
        }

        [Fact]
        public void ScriptErrorComesBackWithItsZeroBasedLine()
        {
            using (var engine = new SlimScriptEngine(new Logger(), null))
            {
                var x = Assert.Throws<SlimScriptEngineException>(() =>
                    engine.Execute("var a = 1;\nvar b = 2;\nvar c = missing + a;\nvar d = 4;"));
                Assert.Equal(2, x.LineNumber);
                Assert.Equal("var c = missing + a;", x.SourceLine);
                Assert.Contains("missing", x.Description);
                Assert.Null(x.InnerException);
                // A later run that succeeds doesn't bring the old error back.
                engine.Execute("var e = 5;");
                // An error on the first line (line 0) has its source line too.
                x = Assert.Throws<SlimScriptEngineException>(() => engine.Execute("var m = missing;\nvar n = 1;"));
                Assert.Equal("var m = missing;", x.SourceLine);

                // A syntax error, found before the script runs, has its line too.
                x = Assert.Throws<SlimScriptEngineException>(() => engine.Execute("var f = 1;\nvar g = 2;\nvar h = (3;"));
                Assert.Equal(2, x.LineNumber);
                Assert.Equal("var h = (3;", x.SourceLine);
            }
        }

        [Fact]
        public void JsRunnerRunsScriptsWithHostObjects()
        {
            var output = new Output();
            using (var runner = new JsRunner(new Logger(), new JsRunnerConfiguration()))
            {
                runner.AddHostObject("output", output);
                runner.Execute("for (var i = 0; i < 3; i++) { output.write(i * output.factor); }");
            }
            Assert.Equal("036", output.Text.ToString());
        }

        [Fact]
        public void JsRunnerErrorCarriesTheHostExceptionAndALineFromOne()
        {
            using (var runner = new JsRunner(new Logger(), new JsRunnerConfiguration()))
            {
                runner.AddHostObject("host", new Failing { Runner = runner });
                var x = Assert.Throws<JsRunnerException>(() => runner.Execute("var a = 1;\nvar b = 2;\nhost.fail();"));
                Assert.Equal(3, x.LineNumber);
                Assert.Equal("host.fail();", x.SourceLine);
                Assert.Equal("Host failed.", x.Description);
                Assert.IsType<InvalidOperationException>(x.InnerException.InnerException);
            }
        }

        [Fact]
        public void ProfilerRecordsCallsWhenEnabled()
        {
            var output = new Output();
            using (var engine = new SlimScriptEngine(new Logger(), new ProfilerInfos { UseProfiler = true }))
            {
                engine.AddHostObject("output", output);
                engine.Execute("function profiledFib(n) { return n < 2 ? n : profiledFib(n - 1) + profiledFib(n - 2); }\n" +
                               "output.write(profiledFib(5));");
            }
            Assert.Equal("5", output.Text.ToString());
            // fib(5) calls itself 15 times in all.
            Assert.Equal(15, ProfiledFunction.Find("profiledFib").CallCount);

            using (var engine = new SlimScriptEngine(new Logger(), new ProfilerInfos { UseProfiler = false }))
            {
                engine.Execute("function unprofiled() { } unprofiled();");
            }
            Assert.Null(ProfiledFunction.Find("unprofiled"));
        }
    }
}
