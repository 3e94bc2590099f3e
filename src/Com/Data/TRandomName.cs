/*
 * Builds a random name by joining one row's prefix with a row's suffix.
 */
using System.Collections.Generic;

namespace Com.Data
{
    /// <summary>
    /// 随机名字表: 从一行取前半, 再从另一行取后半
    /// </summary>
    public class TRandomName : TBase
    {
        public string prefix;
        public string suffix;

        public static string GetRandomName()
        {
            List<TRandomName> rows = TData<TRandomName>.GetList();
            if (rows.Count == 0)
            {
                return string.Empty;
            }
            // The two rows are picked independently and may be the same row. The int form of Range
            // excludes rows.Count, so every index is valid.
            string first = rows[UnityEngine.Random.Range(0, rows.Count)].prefix;
            string last = rows[UnityEngine.Random.Range(0, rows.Count)].suffix;
            return first + last;
        }
    }
}
