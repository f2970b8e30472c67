using System;
using System.Configuration;
using Mivetia.EasyScan.Section;
using log4net;

namespace Mivetia.EasyScan.Data
{
    /// <summary>
    /// Named sequences kept in the "sequences" section of a configuration file. Each element holds
    /// the value the next call returns: a new sequence starts at the element's default of 1, and
    /// each call returns the value and saves it + 1, so another manager on the same file continues.
    /// </summary>
    public class SequenceManager : ISequenceManager
    {
        #region Attributes
        private static readonly ILog log = LogManager.GetLogger(typeof(SequenceManager));

        private const string SectionName = "sequences";

        // One lock for every manager, so two managers on the same file never save at once.
        private static readonly object sync = new object();

        private readonly string _configurationFile;
        #endregion

        #region Constructor
        public SequenceManager(string configurationFile)
        {
            _configurationFile = configurationFile;
        }
        #endregion

        #region ISequenceManager members

        public ulong GetNextValue(string key)
        {
            lock (sync)
            {
                // The file is opened again on each call, so values saved by another manager are
                // seen.
                var map = new ExeConfigurationFileMap { ExeConfigFilename = _configurationFile };
                var configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);

                var section = configuration.GetSection(SectionName) as SequenceSection;
                if (section == null)
                {
                    section = new SequenceSection();
                    configuration.Sections.Add(SectionName, section);
                }

                var element = section[key];
                if (element == null)
                {
                    element = new SequenceElement { Name = key };
                    section.Sequences.Add(element);
                }

                var value = element.Sequence;
                element.Sequence = value + 1;

                configuration.Save(ConfigurationSaveMode.Modified);

                log.DebugFormat("Sequence {0} gave {1}", key, value);

                return value;
            }
        }

        public ulong GetNextValue(Type type)
        {
            return GetNextValue(type.FullName);
        }

        #endregion
    }
}
