/*
 * Configuration element with two attributes: a key attribute name, defaulting to empty, and a
 * required UInt64 attribute sequence, defaulting to 1. Both are declared once in the static
 * constructor and exposed through Properties.
 */
using System;
using System.Configuration;

namespace Mivetia.EasyScan.Section
{
	internal class SequenceElement : ConfigurationElement
    {
        #region Properties Configuration

        private static readonly ConfigurationPropertyCollection _properties;
        private static readonly ConfigurationProperty _name;
        private static readonly ConfigurationProperty _sequence;

        #endregion

        #region Contructor

        static SequenceElement()
        {
            // IsKey makes name the identity by which SequenceElementCollection finds, replaces and
            // removes elements.
            _name = new ConfigurationProperty("name", typeof(String), String.Empty, ConfigurationPropertyOptions.IsKey);

            _sequence = new ConfigurationProperty("sequence", typeof(UInt64), 1UL, ConfigurationPropertyOptions.IsRequired);

            _properties = new ConfigurationPropertyCollection();

            _properties.Add(_name);
            _properties.Add(_sequence);
        }


        #endregion

        #region Properties
        public String Name
        {
            get { return (String)this["name"];}
            set { this["name"] = value; }
        }

        public UInt64 Sequence
        {
            get { return (UInt64)this["sequence"];}
            set { this["sequence"] = value; }
        }
        /// <summary>
        /// Returning the prebuilt collection limits the element to these two attributes, so the
        /// configuration system rejects any other attribute.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get { return _properties; }
        }

        #endregion
	}
}
