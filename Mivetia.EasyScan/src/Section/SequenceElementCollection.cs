/*
 * Keyed collection of SequenceElement entries for the configuration system. As a BasicMap with
 * element name "sequence", each entry appears directly as a sequence tag, with no add, remove or
 * clear tags. Entries are found and removed by their name attribute.
 */
using System.Configuration;

namespace Mivetia.EasyScan.Section
{
	internal class SequenceElementCollection : ConfigurationElementCollection
	{
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override string ElementName
        {
            get { return "sequence"; }
        }

        /// <summary>
        /// A fresh empty collection is returned on every call, because the collection itself
        /// carries no attributes.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return new ConfigurationPropertyCollection();
            }
        }


        public new SequenceElement this[string name]
        {
            get { return (SequenceElement)BaseGet(name); }
        }

        public SequenceElement this[int index]
        {
            get
            {
                return (SequenceElement)BaseGet(index);
            }

            // Replaces the entry at the index: any existing entry there is removed first, then the
            // new one is inserted at the same position.
            set
            {
                if (BaseGet(index) != null)
                    BaseRemoveAt(index);

                BaseAdd(index, value);
            }
        }

        public void Add(SequenceElement item)
        {
            base.BaseAdd(item);
        }

        public void Remove(SequenceElement item)
        {
            BaseRemove(GetElementKey(item));
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        public void Clear()
        {
            BaseClear();
        }


        protected override ConfigurationElement CreateNewElement()
        {
            return new SequenceElement();
        }

        /// <summary>
        /// The key is Name, so two entries with the same name map to the same key. A null element
        /// has a null key.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            if (element != null)
            {
                return ((SequenceElement)element).Name;
            }
            return null;
        }
	}
}
