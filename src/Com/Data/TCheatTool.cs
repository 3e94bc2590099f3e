/*
 * Looks up a package name in the cheat-tool table.
 */
namespace Com.Data
{
    /// <summary>
    /// 作弊软件表: 安卓包名 (小写) 和软件名
    /// </summary>
    public class TCheatTool : TBase
    {
        public string package;
        public string name;

        /// <summary>
        /// 包名在表里时返回那一行, 否则返回null
        /// </summary>
        public static TCheatTool CheckIsCheatTool(string package)
        {
            foreach (TCheatTool row in TData<TCheatTool>.GetList())
            {
                // The match is exact and case-sensitive; the first row in file order wins.
                if (row.package == package)
                {
                    return row;
                }
            }
            return null;
        }
    }
}
