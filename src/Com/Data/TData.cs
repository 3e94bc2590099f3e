/*
 * Loads the JSON config tables from Resources and serves their rows. Each TData<T> keeps its own
 * static map by id and a list in file order, so a table is empty until loaded. LoadSettings reads
 * only the settings table at startup, and LoadAll later reloads every table, including that one.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Com.Data
{
    /// <summary>
    /// 配置表的一行, 按id查找
    /// </summary>
    public class TBase
    {
        public int id;
    }

    /// <summary>
    /// 一张配置表: Resources/Config/表名.json 里的一组行
    /// </summary>
    public static class TData<T> where T : TBase
    {
        private static Dictionary<int, T> dataMap = new Dictionary<int, T>();
        private static List<T> dataList = new List<T>();

        /// <summary>
        /// 读表, 表名就是行的类名
        /// </summary>
        public static void Load()
        {
            TextAsset text = Resources.Load<TextAsset>("Config/" + typeof(T).Name);
            T[] rows = JsonMapper.ToObject<T[]>(text.text);
            // Both collections are cleared first, so calling Load again replaces the table instead
            // of adding to it.
            dataMap.Clear();
            dataList.Clear();
            foreach (T row in rows)
            {
                // With duplicate ids, the later row wins in the map, but both rows stay in the
                // list.
                dataMap[row.id] = row;
                dataList.Add(row);
            }
        }

        public static bool Contains(int id)
        {
            return dataMap.ContainsKey(id);
        }

        /// <summary>
        /// 没有这一行时返回null
        /// </summary>
        public static T GetData(int id)
        {
            T row;
            // TryGetValue leaves row as null when the id is missing.
            dataMap.TryGetValue(id, out row);
            return row;
        }

        /// <summary>
        /// 表里的所有行, 按文件里的顺序
        /// </summary>
        public static List<T> GetList()
        {
            return dataList;
        }
    }

    /// <summary>
    /// 读取全部配置表
    /// </summary>
    public static class TData
    {
        /// <summary>
        /// 设置表 TWorldConfig 里的那一行
        /// </summary>
        private const int SETTINGS_ID = 1;

        public static void LoadAll()
        {
            TData<TWorldConfig>.Load();
            TData<TLanguage>.Load();
            TData<TRandomName>.Load();
            TData<TCheatTool>.Load();
            TData<TMap>.Load();
            TData<TLight>.Load();
            TData<TBoll>.Load();
            TData<TEffect>.Load();
        }

        /// <summary>
        /// 启动时先读设置表, 取运行模式等
        /// </summary>
        public static TWorldConfig LoadSettings()
        {
            // Loads only this one table, so the other tables stay empty until LoadAll runs.
            TData<TWorldConfig>.Load();
            return TData<TWorldConfig>.GetData(SETTINGS_ID);
        }
    }
}
