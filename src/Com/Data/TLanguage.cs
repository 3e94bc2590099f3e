/*
 * Fetches text rows by id and returns an empty string for a missing id.
 */
namespace Com.Data
{
    /// <summary>
    /// 文字表: content 里的 {0} {1} 由参数填入
    /// </summary>
    public class TLanguage : TBase
    {
        public string content;

        public static string GetContent(int id, object[] args = null)
        {
            TLanguage row = TData<TLanguage>.GetData(id);
            if (row == null)
            {
                return string.Empty;
            }
            if (args == null)
            {
                return row.content;
            }
            // Without args, the content comes back as it is, braces included. With args, a
            // placeholder beyond their count throws FormatException.
            return string.Format(row.content, args);
        }
    }
}
