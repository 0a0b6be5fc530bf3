/*
 * Splits CSV text into lines and columns, treats tab, semicolon and vertical bar the same as a
 * comma, and treats CR, LF or CRLF as a line break.
 */
namespace Ongaku.Data
{
    public static class CsvHelper
    {
        #region Public Methods

        public static string[] GetColumns(string line)
        {
            line = line.Replace('\t',
                                ',');
            line = line.Replace(';',
                                ',');
            line = line.Replace('|',
                                ',');
            // No quoting is recognized, so a delimiter inside a value always splits it.
            string[] columns = line.Split(',');

            return columns;
        }

        public static string[] GetLines(string csv)
        {
            csv = csv.Replace("\r\n",
                              "\n");
            csv = csv.Replace("\r",
                              "\n");
            string[] lines = csv.Split('\n');

            return lines;
        }

        #endregion
    }
}
