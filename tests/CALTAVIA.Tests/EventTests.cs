/*
 * Triggers Event objects directly and checks their rules. Handlers run by descending priority,
 * with ties in the order added. A handler may take fewer parameters than the event and then gets
 * its leading arguments, and a once handler goes after its first real run. Filters, general
 * handlers, removal, disabling, disposal and changes made by handlers mid-trigger are checked too.
 */
using System.Collections.Generic;
using CALTAVIA.Event;
using Xunit;

namespace CALTAVIA.Tests
{
    using Event = CALTAVIA.Event.Event;

    public class EventTests
    {
        [Fact]
        public void HandlersRunByPriorityTiesInOrderAddedWithTheLeadingArguments()
        {
            var e = new Event<int, string>();
            var log = new List<string>();
            e.AddHandler((a, b) => log.Add("low" + a + b), -1);
            e.AddHandler(a => log.Add("first" + a), 5);
            e.AddHandler(() => log.Add("second"), 5);
            e.AddHandler(() => log.Add("once"), 0, true);
            e.Trigger(1, "x");
            e.Trigger(2, "y");
            // In the first trigger, priorities 5, 5, 0 and -1 give first1, second, once, low1x;
            // the once handler is gone by the second trigger.
            Assert.Equal(new[] { "first1", "second", "once", "low1x", "first2", "second", "low2y" }, log);
        }

        [Fact]
        public void EveryArityPassesItsArguments()
        {
            var log = new List<string>();
            var e0 = new Event();
            var e1 = new Event<int>();
            var e2 = new Event<int, int>();
            var e3 = new Event<int, int, int>();
            var e4 = new Event<int, int, int, int>();
            var e5 = new Event<int, int, int, int, int>();
            e0.AddHandler(() => log.Add("0"));
            e1.AddHandler(a => log.Add("" + a));
            e2.AddHandler((a, b) => log.Add("" + a + b));
            e3.AddHandler((a, b, c) => log.Add("" + a + b + c));
            e4.AddHandler((a, b, c, d) => log.Add("" + a + b + c + d));
            e5.AddHandler((a, b, c, d, f) => log.Add("" + a + b + c + d + f));
            e0.Trigger();
            e1.Trigger(1);
            e2.Trigger(1, 2);
            e3.Trigger(1, 2, 3);
            e4.Trigger(1, 2, 3, 4);
            e5.Trigger(1, 2, 3, 4, 5);
            Assert.Equal(new[] { "0", "1", "12", "123", "1234", "12345" }, log);
        }

        [Fact]
        public void RemoveDisableClearAndDispose()
        {
            var e = new Event<int>();
            int sum = 0;
            Handler<int> add = a => sum += a;
            e.AddHandler(add);
            e.AddHandler(() => sum += 100);
            Assert.Equal(2, e.CountHandlers);
            Assert.True(e.RemoveHandler(add));
            // A second removal of the same delegate finds nothing and returns false.
            Assert.False(e.RemoveHandler(add));
            e.Enabled = false;
            e.Trigger(1);
            Assert.Equal(0, sum);
            e.Enabled = true;
            e.Trigger(1);
            // Only the +100 handler is left after add was removed, so one enabled trigger of 1
            // gives 100.
            Assert.Equal(100, sum);
            e.RemoveAllHandlers();
            Assert.False(e.HasHandler);
            e.AddHandler(add);
            e.Dispose();
            e.Trigger(1);
            // Dispose drops the handler added after RemoveAllHandlers, so the later trigger leaves
            // sum at 100.
            Assert.Equal(0, e.CountHandlers);
            Assert.Equal(100, sum);
            // NewEvent yields a separate event of the same generic type.
            IEvent fresh = e.NewEvent();
            Assert.IsType<Event<int>>(fresh);
            Assert.NotSame(e, fresh);
        }

        [Fact]
        public void OnceHandlerStaysWhileDisabled()
        {
            var e = new Event();
            int runs = 0;
            e.AddHandler(() => runs++, 0, true);
            e.Enabled = false;
            // A disabled trigger does not use up the once handler; only the first enabled trigger
            // runs it and removes it.
            e.Trigger();
            e.Enabled = true;
            e.Trigger();
            e.Trigger();
            Assert.Equal(1, runs);
            Assert.False(e.HasHandler);
        }

        [Fact]
        public void FiltersSkipRejectedCallsAndKeepOnceHandlersUntilTheyRun()
        {
            var e = new Event<int, int>();
            var log = new List<int>();
            // Filter takes a predicate over the event's leading arguments, as handlers do, while
            // FilterGeneral gets the EventRelated with all of them.
            e.AddHandler(a => log.Add(a)).Filter((a, b) => a > b);
            e.AddHandler((a, b) => log.Add(-a), 0, true).Filter(a => a == 5);
            e.AddHandler(() => log.Add(99)).FilterGeneral(r => r.CountArgs == 2 && r.GetArg<int>(1) == 0);
            bool open = false;
            e.AddHandler(() => log.Add(7)).Filter(() => open);
            // With (1, 2) every filter rejects: 1 > 2 fails, a is not 5, the second argument is
            // not 0, and open is false, so nothing is logged.
            e.Trigger(1, 2);
            open = true;
            // With (5, 0) all four pass, giving 5, -5, 99, 7; the once handler is then removed, so
            // the repeat logs 5, 99, 7 and three handlers remain.
            e.Trigger(5, 0);
            e.Trigger(5, 0);
            Assert.Equal(new[] { 5, -5, 99, 7, 5, 99, 7 }, log);
            Assert.Equal(3, e.CountHandlers);
        }

        [Fact]
        public void GeneralHandlerGetsEveryTriggeredArgument()
        {
            var e = new Event<int, string, bool>();
            EventRelated seen = null;
            Handler<EventRelated> general = r => seen = r;
            // A general handler takes the EventRelated, which exposes every argument by zero-based
            // index through GetArg.
            e.AddGeneralHandler(general);
            e.Trigger(7, "s", true);
            Assert.Equal(3, seen.CountArgs);
            Assert.Equal(7, seen.GetArg<int>(0));
            Assert.Equal("s", seen.GetArg<string>(1));
            Assert.True(seen.GetArg<bool>(2));

            var e0 = new Event();
            e0.AddGeneralHandler(general);
            e0.Trigger();
            Assert.Equal(0, seen.CountArgs);
            Assert.True(e0.RemoveHandler(general));
            Assert.False(e0.HasHandler);
        }

        [Fact]
        public void HandlersChangedWhileTriggering()
        {
            var e = new Event();
            var log = new List<string>();
            Handler self = null;
            Handler other = () => log.Add("other");
            self = () =>
            {
                log.Add("self");
                e.RemoveHandler(self);
            };
            e.AddHandler(self, 2);
            e.AddHandler(() =>
            {
                log.Add("remover");
                e.RemoveHandler(other);
                e.AddHandler(() => log.Add("added"), -5);
            }, 1, true);
            e.AddHandler(other, 0);
            // During this trigger self removes itself after running. The once remover drops other
            // before its turn, so other never runs, and the handler added at -5 still runs later
            // in the same pass.
            e.Trigger();
            e.Trigger();
            Assert.Equal(new[] { "self", "remover", "added", "added" }, log);
            Assert.Equal(1, e.CountHandlers);
        }
    }
}
