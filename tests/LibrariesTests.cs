/*
 * Unit tests for the shared libraries: the command-line argument parser, the command processor,
 * CommonApplication's context registry, the event aggregator and the request sender, mostly
 * through small hand-written doubles. Tests in the assembly run one at a time, which matters
 * because they share static state such as the global logger, the scene list and the load-time
 * tracker.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using DalleMex.CLI;
using DalleMex.Common;
using DalleMex.Libraries.Backend;
using DalleMex.Libraries.Logging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalleMex.Tests
{
    /// <summary>
    /// The writer registers itself with the global logger on construction, so the caller must
    /// remove it. Each line is prefixed with D, W or E for its level.
    /// </summary>
    public class CapturingWriter : Writer
    {
        public readonly List<string> Lines = new List<string>();

        public CapturingWriter() : base(LogLevel.DEBUG | LogLevel.WARNING | LogLevel.ERROR)
        {
            Log.Logger.AddWriter(this);
        }

        public override void Debug<S>(S message) { Lines.Add("D " + message); }
        public override void Warning<S>(S message) { Lines.Add("W " + message); }
        public override void Error<S>(S message) { Lines.Add("E " + message); }
    }

    /// <summary>
    /// Target of the argument parser: arguments fill fields by name after case conversion, so
    /// max-count becomes MaxCount in Pascal case and user-name becomes userName in camel case.
    /// </summary>
    public class CliOptions
    {
        public int MaxCount;
        public string userName;
    }

    public class CLIArgumentParserTests
    {
        [Fact]
        public void FillsFieldsAfterCaseConversionAndRemovesQuotes()
        {
            // The program path and the unknown name are passed over without error.
            var pascal = new CLIArgumentParser<CliOptions>(CaseType.Pascal).Parse(new[] { "/bin/game", "max-count=7", "unknown=1" });
            Assert.Equal(7, pascal.MaxCount);

            // Both the double and the single quotes are stripped from the value.
            var camel = new CLIArgumentParser<CliOptions>(CaseType.Camel).Parse(new[] { "user-name=\"Jo 'Cat'\"" });
            Assert.Equal("Jo Cat", camel.userName);
        }

        [Fact]
        public void ValueThatDoesNotConvertThrows()
        {
            var parser = new CLIArgumentParser<CliOptions>(CaseType.Pascal);
            // The value many cannot become an int, and the resulting FormatException reaches the
            // caller.
            Assert.Throws<FormatException>(() => parser.Parse(new[] { "max-count=many" }));
        }
    }

    public class CommandProcessorTests
    {
        public class Context : ModuleContext
        {
            public int Executed;
            protected override void Init() { }
        }

        public class Input : ICommandInputData { public bool Fail; }
        public class OtherInput : ICommandInputData { }
        public class Output : ICommandOutputData { }

        /// <summary>
        /// Counts each run and returns no output when Fail is set, so the failure path can be
        /// checked.
        /// </summary>
        public class Command : ICommand<Context>
        {
            public ICommandOutputData Execute(Context context, ICommandInputData input)
            {
                context.Executed++;
                return ((Input)input).Fail ? null : new Output();
            }
        }

        /// <summary>
        /// Records what the processor forwards: the input, the output and the sendAsap flag.
        /// </summary>
        private class Network : INetworkCommandProcessor
        {
            public readonly List<(ICommandInputData, ICommandOutputData, bool)> Sent = new List<(ICommandInputData, ICommandOutputData, bool)>();
            public void Process(ICommandInputData inputData, ICommandOutputData outputData, bool sendAsap) { Sent.Add((inputData, outputData, sendAsap)); }
        }

        [Fact]
        public void RunsRegisteredCommandAndForwardsOnlyOutputs()
        {
            var context = new Context();
            var processor = new CommandProcessor<Context>(context);
            var network = new Network();
            processor.InjectNetworkProcessor(network);
            processor.AddCommand<Input, Command>();
            var writer = new CapturingWriter();

            var input = new Input();
            // Three calls: a registered input with sendAsap, one whose command returns null, and
            // an unregistered input type. Only the first is forwarded. The second runs but is
            // logged as a failed execution. The third never runs and is logged as unknown, so
            // Executed ends at 2.
            processor.Process(input, true);
            processor.Process(new Input { Fail = true });
            processor.Process(new OtherInput());
            Log.Logger.RemoveWriter(writer);

            Assert.Equal(2, context.Executed);
            var sent = Assert.Single(network.Sent);
            Assert.Same(input, sent.Item1);
            Assert.IsType<Output>(sent.Item2);
            Assert.True(sent.Item3);
            Assert.Contains(writer.Lines, l => l.StartsWith("W Unknown command"));
            Assert.Contains(writer.Lines, l => l.StartsWith("D Execute command failed"));
        }
    }

    public class CommonApplicationTests
    {
        public class App : CommonApplication { }

        public class TickingContext : ModuleContext, IUnityUpdateContext
        {
            public CommonApplication App;
            public int Ticks;
            public bool Disposed;
            /// <summary>
            /// Init runs with the application already set, which the test checks through the stored
            /// reference.
            /// </summary>
            protected override void Init() { App = CommonApplication; }
            public void TickUpdate() { Ticks++; }
            public override void Dispose() { Disposed = true; }
        }

        public class QuietContext : ModuleContext
        {
            protected override void Init() { }
        }

        /// <summary>
        /// PixelUnityBehavior exposes the context of its type through the static Context, which
        /// this reader makes public.
        /// </summary>
        public class Reader : PixelUnityBehavior<TickingContext>
        {
            public static TickingContext Injected { get { return Context; } }
        }

        [Fact]
        public void AddsInjectsTicksAndDisposesContexts()
        {
            // Adding a context injects the application and makes the context visible to behaviours
            // of that type. TickUpdate reaches the update context, and disposing it calls its
            // Dispose and removes it, so GetContext then throws KeyNotFoundException.
            var app = new App();
            TickingContext context = app.AddContext<TickingContext>();
            app.AddContext<QuietContext>();

            Assert.Same(app, context.App);
            Assert.Same(context, Reader.Injected);
            Assert.Same(context, app.GetContext<TickingContext>());

            app.TickUpdate();
            Assert.Equal(1, context.Ticks);

            app.DisposeContext<TickingContext>();
            Assert.True(context.Disposed);
            Assert.Throws<KeyNotFoundException>(() => app.GetContext<TickingContext>());
        }

        [Fact]
        public void CertificateCheckPassesCleanCertificateAndRefusesNameMismatch()
        {
            // Creating an application installs the process-wide certificate callback. It passes
            // when there are no policy errors and refuses a name mismatch, checked here with no
            // certificate or chain.
            new App();
            RemoteCertificateValidationCallback check = ServicePointManager.ServerCertificateValidationCallback;
            Assert.True(check(this, null, null, SslPolicyErrors.None));
            Assert.False(check(this, null, null, SslPolicyErrors.RemoteCertificateNameMismatch));
        }
    }

    public class EventAggregatorTests
    {
        public class Ping { }

        [Fact]
        public void DispatchesByPriorityOnceAndUntilUnregistered()
        {
            // The Highest-priority once handler runs before the normal one, and only on the first
            // trigger. Triggering by Type also reaches the normal handler. After Unregister
            // nothing runs, so the calls are once, normal, normal.
            var aggregator = new EventAggregator();
            var calls = new List<string>();
            Action<Ping> normal = p => calls.Add("normal");
            aggregator.Register(normal);
            aggregator.RegisterOnce<Ping>(p => calls.Add("once"), HandlerPriority.Highest);

            aggregator.Trigger(new Ping());
            aggregator.Trigger(typeof(Ping));
            aggregator.Unregister(normal);
            aggregator.Trigger(new Ping());

            Assert.Equal(new[] { "once", "normal", "normal" }, calls);
        }
    }

    public class RequestSenderTests
    {
        /// <summary>
        /// Stays pending until the test sets IsDone and Response, and records any Abort.
        /// </summary>
        public class FakeRequest : IRequest
        {
            public bool IsDone { get; set; }
            public RequestRespondedEventArgs Response { get; set; }
            public bool Aborted;
            public void Abort() { Aborted = true; }
        }

        public class FakeFactory : IRequestFactory
        {
            public readonly List<FakeRequest> Created = new List<FakeRequest>();
            public IRequest CreateRequest(RequestData requestData)
            {
                var request = new FakeRequest();
                Created.Add(request);
                return request;
            }
        }

        [Fact]
        public void ResendsWithoutReplyThenReportsFailure()
        {
            var factory = new FakeFactory();
            // Traced with a 1 s wait and 2 as the last argument: at 0.5 s one request exists. At
            // 1.1 s the first request is aborted and a second is sent. A further 1.1 s later the
            // sender stops working, and the handler gets code 0 with a No reply error.
            var sender = new RequestSender(factory, 1f, 2);
            RequestRespondedEventArgs reply = null;
            sender.SendRequest(new RequestData("http://x"), (s, e) => reply = e);

            sender.Update(0.5f);
            Assert.Single(factory.Created);
            sender.Update(0.6f);
            Assert.Equal(2, factory.Created.Count);
            Assert.True(factory.Created[0].Aborted);
            sender.Update(1.1f);

            Assert.False(sender.IsWorking());
            Assert.Equal(0, reply.ResponseCode);
            Assert.Contains("No reply", reply.Error);
        }

        [Fact]
        public void HandsOnReplyWithStatus()
        {
            var factory = new FakeFactory();
            var sender = new RequestSender(factory, 1f, 2);
            RequestRespondedEventArgs reply = null;
            sender.SendRequest(new RequestData("http://x"), (s, e) => reply = e);
            // A 500 reply is handed on as it is, without a resend: an answered request ends the
            // work whatever its status.
            factory.Created[0].Response = new RequestRespondedEventArgs { ResponseCode = 500, ResponseData = "{}" };
            factory.Created[0].IsDone = true;

            sender.Update(0.1f);

            Assert.Equal(500, reply.ResponseCode);
            Assert.False(sender.IsWorking());
        }
    }
}
