using System;
using System.Collections.Generic;
using Xunit;

namespace BrivaTia.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void LinqExtFindsTheFirstExtremeAndRefusesBadInput()
        {
            // Lengths tie in pairs, so the expected results show that the first element with the
            // extreme key wins, not a later one.
            var items = new[] { "bb", "a", "cc", "d" };
            Assert.Equal("a", items.Minimum(s => s.Length));
            Assert.Equal("bb", items.Maximum(s => s.Length));
            // An empty source throws ArgumentException, while a null source (below) throws
            // ArgumentNullException.
            Assert.Throws<ArgumentException>(() => new string[0].Minimum(s => s.Length));
            Assert.Throws<ArgumentNullException>(() => ((string[])null).Maximum(s => s.Length));

            // Only as many elements as the first sequence holds are compared, so a longer second
            // sequence still matches.
            Assert.True(new[] { 1, 2 }.AlmostEquals(new[] { 1, 2, 3 }, i => i));
            Assert.False(new[] { 1, 2 }.AlmostEquals(new[] { 1, 5 }, i => i));
            // A second sequence shorter than the first throws instead of returning false.
            Assert.Throws<ArgumentException>(() => new[] { 1, 2 }.AlmostEquals(new[] { 1 }, i => i));
        }

        [Fact]
        public void WeakValueDictionaryKeepsTheLatestLiveValue()
        {
            var dictionary = new WeakValueDictionary<string, object>();
            var first = new object();
            var second = new object();
            dictionary.Add("k", first);
            // Adding under an existing key replaces the value rather than throwing.
            dictionary.Add("k", second);
            Assert.True(dictionary.TryGet("k", out var found));
            Assert.Same(second, found);
            Assert.False(dictionary.TryGet("missing", out found));
            // On a miss the out value is set to null.
            Assert.Null(found);
            dictionary.Clear();
            Assert.False(dictionary.TryGet("k", out found));
            // Both values stay reachable to here, so a collection cannot empty the weak entries
            // and make the earlier lookups fail.
            GC.KeepAlive(first);
            GC.KeepAlive(second);
        }

        [Fact]
        public void ParadigmTupleIsAValueKey()
        {
            var map = new Dictionary<ParadigmTuple<string, int>, string>();
            map[new ParadigmTuple<string, int>("box", 2)] = "x";
            Assert.Equal("x", map[new ParadigmTuple<string, int>("box", 2)]);
            Assert.False(map.ContainsKey(new ParadigmTuple<string, int>("box", 3)));
            // Null components compare equal, so null-holding tuples work as keys.
            Assert.True(new ParadigmTuple<string, string>(null, null).Equals(new ParadigmTuple<string, string>(null, null)));
        }

        [Fact]
        public void ActionMapFallsBackToItsDefault()
        {
            var calls = new List<string>();
            var map = new ActionMap(() => calls.Add("default"));
            map["go"] = () => calls.Add("go");
            map.GetAction("go")();
            map.GetAction("unknown")();
            // Without a default, an unknown name still yields a callable action that records
            // nothing, so only two calls are expected.
            new ActionMap().GetAction("unknown")();
            Assert.Equal(new[] { "go", "default" }, calls);
        }

        [Fact]
        public void SwitchAssignParsesNamesAndListsTheOptionsOnError()
        {
            // The lowercase name parses, so matching ignores case.
            Assert.Equal(DayOfWeek.Monday, SwitchExtenstions.SwitchAssignFrom<DayOfWeek>("monday"));
            var error = Assert.Throws<ArgumentException>(() => SwitchExtenstions.SwitchAssignFrom<DayOfWeek>("someday"));
            Assert.Contains("'someday' is not a valid option", error.Message);
            // The options are listed in declaration order, joined by commas without spaces.
            Assert.Contains("Sunday,Monday,Tuesday", error.Message);
        }

        [Fact]
        public void SafeCallsHandTheExceptionToTheHandler()
        {
            Exception caught = null;
            Action<int> fails = i => throw new InvalidOperationException("boom");
            fails.UseActionSafe(1, e => caught = e);
            Assert.Equal("boom", caught.Message);
            Func<int, int> failsToo = i => throw new InvalidOperationException("again");
            // A failing func returns default(int), which is 0, after the handler has run.
            Assert.Equal(0, failsToo.UseFuncSafe(1, e => caught = e));
            Assert.Equal("again", caught.Message);
            ((Action<int>)null).UseAction(1);
        }

        [Fact]
        public void PollUntilRunsExactlyOneCallback()
        {
            var outcome = new List<string>();
            int polls = 0;
            // The condition first holds on the third poll, and the 1 ms interval keeps this well
            // within the 5 s timeout.
            PollUntil.WaitFor(() => ++polls >= 3, TimeSpan.FromSeconds(5), () => outcome.Add("success"), () => outcome.Add("timeout"), null, TimeSpan.FromMilliseconds(1));
            PollUntil.WaitFor(() => false, TimeSpan.FromMilliseconds(30), () => outcome.Add("success"), () => outcome.Add("timeout"));
            // Each callback has already run when WaitFor returns, and each wait runs only one of
            // the two.
            Assert.Equal(new[] { "success", "timeout" }, outcome);
        }
    }
}
