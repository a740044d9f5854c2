using System.Globalization;

namespace BrivaTia
{
    /// <summary>
    /// One limit the library sets on the current layout, with the value the layout has now. An
    /// upper limit (Kind Max) is kept while the value stays at or below it, a lower one (Kind
    /// Zero) while it stays at or above it.
    /// </summary>
    internal class LimitSample : ISample
    {
        private readonly Range2 kind;
        private readonly double limit;
        private readonly double observed;
        private readonly bool isDefined;
        private readonly string label;

        internal LimitSample(string label, bool isUpperLimit, double limit, bool isDefined, double observed)
        {
            this.label = label;
            this.kind = isUpperLimit ? Range2.Max : Range2.Zero;
            this.limit = limit;
            this.isDefined = isDefined;
            this.observed = observed;
        }

        public Range2 Kind
        {
            get { return this.kind; }
        }

        public double Value
        {
            get { return this.limit; }
        }

        /// <summary>
        /// True when the library defines the limit, false when it is the library default.
        /// </summary>
        public bool IsValid
        {
            get { return this.isDefined; }
        }

        public string Unit
        {
            get { return "boxes"; }
        }

        public string Label
        {
            get { return this.label; }
        }

        /// <summary>
        /// Limits of the layout do not depend on time.
        /// </summary>
        public double Time
        {
            get { return 0.0; }
        }

        public bool Check(double value)
        {
            return this.kind == Range2.Max ? value <= this.limit : value >= this.limit;
        }

        public string Describe()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1} {2}, the {3} is {4} {2}.", this.label, this.observed, this.Unit, this.kind == Range2.Max ? "maximum" : "minimum", this.limit);
        }
    }
}
