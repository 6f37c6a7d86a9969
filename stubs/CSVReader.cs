// Stand-in for the CSVReader class (Com.StellmanGreene.CSVReader): reads comma-separated rows, cells
// in double quotes may hold commas, line breaks and doubled quotes; rows end with LF or CRLF.
using System.Collections.Generic;
using System.Text;

namespace Com.StellmanGreene.CSVReader
{
	public class CSVReader
	{
		readonly string text;
		int position;

		public CSVReader(string text)
		{
			this.text = text ?? string.Empty;
		}

		// The next row's cells, each a string (an empty cell is string.Empty), or null after the last row.
		public List<object> ReadRow()
		{
			if (position >= text.Length) {
				return null;
			}
			List<object> row = new List<object>();
			StringBuilder cell = new StringBuilder();
			bool quoted = false;
			while (position < text.Length) {
				char c = text[position++];
				if (quoted) {
					if (c != '"') {
						cell.Append(c);
					}
					else if (position < text.Length && text[position] == '"') {
						cell.Append('"');
						position++;
					}
					else {
						quoted = false;
					}
				}
				else if (c == '"') {
					quoted = true;
				}
				else if (c == ',') {
					row.Add(Cell(cell));
				}
				else if (c == '\n') {
					break;
				}
				else if (c != '\r' || position < text.Length && text[position] != '\n') {
					cell.Append(c);
				}
			}
			row.Add(Cell(cell));
			return row;
		}

		static string Cell(StringBuilder cell)
		{
			string value = cell.Length == 0 ? string.Empty : cell.ToString();
			cell.Length = 0;
			return value;
		}
	}
}
