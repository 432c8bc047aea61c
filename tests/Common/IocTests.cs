/*
 * Checks the container's lookup rules and the action service built on it. The first test registers
 * a type in a parent container and an instance in a child. It shows that the child answers from
 * its own registrations before falling back to the parent, while the parent never sees the
 * child's. A type registration yields one shared instance, and its constructor arguments come from
 * the container. The second test registers, runs and disables an action, and shows a service
 * layered over another seeing its actions until they are unregistered.
 */
using System;
using Devart.IoC;
using Xunit;

namespace Devart.Tests.Common
{
    public class IocTests
    {
        public interface IGreeter { string Greet(); }
        public class Greeter : IGreeter { public string Greet() { return "hi"; } }
        public class Host { public readonly IGreeter Greeter; public Host(IGreeter greeter) { Greeter = greeter; } }

        public class CountAction : IAction
        {
            public readonly IGreeter Greeter;
            public int Runs;
            public bool Enabled { get; set; } = true;
            public string Description { get { return "count"; } }
            public CountAction(IGreeter greeter) { Greeter = greeter; }
            /// <summary>
            /// Runs counts arguments, not calls: ExecuteAction with (1, 2) makes it 2, which the
            /// test reads back.
            /// </summary>
            public bool Execute(params object[] args) { Runs += args.Length; return true; }
        }

        [Fact]
        public void ResolvesByTypeAndInstanceAndFallsBackToParent()
        {
            var parent = new IocServiceProvider();
            parent.Add(typeof(IGreeter), typeof(Greeter));
            var child = new IocServiceProvider(parent);
            var host = new Host(new Greeter());
            child.Add(typeof(Host), host);

            Assert.Same(host, child.Resolve<Host>());
            // The child holds no IGreeter, so the request goes to the parent, and both calls get
            // the one instance the parent built.
            Assert.Same(parent.Resolve<IGreeter>(), child.Resolve<IGreeter>());
            Assert.Equal("hi", ((IGreeter)child.GetService(typeof(IGreeter))).Greet());
            Assert.False(parent.CanResolve(typeof(Host)));
            Assert.Null(parent.TryResolve<Host>());
            Assert.Throws<InvalidOperationException>(() => parent.Resolve<Host>());

            // Registering Host again by type replaces the instance added above: the resolved Host
            // now carries the parent's greeter, not the one passed in by hand.
            child.Add(typeof(Host), typeof(Host));
            Assert.Same(child.Resolve<Host>(), child.Resolve<Host>());
            Assert.Same(parent.Resolve<IGreeter>(), child.Resolve<Host>().Greeter);
        }

        [Fact]
        public void ActionServiceFindsAndRunsActions()
        {
            var services = new IocServiceProvider();
            services.Add(typeof(IGreeter), typeof(Greeter));
            services.Add(typeof(IActionService), typeof(ActionService));
            var actions = services.Resolve<IActionService>();
            actions.RegisterAction<CountAction>();

            Assert.True(actions.ExecuteAction<CountAction>(1, 2));
            var action = actions.GetAction<CountAction>();
            Assert.Equal(2, action.Runs);
            Assert.NotNull(action.Greeter);

            action.Enabled = false;
            Assert.False(actions.ExecuteAction(typeof(CountAction)));
            // IAction itself was never registered, so asking for it gives false rather than an
            // exception.
            Assert.False(actions.ExecuteAction(typeof(IAction)));

            // local is built over actions, so it sees actions' registrations until actions drops
            // CountAction.
            var local = new ActionService(services, actions);
            Assert.Same(action, local[typeof(CountAction)]);
            actions.UnregisterAction(typeof(CountAction));
            Assert.False(local.HasAction<CountAction>());
        }
    }
}
