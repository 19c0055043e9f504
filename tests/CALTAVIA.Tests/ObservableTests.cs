/*
 * Checks which events the observable collections, values and signals raise, with which index, key,
 * old value and new value, and that ClearUpObs and Dispose silence them. A small binding class
 * records the ObsVal it is bound to and whether it was disposed. The tests use it to see how bound
 * values share changes and how bindings are released.
 */
using System.Collections.Generic;
using CALTAVIA.Event.Observable;
using Xunit;

namespace CALTAVIA.Tests
{
    public class ObservableTests
    {
        [Fact]
        public void ObsListRaisesAddedChangedAndRemoved()
        {
            var list = new ObsList<string>(new[] { "a" });
            var log = new List<string>();
            list.OnAdded.AddHandler((l, i, item) => log.Add("+" + i + item));
            list.OnItemChanged.AddHandler((l, i, old, item) => log.Add("~" + i + old + item));
            list.OnRemoved.AddHandler((l, i, item) => log.Add("-" + i + item));
            list.Add("b");
            list.Insert(0, "c");
            list[1] = "a";
            // Setting index 1 to the "a" it already holds raises nothing; "d" then raises the
            // change from a to d.
            list[1] = "d";
            list.Remove("c");
            // Index 5 is past the end of the two-item list, and the call raises nothing and throws
            // nothing.
            list.RemoveAt(5);
            list.RemoveAt(0);
            list.Add("e");
            // Clear removes from the last index down, so b, e gives -1e before -0b.
            list.Clear();
            Assert.Equal(new[] { "+1b", "+0c", "~1ad", "-0c", "-0d", "+1e", "-1e", "-0b" }, log);

            list.ClearUpObs();
            list.Add("f");
            list.OnRemoved.AddHandler((l, i, item) => log.Add("late"));
            // Dispose empties the list but runs no OnRemoved handler, not even one added after
            // ClearUpObs, so the log stays at 8.
            list.Dispose();
            Assert.Empty(list);
            Assert.Equal(8, log.Count);
        }

        [Fact]
        public void ObsDictionaryRaisesAddedChangedAndRemoved()
        {
            var dic = new ObsDictionary<string, int>();
            var log = new List<string>();
            dic.OnAdded.AddHandler((d, k, v) => log.Add("+" + k + v));
            dic.OnValueChanged.AddHandler((d, k, old, v) => log.Add("~" + k + old + v));
            dic.OnRemoved.AddHandler((d, k, v) => log.Add("-" + k + v));
            dic.Add("a", 1);
            // Setting a missing key through the indexer counts as an add, not a value change.
            dic["b"] = 2;
            dic["a"] = 3;
            Assert.True(dic.Remove("b"));
            Assert.False(dic.Remove("b"));
            dic.Clear();
            Assert.Equal(new[] { "+a1", "+b2", "~a13", "-b2", "-a3" }, log);

            dic.ClearUpObs();
            dic["c"] = 4;
            Assert.Equal(4, dic["c"]);
            dic.OnRemoved.AddHandler((d, k, v) => log.Add("late"));
            dic.Dispose();
            Assert.Equal(5, log.Count);
        }

        private class Binding : ObsValBinding<int>
        {
            public ObsVal<int> Val;
            public bool Disposed;

            public void Bind(ObsVal<int> val)
            {
                Val = val;
            }

            public void Unbind()
            {
                Val = null;
            }

            public void Dispose()
            {
                Disposed = true;
            }
        }

        [Fact]
        public void ObsValRaisesRealChangesAndSharesThemWithItsBindings()
        {
            var proto = new ObsVal<int>(1);
            var log = new List<string>();
            proto.OnChanged.AddHandler((v, old, now) => log.Add(old + ">" + now));
            // Setting the value it already has raises no OnChanged, so the log starts at 1>5.
            proto.Value = 1;
            var b1 = new Binding();
            var b2 = new Binding();
            proto.AddBinding(b1);
            b1.Val.AddBinding(b2);
            int seen = 0;
            b2.Val.OnChanged.AddHandler((v, old, now) => seen = now);
            // A change made through the ObsVal given to b1 shows in proto, in b2's ObsVal and in
            // its handler.
            b1.Val.Value = 5;
            Assert.Equal(5, (int)proto);
            Assert.Equal(5, b2.Val.Value);
            Assert.Equal(5, seen);
            proto.Value = 6;
            Assert.Equal(6, b1.Val.Value);
            Assert.Equal(new[] { "1>5", "5>6" }, log);

            proto.ClearUpObs();
            Assert.Null(b1.Val);
            // ClearUpObs unbinds b1 and disposes both bindings, including b2, which was added
            // through b1's ObsVal; proto's handler is gone too.
            Assert.True(b1.Disposed && b2.Disposed);
            proto.Value = 7;
            Assert.Equal(2, log.Count);

            var other = new ObsVal<int>(0);
            var b3 = new Binding();
            other.AddBinding(b3);
            other.Dispose();
            Assert.Null(b3.Val);
            Assert.True(b3.Disposed);

            Assert.Equal("7", proto.ToString());
            Assert.Equal("", new ObsVal<string>(null).ToString());
        }

        [Fact]
        public void ObsSignalRaisesTheSignalAndTheValue()
        {
            var signal = new ObsSignal<string>();
            ObsSignal<string> from = null;
            string got = null;
            signal.OnTrigger.AddHandler((s, v) =>
            {
                from = s;
                got = v;
            });
            signal.Trigger("go");
            Assert.Same(signal, from);
            Assert.Equal("go", got);
        }
    }
}
