/*
 * Checks the named counters: each name starts at 1 and counts up on its own. A type's full name
 * uses the same counter as the type itself. The counters are kept in the given configuration file,
 * so a new manager on that file carries on from where the last one stopped.
 */
using System.IO;
using Mivetia.EasyScan;
using Mivetia.EasyScan.Data;
using Mivetia.EasyScan.Section;
using Xunit;

namespace EasyScan.Tests
{
    public class SequenceManagerTests : ProfileTest
    {
        [Fact]
        public void SequencesStartAtOneCountOnAndContinueAfterReopening()
        {
            var file = Path.Combine(ProfilePath, "EasyScan.exe.config");
            // A configuration file with no sections, so every sequence starts from nothing.
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n</configuration>\n");
            var sequences = new SequenceManager(file);

            Assert.Equal(1UL, sequences.GetNextValue("1001"));
            Assert.Equal(2UL, sequences.GetNextValue("1001"));
            Assert.Equal(1UL, sequences.GetNextValue("1002"));
            Assert.Equal(1UL, sequences.GetNextValue(typeof(Job)));
            // The same counter as typeof(Job) on the line above, so this call returns 2.
            Assert.Equal(2UL, sequences.GetNextValue("Mivetia.EasyScan.Job"));

            // A new manager on the same file continues at 3, so each value was written to the
            // file.
            Assert.Equal(3UL, new SequenceManager(file).GetNextValue("1001"));
        }

        [Fact]
        public void ASequenceIsRemovedFromItsCollection()
        {
            var sequences = new SequenceElementCollection();
            var first = new SequenceElement { Name = "1001" };
            sequences.Add(first);
            sequences.Add(new SequenceElement { Name = "1002" });

            // Removes by element; the other name stays reachable.
            sequences.Remove(first);

            Assert.Null(sequences["1001"]);
            Assert.NotNull(sequences["1002"]);
        }
    }
}
