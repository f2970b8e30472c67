/*
 * Configuration section whose only content is a required default collection of sequence elements.
 * The string indexer looks up an element by name through Sequences.
 */
using System;
using System.Configuration;

namespace Mivetia.EasyScan.Section
{
    internal class SequenceSection : ConfigurationSection
    {
        #region Properties Configuration

        private static readonly ConfigurationPropertyCollection _properties;
        private static readonly ConfigurationProperty _sequences;

        #endregion

        #region Contructor

        static SequenceSection()
        {
            // An empty name together with IsDefaultCollection means the collection has no wrapping
            // tag of its own; its elements sit directly inside the section tag.
            _sequences = new ConfigurationProperty(
                String.Empty,
                typeof(SequenceElementCollection),
                null,
                ConfigurationPropertyOptions.IsDefaultCollection | ConfigurationPropertyOptions.IsRequired);

            _properties = new ConfigurationPropertyCollection();

            _properties.Add(_sequences);
        }


        #endregion

        #region Properties
        public SequenceElementCollection Sequences
        {
            get { return (SequenceElementCollection)base[_sequences]; }
        }


        /// <summary>
        /// Returns null when no element has that name, because BaseGet finds nothing for an unknown
        /// key.
        /// </summary>
        public SequenceElement this[string name]
        {
            get { return Sequences[name]; }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get { return _properties; }
        }

        #endregion

    }
}
