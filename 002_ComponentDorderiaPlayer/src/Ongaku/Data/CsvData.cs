/*
 * Holds a table of string cells as a list of lines and converts it to and from comma-separated
 * text. FromCsv clears the table, splits the text with CsvHelper and then calls the AfterLoad hook
 * so subclasses can rebuild their derived views; ToCsv calls BeforeSave first. Each method that
 * edits the table raises Changed with a short name for the edit, except while Refresh has set
 * ignoreChanges. Line and column arguments are list indices and are not range-checked, so an
 * out-of-range index throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Ongaku.Data
{
    public class CsvData
    {
        #region Private Fields

        /// <summary>
        /// Set only while Refresh round-trips the table, so the rebuild raises no Changed events.
        /// </summary>
        private bool ignoreChanges;

        private readonly List<List<string>> lines = new List<List<string>>();

        #endregion


        #region Events

        public event Action<string> Changed;

        #endregion


        #region Public Properties

        public int LineCount => this.lines.Count;

        #endregion


        #region Public Methods

        public void AddCell(int line,
                            string value)
        {
            this.lines[line].Add(value);
            this.OnChanged("cell.add");
        }

        /// <summary>
        /// The given list itself is stored, so later edits to it change the table without raising
        /// Changed.
        /// </summary>
        public void AddLine(List<string> values)
        {
            this.lines.Add(values);
            this.OnChanged("line.add");
        }

        /// <summary>
        /// AfterLoad also runs here so that subclasses empty their derived data.
        /// </summary>
        public void Clear()
        {
            this.lines.Clear();
            this.OnChanged("lines.clear");
            this.AfterLoad();
        }

        public int ColumnCount(int line)
            => this.lines[line].Count;

        public void FromCsv(string csv)
        {
            // Clearing raises "lines.clear" and runs AfterLoad before any parsing; null or blank
            // input returns right after that, without raising "load.csv".
            this.Clear();

            if(csv == null)
            {
                return;
            }

            // Trailing whitespace and newlines are removed so the text does not end in an extra
            // empty line.
            csv = csv.TrimEnd();

            if(string.IsNullOrEmpty(csv))
            {
                return;
            }

            try
            {
                string[] lines = CsvHelper.GetLines(csv);

                foreach(string line in lines)
                {
                    List<string> vals = new List<string>();
                    // The list is added before the blank check, so blank lines stay as empty lines
                    // and later line indexes stay aligned.
                    this.lines.Add(vals);

                    string current = line.Trim();

                    // Empty Lines

                    if(string.IsNullOrEmpty(current))
                    {
                        continue;
                    }

                    string[] columns = CsvHelper.GetColumns(current);

                    foreach(string column in columns)
                    {
                        vals.Add(column ?? string.Empty);
                    }
                }
            }
            catch(Exception e)
            {
                // On any parse error the partial table is dropped, and the method still raises
                // "load.csv" and runs AfterLoad on the empty table.
                this.Clear();
                Debug.LogError("Error loading csv file: " + e.Message);
            }

            this.OnChanged("load.csv");
            this.AfterLoad();
        }

        public string GetCell(int line,
                              int column)
            => this.lines[line][column];

        public IEnumerable<string> GetLine(int index)
            => this.lines[index];

        public void InsertCell(int line,
                               int column,
                               string value)
        {
            this.lines[line].Insert(column,
                                    value);
            this.OnChanged("cell.insert");
        }

        /// <summary>
        /// Round-trips the table through its text form, which runs BeforeSave and AfterLoad and
        /// splits apart any cell holding a delimiter; a cell "a;b" comes back as two cells.
        /// </summary>
        public void Refresh()
        {
            this.ignoreChanges = true;
            this.FromCsv(this.ToCsv());
            this.ignoreChanges = false;
        }

        public void RemoveCell(int line,
                               int column)
        {
            this.lines[line].RemoveAt(column);
            this.OnChanged("cell.remove");
        }

        public void RemoveLine(int line)
        {
            this.lines.RemoveAt(line);
            this.OnChanged("line.remove");
        }

        public void SetCell(int line,
                            int column,
                            string value)
        {
            this.lines[line][column] = value;
            this.OnChanged("cell.set");
        }

        public string ToCsv()
        {
            this.BeforeSave();

            StringBuilder sb = new StringBuilder();

            foreach(List<string> line in this.lines)
            {
                // Cells are joined with commas and no quoting, and every line ends with a newline,
                // including the last.
                string current = string.Join(",",
                                             line.ToArray());
                sb.Append(current + '\n');
            }

            return sb.ToString();
        }

        #endregion


        #region Protected Properties

        protected IEnumerable<List<string>> Lines => this.lines;

        #endregion


        #region Protected Methods

        protected virtual void AfterLoad()
        {
        }

        protected virtual void BeforeSave()
        {
        }

        #endregion


        #region Private Methods

        private void OnChanged(string name)
        {
            if(this.ignoreChanges)
            {
                return;
            }

            this.Changed?.Invoke(name);
        }

        #endregion
    }
}
