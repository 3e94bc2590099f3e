/*
 * Reads the server-list and IP-city URLs from World.cfg on each access and offers a coroutine that
 * fetches a URL with a GET, passing either the response text or the error to the matching
 * callback.
 */
using System;
using System.Collections;
using UnityEngine;
using Com.Data;

namespace Com.Unity.Web
{
    /// <summary>
    /// 网页请求: 服务器列表和城市查询的地址来自配置表 TWorldConfig
    /// </summary>
    public class HttpUtils
    {
        public static string SERVER_LIST_URLX
        {
            get { return World.cfg.serverListUrl; }
        }

        public static string IP_CITY_URLX
        {
            get { return World.cfg.ipCityUrl; }
        }

        /// <summary>
        /// GET请求, 成功回调返回的文本, 失败回调错误信息
        /// </summary>
        public static IEnumerator GetServerList(string url, Action<string> onText, Action<string> onError)
        {
            WWW www = new WWW(url);
            // The caller has to run this with StartCoroutine; yielding the WWW resumes once the
            // request has finished, and a null or empty error counts as success.
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                onText(www.text);
            }
            else
            {
                onError(www.error);
            }
        }
    }
}
