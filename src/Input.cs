namespace BrivaTia
{
    using System.Collections.Generic;

    /// <summary>
    /// One input configuration of a box type as the host sees it: Short is its key, Title its
    /// label, and each input becomes a token naming the sections it feeds and the filters its
    /// filter group offers.
    /// </summary>
    public class Input : ILabelSet
    {
        private readonly string shortName;
        private readonly string title;
        private readonly List<ISection> tokens = new List<ISection>();

        /// <summary>
        /// Builds one token per configuration item, in item order. Token i belongs to
        /// configuration.Items[i] and is titled "Input #" followed by i + 1, so the first is "Input
        /// #1".
        /// </summary>
        internal Input(SpeakerItem speaker, InputConfiguration configuration, Box box)
        {
            this.shortName = configuration.Name;
            this.title = configuration.Name4;
            for (int index = 0; index < configuration.Items.Count; index++)
            {
                InputItem input = configuration.Items[index];
                List<string> names = new List<string>();
                List<int> indexes = new List<int>();
                string group = "";
                for (int section = 0; section < box.Sections.Count; section++)
                {
                    string linkedGroup;
                    if (input.TryGetLink(box.Sections[section].Name, out linkedGroup))
                    {
                        names.Add(box.Sections[section].Name);
                        indexes.Add(section);
                        // Only the group of the first linked section is kept. Later sections
                        // linked to another group still add their names and indexes, but not that
                        // group's filters.
                        if (group == "")
                        {
                            group = linkedGroup;
                        }
                    }
                }
                // An input fed through a filter group offers that group's filters; an external
                // input offers none and is not shown.
                Dictionary<string, IItem> items = new Dictionary<string, IItem>();
                // An empty group skips the lookup. A group name not found also leaves groupIndex
                // negative, so that token is hidden and offers no filters.
                int groupIndex = group == "" ? -1 : speaker.Set.ClusterSetups.IndexOf(group);
                if (groupIndex >= 0)
                {
                    ConfigEntry filterGroup = speaker.Set.ClusterSetups[groupIndex];
                    for (int option = 0; option < filterGroup.Options.Count; option++)
                    {
                        string key = filterGroup.Options[option].Name;
                        // Dictionary.Add throws on a repeated key, so options sharing a name yield
                        // a single filter.
                        if (!items.ContainsKey(key))
                        {
                            items.Add(key, new Filter(key));
                        }
                    }
                }
                // Visibility follows whether a filter group was found, not whether any section is
                // linked.
                this.tokens.Add(new Token("Input #" + (index + 1).ToString(), items, indexes.ToArray(), groupIndex >= 0, names.ToArray()));
            }
        }

        public string Short => this.shortName;

        public string Title => this.title;

        public IEnumerable<ISection> Tokens => this.tokens;

        private class Token : ISection
        {
            private readonly string title;
            private readonly Dictionary<string, IItem> items;
            private readonly int[] indexes;
            private readonly bool visible;
            private readonly string[] names;

            internal Token(string title, Dictionary<string, IItem> items, int[] indexes, bool visible, string[] names)
            {
                this.title = title;
                this.items = items;
                this.indexes = indexes;
                this.visible = visible;
                this.names = names;
            }

            public Dictionary<string, IItem> Items => this.items;

            public string Title => this.title;

            public int[] Indexes => this.indexes;

            public bool Visible => this.visible;

            public string[] Names => this.names;
        }

        private class Filter : IItem
        {
            private readonly string key;

            internal Filter(string key)
            {
                this.key = key;
            }

            public string Key => this.key;

            public string Text => this.key;
        }
    }
}
