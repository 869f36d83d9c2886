using System.Collections.Generic;
using UnityEngine;

namespace ObteRia
{
    // Естественный порядок строк: числа внутри строки сравниваются как числа ("Item2" < "Item10")
    public class AlphanumComparer : IComparer<string>
    {
        /// <summary>
        /// Null sorts before any string. Digit runs compare by value, so "Item2" &lt; "Item10".
        /// "a007" and "a7" have equal values, so the shorter run decides and "a7" comes first.
        /// </summary>
        public int Compare(string x, string y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                bool dx = char.IsDigit(x[i]), dy = char.IsDigit(y[j]);
                if (dx && dy)
                {
                    // числовые куски: без ведущих нулей длиннее - больше, при равной длине - по цифрам
                    int si = i, sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    string nx = x.Substring(si, i - si).TrimStart('0'), ny = y.Substring(sj, j - sj).TrimStart('0');
                    // Once leading zeros are trimmed, a longer run is a bigger number, so no
                    // parsing is needed and long runs cannot overflow.
                    if (nx.Length != ny.Length) return nx.Length < ny.Length ? -1 : 1;
                    int c = string.CompareOrdinal(nx, ny);
                    if (c != 0) return c;
                    // равные числа с разным числом ведущих нулей: меньше нулей - раньше
                    if (i - si != j - sj) return (i - si) < (j - sj) ? -1 : 1;
                }
                else
                {
                    if (x[i] != y[j]) return x[i] < y[j] ? -1 : 1;
                    i++;
                    j++;
                }
            }
            // One string has run out; the one with fewer characters left sorts first, so "ab" <
            // "abc".
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }

    // Transform по имени в естественном порядке (список иерархии в GameEditor)
    public class TransformAlphanumComparer : IComparer<Transform>
    {
        private readonly AlphanumComparer _names = new AlphanumComparer();

        public int Compare(Transform x, Transform y)
        {
            return _names.Compare(x == null ? null : x.name, y == null ? null : y.name);
        }
    }
}
