/*
 * Decodes one monster record and adds it to the scene.
 */
namespace Com.Net
{
    class MsgMonster
    {
        public static void Get_MsgMonster(INetData data)
        {
            MonsterInfoData value = new MonsterInfoData();
            value.MatchNetData(data);
            SceneManager.Instance.EntityAdd(value);
        }
    }
}
