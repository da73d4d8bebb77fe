using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One game data table from a tab-separated text: the first row holds the column names, every
/// further row is one record. Rows are indexed from 0 (the first row under the header). Empty
/// lines are skipped. Cells are trimmed; an empty cell counts as no value.
/// </summary>
public class InfoDoc
{
    private string name;
    private Dictionary<string, int> columnIndices;
    private List<string[]> rows;

    public InfoDoc(string docName, string text)
    {
        name = docName;
        columnIndices = new Dictionary<string, int>();
        rows = new List<string[]>();
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        string[] lines = text.Split('\n');
        bool headerRead = false;
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].TrimEnd('\r');
            if (line.Trim().Length == 0)
            {
                continue;
            }
            string[] cells = line.Split('\t');
            for (int c = 0; c < cells.Length; c++)
            {
                cells[c] = cells[c].Trim();
            }
            if (!headerRead)
            {
                // A repeated column name keeps its first position.
                for (int c = 0; c < cells.Length; c++)
                {
                    if (cells[c].Length > 0 && !columnIndices.ContainsKey(cells[c]))
                    {
                        columnIndices[cells[c]] = c;
                    }
                }
                headerRead = true;
            }
            else
            {
                rows.Add(cells);
            }
        }
    }

    public int GetRowCount()
    {
        return rows.Count;
    }

    /// <summary>
    /// The cell's text, or null when the row or column does not exist or the cell is empty.
    /// </summary>
    public string GetCellString(int row, string column)
    {
        if (row < 0 || row >= rows.Count || column == null)
        {
            return null;
        }
        int columnIndex;
        if (!columnIndices.TryGetValue(column, out columnIndex))
        {
            return null;
        }
        string[] cells = rows[row];
        // A row shorter than the header leaves its last cells empty.
        if (columnIndex >= cells.Length || cells[columnIndex].Length == 0)
        {
            return null;
        }
        return cells[columnIndex];
    }

    /// <summary>
    /// Reads one cell as T: string, int, long, float, double, bool or an enum (by member name).
    /// Numbers use the invariant culture. A missing, empty or unreadable cell gives false and
    /// value = default(T). logWarning says whether that case is worth a warning: callers pass
    /// false for cells that may be left empty on purpose (e.g. ItemID on rows with no item).
    /// </summary>
    public bool TryGetCell<T>(int row, string column, out T value, bool logWarning = true)
    {
        value = default(T);
        string text = GetCellString(row, column);
        if (text == null)
        {
            if (logWarning)
            {
                Debug.LogWarning("InfoDoc " + name + ": no value in row " + row + ", column " + column);
            }
            return false;
        }

        object parsed;
        if (!TryParse(text, typeof(T), out parsed))
        {
            if (logWarning)
            {
                Debug.LogWarning("InfoDoc " + name + ": can't read \"" + text + "\" as " + typeof(T).Name + " in row " + row + ", column " + column);
            }
            return false;
        }
        value = (T)parsed;
        return true;
    }

    private static bool TryParse(string text, Type type, out object parsed)
    {
        parsed = null;
        CultureInfo culture = CultureInfo.InvariantCulture;
        if (type == typeof(string))
        {
            parsed = text;
            return true;
        }
        if (type == typeof(int))
        {
            int result;
            if (int.TryParse(text, NumberStyles.Integer, culture, out result))
            {
                parsed = result;
                return true;
            }
            return false;
        }
        if (type == typeof(long))
        {
            long result;
            if (long.TryParse(text, NumberStyles.Integer, culture, out result))
            {
                parsed = result;
                return true;
            }
            return false;
        }
        if (type == typeof(float))
        {
            float result;
            if (float.TryParse(text, NumberStyles.Float, culture, out result))
            {
                parsed = result;
                return true;
            }
            return false;
        }
        if (type == typeof(double))
        {
            double result;
            if (double.TryParse(text, NumberStyles.Float, culture, out result))
            {
                parsed = result;
                return true;
            }
            return false;
        }
        if (type == typeof(bool))
        {
            bool result;
            if (bool.TryParse(text, out result))
            {
                parsed = result;
                return true;
            }
            // Spreadsheets often write flags as 1 and 0.
            if (text == "1" || text == "0")
            {
                parsed = text == "1";
                return true;
            }
            return false;
        }
        if (type.IsEnum)
        {
            // By member name only, so a number or an unknown name is not read as a value.
            if (Enum.IsDefined(type, text))
            {
                parsed = Enum.Parse(type, text);
                return true;
            }
            return false;
        }
        Debug.LogWarning("InfoDoc can't read cells as " + type.Name);
        return false;
    }
}
