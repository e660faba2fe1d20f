// Stand-in for fgCSVReader: reads CSV text row by row (comma separated; a quoted field may hold
// commas, line breaks and doubled quotes) and hands each non-blank row's fields to the callback.
using System.Collections.Generic;
using System.Text;

public static class fgCSVReader
{
    public delegate void ReadLineDelegate(int line_index, List<string> line);

    public static void LoadFromString(string file_contents, ReadLineDelegate line_reader)
    {
        var fields = new List<string>();
        var field = new StringBuilder();
        bool quoted = false, rowHasText = false;
        int index = 0;
        string text = file_contents ?? "";

        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"') field.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                else quoted = false;
            }
            else if (c == '"') { quoted = true; rowHasText = true; }
            else if (c == ',') { fields.Add(field.ToString()); field.Clear(); rowHasText = true; }
            else if (c == '\r' || c == '\n')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                EndRow();
            }
            else { field.Append(c); if (!char.IsWhiteSpace(c)) rowHasText = true; }
        }
        EndRow();

        void EndRow()
        {
            fields.Add(field.ToString());
            field.Clear();
            if (rowHasText) line_reader(index++, new List<string>(fields));
            fields.Clear();
            rowHasText = false;
        }
    }
}
