/*
 * Reads and writes semicolon-separated text files at one fixed path, and creates the file's
 * directory at construction. A header line can be given up front or picked up from the file by the
 * first ReadCsv that expects one. WriteCsv and AppendCsv then write that header ahead of the data.
 * Fields are joined and split on ';' with no quoting, so values must not contain ';'.
 */
namespace Mivetia.EasyScan.Data.Serialize
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using log4net;
    using System.Collections.Generic;
    using Mivetia.EasyScan.Exceptions;

    /// <summary>
    /// Handler to a Csv File
    /// </summary>
    public sealed class CsvHelper
    {
        private const char Separator = ';';

        private string _filePath;

        private string _headerRow;

        /// <summary>
        /// Private, so every instance has a path and its directory has been ensured.
        /// </summary>
        private CsvHelper() { }

        public CsvHelper(string filePath)
        {
            _filePath = filePath;

            CreateDirectories();
        }

        public CsvHelper(string filePath, string[] headerRow)
        {
            _filePath = filePath;

            _headerRow = ToCsvString(headerRow);

            CreateDirectories();
        }


        /// <summary>
        /// Reads the Csv and returns its rows split into columns, or an empty list if there is no csv file
        /// </summary>
        /// <exception cref="System.IO.IOException">If the desired path doesn't exists or is not accessible</exception>
        public IEnumerable<string[]> ReadCsv(bool hasHeaderRow = true)
        {
            if (File.Exists(_filePath))
            {
                var lines = File.ReadAllLines(_filePath);
                
                // Splitting is deferred: it runs each time the result is enumerated, over lines
                // already read into memory. With a header, the first line "Id;Name" is skipped and
                // a line "7;Box" yields ["7","Box"].
                var dataLines = lines.Skip(hasHeaderRow? 1:0).Select(a => a.Split(Separator));

                //If the header isn't explicitly defined, loads it from the file
                if (hasHeaderRow && String.IsNullOrWhiteSpace(_headerRow))
                {
                    // A header given to the constructor takes precedence over the file's first
                    // line.
                    _headerRow = lines.FirstOrDefault();
                }

                return dataLines;
            }

            return new List<string[]>();
        }

        public void WriteCsv(IEnumerable<string[]> content)
        {
            var lines = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(_headerRow))
            {
                lines.AppendLine(_headerRow);
            }

            foreach (var row in content)
            {
                lines.AppendLine(ToCsvString(row));
            }

            // Replaces the whole file: the header first when one is known, then one line per row.
            File.WriteAllText(_filePath, lines.ToString());
        }

        public void AppendCsv(string[] content)
        {
            var lines = new StringBuilder();

            // The header goes only into a file that does not exist yet, so repeated appends do not
            // repeat it.
            if (!File.Exists(_filePath) && !string.IsNullOrWhiteSpace(_headerRow))
            {
                lines.AppendLine(_headerRow);
            }

            lines.AppendLine(ToCsvString(content));

            File.AppendAllText(_filePath, lines.ToString());
        }

        public bool FileExists()
        {
            return File.Exists(_filePath);
        }

        private string ToCsvString(string[] items)
        {
            return string.Join(Separator.ToString(), items);
        }

        private void CreateDirectories()
        {
            var dir = Path.GetDirectoryName(_filePath);

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }
    }
}
