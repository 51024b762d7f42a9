/*
 * Splits text into rows of tab-separated cells. GetColIndex finds a column by its name in row 0,
 * and TryRead converts one cell through TryParse. Deserialize writes the header lines and then one
 * line per item, using ToString, with no trailing newline.
 */
using System.Collections.Generic;
using System.Text;

namespace EvtaRen
{
    /// <summary>
    /// 制表符分隔的表：第 0 行列名，第 1 行类型，之后是数据
    /// </summary>
    public class Table
    {
        public int mRowHeight;
        private readonly List<string[]> m_rows = new List<string[]>();

        public Table(string text)
        {
            var lines = text.Split('\n');
            for (int i = 0; i < lines.Length; ++i)
            {
                var line = lines[i].TrimEnd('\r');
                //末尾的空行不算
                if (i == lines.Length - 1 && line.Length == 0)
                    break;
                m_rows.Add(line.Split('\t'));
            }
            mRowHeight = m_rows.Count;
        }

        public int GetColIndex(string name)
        {
            if (m_rows.Count == 0)
                return -1;
            // Gives -1 when no header cell matches.
            return System.Array.IndexOf(m_rows[0], name);
        }

        public bool TryRead<T>(int row, int col, out T value)
        {
            value = default(T);
            // Out-of-range cells give false and the default value instead of throwing.
            if (row < 0 || row >= m_rows.Count || col < 0 || col >= m_rows[row].Length)
                return false;
            return m_rows[row][col].TryParse(out value);
        }

        //表头之后每项一行
        public static string Deserialize<T>(List<T> list, string[] headerLines)
        {
            var sb = new StringBuilder();
            sb.Append(string.Join("\n", headerLines));
            for (int i = 0; i < list.Count; ++i)
            {
                sb.Append('\n').Append(list[i].ToString());
            }
            return sb.ToString();
        }
    }
}
