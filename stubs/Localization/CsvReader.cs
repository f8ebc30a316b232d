// Replacement for the Simple Localization asset's sheet reading (namespace Assets.SimpleLocalization, which the scripts import): a CSV parser.
using System.Collections.Generic;
using System.Text;

namespace Assets.SimpleLocalization
{
    /// <summary>Splits CSV text into rows of fields: quoted fields may hold commas, line breaks and doubled quotes.</summary>
    public static class CsvReader
    {
        public static List<List<string>> Parse(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch == '"')
                    {
                        if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                        else quoted = false;
                    }
                    else field.Append(ch);
                    continue;
                }
                switch (ch)
                {
                    case '"': quoted = true; any = true; break;
                    case ',': row.Add(field.ToString()); field.Clear(); any = true; break;
                    case '\r': break;
                    case '\n': EndRow(); break;
                    default: field.Append(ch); any = true; break;
                }
            }
            EndRow();
            return rows;

            void EndRow()
            {
                if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
                row = new List<string>();
                field.Clear();
                any = false;
            }
        }
    }
}
