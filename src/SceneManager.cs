/*
 * Keeps the scene's table of live entities keyed by server id and turns server snapshots of
 * players and map objects into entity objects. Snapshots that arrive before the map is loaded, or
 * while the scene is being cleared, are queued and replayed by Update once the load path (LoadMap,
 * then LoadMapCallback or its short path) sets IsSceneLoaded. Adds and leaves keep per-type
 * counters in step with the table, and lights and spores are reused from pools on EntityLight. The
 * class also drives voice-chat login, per-player mute state and a per-room mic cooldown kept in
 * PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using Com.Net;
using Com.Core;
using System;
using Com.Data;
using Com.SDK;

public class SceneManager
{
    #region 单例
    private static volatile SceneManager instance = null;
    public static SceneManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SceneManager();
            }
            return instance;
        }
    }
    #endregion

    public int mapId;
    public uint mapTemplateId;
    public TMap tmap;
    public bool IsSceneLoaded = false;
    /// <summary>
    /// Caps how many spare lights Update creates in one frame; it counts down while creating and is
    /// set back to 2 at the end of each Update that passes the guard.
    /// </summary>
    private int prepCreateLightPerFrame = 2;
    /// <summary>
    /// True during RemoveAllPlayer and Reset; while set, EntityAdd queues snapshots and Update does
    /// nothing.
    /// </summary>
    private bool isClearing = false;
    // 云娃是否已经登录
    public bool isYunvaLogin = false;
    // 是否已经弹出过信令服务器断线提示
    public bool isShowYunvaLoginTip = false;

    /// <summary>
    /// Snapshots waiting for the scene to be ready; EntityLeave drops matching ids from them, so a
    /// leave that overtakes its add cancels it.
    /// </summary>
    private List<PlayerInfoData> aoiInfoList = new List<PlayerInfoData>();
    private List<MonsterInfoData> aoiLightList = new List<MonsterInfoData>();
    /// <summary>
    /// An id appears at most once, because every add path returns early when the key already
    /// exists.
    /// </summary>
    private Dictionary<uint, EntityParent> entityList = new Dictionary<uint, EntityParent>();
    public Dictionary<uint, EntityParent> EntityList
    {
        get { return entityList; }
    }

    // 被禁言的玩家列表
    public List<uint> noVoicePlayers = new List<uint>();

    // 地图角色数量
    public int playerCount = 0;
    // 地图光球数量
    public int lightCount = 0;
    public int sporeCount = 0;

    public void Update()
    {
        // The queues must only be drained past this guard: EntityAdd re-queues while the scene is
        // unloaded or clearing, so without it the loops below would never shrink the lists.
        if (!IsSceneLoaded || isClearing)
            return;
        // Taken from the back, so queued players are created in reverse arrival order.
        while (aoiInfoList.Count > 0)
        {
            EntityAdd(aoiInfoList[aoiInfoList.Count - 1]);
            aoiInfoList.RemoveAt(aoiInfoList.Count - 1);
        }

        // Spare lights are made only when no light snapshots are pending and the pool holds fewer
        // than a fifth of the counted lights; with lightCount 50, (int)(50*0.2) is 10, so a pool
        // of 3 gets two more this frame.
        if (aoiLightList.Count == 0 && (int)(lightCount * 0.2f) > EntityLight.lightCollector.Count)
        {
            while (prepCreateLightPerFrame > 0)
            {
                EntityLight lightObj = new EntityLight(EntityType.Light);
                lightObj.id = 0;
                lightObj.weight = 1;
                // Integer Random.Range excludes its upper bound, so the id is one of 150001 to
                // 150009.
                lightObj.cfgId = UnityEngine.Random.Range(150001, 150010);
                lightObj.bornType = 1;
                lightObj.X = 1000;
                lightObj.Y = 1000;
                lightObj.PrepLoad();
                prepCreateLightPerFrame--;
            }
        }
        while (aoiLightList.Count > 0)
        {
            EntityAdd(aoiLightList[aoiLightList.Count - 1]);
            aoiLightList.RemoveAt(aoiLightList.Count - 1);
        }
        // Lights and EntityBoll entities advance one movement step per frame; other types are not
        // stepped here.
        foreach (var entity in entityList.Values)
        {
            if (entity is EntityLight)
            {
                (entity as EntityLight).MoveStep();
            }
            else if(entity is EntityBoll)
            {
                (entity as EntityBoll).MoveStep();
            }
        }
        prepCreateLightPerFrame = 2;
    }

    private void AddAoiInfo(PlayerInfoData obj)
    {
        aoiInfoList.Add(obj);
    }
    private void AddAoiInfo(MonsterInfoData light)
    {
        aoiLightList.Add(light);
    }

    //增加对象
    public void EntityAdd(PlayerInfoData obj)
    {
        // Same rule as Update's guard; Update replays the snapshot once loading completes.
        if (!IsSceneLoaded || isClearing)
        {
            AddAoiInfo(obj);
            return;
        }
        if (entityList.ContainsKey(obj.idRole))
        {
            return;
        }
        // The player's own roles become EntityMyself and every other role an EntityBoll of type
        // Snake; positions are scaled down by 100, so usPosX 12345 gives X 123.45.
        if (obj.idOwner == World.myself.id)
        {
            EntityMyself tmp = new EntityMyself();
            tmp.id = obj.idRole;
            tmp.ownerId = obj.idOwner;
            tmp.state = obj.dwEffect;
            tmp.name = obj.name;
            tmp.X = obj.usPosX / 100f;
            tmp.Y = obj.usPosY / 100f;
            tmp.weight = obj.dwWeight / 100;
            tmp.cfgId = (int)obj.dwBaseLook;
            tmp.face = obj.usDir;
            EntityAdd(tmp);
        }
        else
        {
            EntityBoll snake = new EntityBoll(EntityType.Snake);
            snake.id = obj.idRole;
            snake.ownerId = obj.idOwner;
            snake.state = obj.dwEffect;
            snake.name = obj.name;
            snake.X = obj.usPosX / 100f;
            snake.Y = obj.usPosY / 100f;
            snake.weight = obj.dwWeight / 100;
            snake.cfgId = (int)obj.dwBaseLook;
            snake.face = obj.usDir;
            EntityAdd(snake);
        }
    }

    public void EntityAdd(MonsterInfoData obj)
    {
        if (!IsSceneLoaded || isClearing)
        {
            AddAoiInfo(obj);
            return;
        }

        if (entityList.ContainsKey(obj.id))
        {
            return;
        }

        // ucTypeType picks the kind: 1 a thorn with fixed config 130001, 0 a pooled light, 2 a
        // pooled spore; any other value creates nothing.
        if (obj.ucTypeType == 1)
        {
            EntityBoll thorn = new EntityBoll(EntityType.Thorn);
            thorn.id = obj.id;
            thorn.ownerId = obj.id;
            thorn.X = obj.usPosX / 100f;
            thorn.Y = obj.usPosY / 100f;
            thorn.weight = obj.weight / 100;
            thorn.cfgId = 130001;
            thorn.face = obj.usDir;
            EntityAdd(thorn);
        }
        else if (obj.ucTypeType == 0)
        {
            // A light reused from the pool keeps its earlier cfgId, so a random one is chosen only
            // when it is 0.
            EntityLight light = NewEntityLight();
            light.id = obj.id;
            // Weight is scaled down by 100 and truncated by the cast, so 250 becomes 2.
            light.weight = (uint)(obj.weight / 100f);
            light.bornType = obj.ucNewBorn;
            if (light.cfgId == 0)
            {
                light.cfgId = UnityEngine.Random.Range(150001, 150010);
            }
            light.X = obj.usPosX / 100f;
            light.Y = obj.usPosY / 100f;
            EntityAdd(light);
        }
        else if (obj.ucTypeType == 2)
        {
            // Spores are pooled per config id, and idOwner serves as that config id.
            EntityLight spore = NewEntitySpore((int)obj.idOwner);
            spore.id = obj.id;
            spore.cfgId = (int)obj.idOwner;
            spore.weight = (uint)(obj.weight / 100f);
            spore.X = obj.usPosX / 100f;
            spore.Y = obj.usPosY / 100f;
            EntityAdd(spore);
        }
    }

    /// <summary>
    /// The entity is stored and counted before EnterWorld runs; types other than Myself, Snake,
    /// Light and Spore are stored but not counted.
    /// </summary>
    public void EntityAdd(EntityParent entity)
    {
        if (!entityList.ContainsKey(entity.id))
        {
            entityList[entity.id] = entity;
            switch (entity.type)
            {
                case EntityType.Myself:
                    World.myself.Add(entity.id, (EntityMyself)entity);
                    playerCount++;
                    break;
                case EntityType.Snake:
                    playerCount++;
                    break;
                case EntityType.Light:
                    lightCount++;
                    break;
                case EntityType.Spore:
                    sporeCount++;
                    break;
            }
            entity.EnterWorld();
        }
    }

    //删除对象
    public void EntityLeave(uint id)
    {
        // Mirrors EntityAdd: undoes the counter and the World.myself entry, calls LeaveWorld while
        // the entity is still in the table, then removes it and notifies SoundManager.
        if (entityList.ContainsKey(id))
        {
            EntityParent entity = entityList[id];
            switch (entity.type)
            {
                case EntityType.Myself:
                    World.myself.Remove(entity.id);
                    playerCount--;
                    break;
                case EntityType.Snake:
                    playerCount--;
                    break;
                case EntityType.Light:
                    lightCount--;
                    break;
                case EntityType.Spore:
                    sporeCount--;
                    break;
            }
            entity.LeaveWorld();
            entityList.Remove(id);

			SoundManager.EntityLeave(id);
        }
        else
        {
			// An id not yet in the table may still be queued; the first queued snapshot with that
			// id is removed from each list so Update never creates it.
			for (int i = 0; i < aoiInfoList.Count; i++)
            {
                PlayerInfoData obj = aoiInfoList[i];
                if (obj.idRole == id)
                {
                    aoiInfoList.RemoveAt(i);
					break;
                }
            }
            for (int i = 0; i < aoiLightList.Count; i++)
            {
                MonsterInfoData light = aoiLightList[i];
                if (light.id == id)
                {
                    aoiLightList.RemoveAt(i);
                    break;
                }
            }
        }
    }

    public void updatePlayState(uint id, uint state)
    {
        // Bit 0 of state marks a muted player; the list, the voice SDK and the view change only
        // when that bit actually flips for the id.
        if (MathUtils.BitTest(state, 0) == 1)
        {
            if(!noVoicePlayers.Contains(id))
            {
                noVoicePlayers.Add(id);
                SDKManager.YunvaSDKPlayerUnSpeech(id);
                Singleton<VoiceView>.Instance.updateForbit();
            }
        }
        else
        {
            if(noVoicePlayers.Contains(id))
            {
                noVoicePlayers.Remove(id);
                SDKManager.YunvaSDKPlayerCanSpeech(id);
                Singleton<VoiceView>.Instance.updateForbit();
            }
        }

        // An open mute view is refreshed again even when nothing changed.
        if (Singleton<VoiceView>.Instance.isOpened)
        {
            Singleton<VoiceView>.Instance.updateForbit();
        }
    }

	// <summary>
	// 通知角色移动位置与坐标不一致
	// </summary>
    public void EntityMoveByCheck(uint id, ulong serverTick, Vector2 curPos, Vector2 checkPos, int currFace, int destFace, MOVE_MODE ucMode, float speed)
    {
        // GetEntity<T> returns null when the stored entity is not a T, so spores are tested first
        // and only moved to checkPos; anything else is handled as an EntityBoll or ignored.
        EntityLight light = GetEntity<EntityLight>(id);
        if (light != null && light.type== EntityType.Spore)
        {
            light.MoveByCheck(checkPos);
            return;
        }

        EntityBoll entity = GetEntity<EntityBoll>(id);
        if (entity == null)
            return;
		
		entity.MoveByCheck(checkPos, curPos, currFace, destFace, ucMode, speed);
    }

    //角色被子弹击飞改变方向
    public void EntityKickBack(uint id, Vector3 target, int destFace)
    {
       // Only EntityBoll entities are knocked back; the z of target is not used.
       EntityBoll entity = GetEntity<EntityBoll>(id);
       if (entity == null)
            return;
       entity.controller.KickBack(target.x, target.y, destFace);
    }

    //刷新角色属性
    public void EntityAttrUpdate(uint id, AttrType type, uint value1, uint value2)
    {
        if (entityList.ContainsKey(id))
        {
            entityList[id].UpdateAttr(type, value1, value2);
        }
    }

    /// <summary>
    /// Takes a light from the shared pool and clears its inCollector flag, or builds a new one when
    /// the pool is empty.
    /// </summary>
    private EntityLight NewEntityLight()
    {
        if (EntityLight.lightCollector.Count > 0)
        {
            EntityLight entity = EntityLight.lightCollector.Dequeue();
            entity.inCollector = false;
            return entity;
        }
        return new EntityLight(EntityType.Light);
    }

    /// <summary>
    /// Like NewEntityLight, but pooled per config id; a missing or empty queue yields a new spore.
    /// </summary>
    private EntityLight NewEntitySpore(int cfgId)
    {
        if (EntityLight.sporeCollector.ContainsKey(cfgId) && EntityLight.sporeCollector[cfgId].Count > 0)
        {
            EntityLight entity = EntityLight.sporeCollector[cfgId].Dequeue();
            entity.inCollector = false;
            return entity;
        }
        return new EntityLight(EntityType.Spore);
    }

    public void LoadMap(int mapId, uint idTemplate)
    {
        Singleton<ConfirmView>.Instance.CloseView(0.0f);
        Singleton<MainView>.Instance.OpenView(0.0f);
        Singleton<LoadingView>.Instance.OpenView(0.0f);
        SoundManager.PlayMusic(0);
        // The template id is set to 110001 here, so once a full load has stored it in
        // mapTemplateId, later calls take the short path below, which marks the scene loaded and
        // logs into voice without loading a scene or reading tmap again.
        idTemplate = 110001;
        if (idTemplate == mapTemplateId)
        {
            // The music switch, closing the loading view and showing the main UI run from a
            // delayed timer rather than at once.
            TimerHeap.AddTimer(1000, 0, delegate () {
                SoundManager.PlayMusic(240005);
                Singleton<LoadingView>.Instance.CloseView(0.0f);
                ViewTree.mainui.SetActive(true);
            });
            
            IsSceneLoaded = true;
            SDKManager.EnterVoiceMap(true);
            // The voice room name is built from the server id and map id, in the same form
            // LoadMapCallback and GamePause use.
            SDKManager.YunvaSDKLogin("qqsj_" + Singleton<LoginModel>.Instance.serverId + "_" + mapId);
            this.mapId = mapId;
            mapTemplateId = idTemplate;
            return;
        }
        this.mapId = mapId;
        mapTemplateId = idTemplate;
        tmap = TData<TMap>.GetData(mapId);
        if (MainCamera.Instance != null)
        {
            MainCamera.Instance.UpdateMapBound();
        }
        // With asset bundles AssetManager invokes the callback; otherwise LoadScene by the
        // template's name completes on a later frame, so the callback runs from a timer with a
        // null object.
        if (AppStart.UseAssetbundle)
        {
            AssetManager.Instance.LoadSceneLevel((int)idTemplate, LoadMapCallback);
        }
        else
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(idTemplate.ToString());
            TimerHeap.AddTimer(500, 0, delegate () {
                LoadMapCallback(null);
            });
        }
    }

    private void LoadMapCallback(GameObject obj)
    {
        // Setting IsSceneLoaded lets the next Update replay the snapshots queued during loading.
        IsSceneLoaded = true;
        SDKManager.EnterVoiceMap(true);
        SDKManager.YunvaSDKLogin("qqsj_" + Singleton<LoginModel>.Instance.serverId + "_" + mapId);
        TimerHeap.AddTimer(100, 0, delegate () {
            LoadMainCamera();
        });
        TimerHeap.AddTimer(1000, 0, delegate () {
            SoundManager.PlayMusic(240005);
        });
    }

    private bool hasLoadMainCamera = false;
    private void LoadMainCamera()
    {
        // The camera is created once for the lifetime of this manager; Reset does not clear the
        // flag.
        if (hasLoadMainCamera)
        {
            return;
        }
        hasLoadMainCamera = true;
        GameObject prefab = ResManager.Instance.Load("Default/Main_Camera") as GameObject;
        GameObject gob = GameObject.Instantiate(prefab) as GameObject;
        gob.name = "camera_main";
        gob.AddComponent<MainCamera>();
        gob.transform.parent = World.driver;
        TimerHeap.AddTimer(1000, 0, delegate () {
            Singleton<LoadingView>.Instance.CloseView(0.0f);
        });
    }

    public EntityParent GetEntity(uint id)
    {
        if (entityList.ContainsKey(id))
        {
            return entityList[id];
        }
        return null;
    }
    /// <summary>
    /// Returns null when the id is absent or the entity is of another type.
    /// </summary>
    public T GetEntity<T>(uint id) where T : EntityParent
    {
        return GetEntity(id) as T;
    }

    private static Action OnCloseView, OnOpenView, OnChangeView;

    //退出场景，移除角色，用于取消匹配时
    public void RemoveAllPlayer()
    {
        // The pending queues are emptied so nothing stale is replayed, and while isClearing is set
        // new snapshots are queued instead of added.
        isClearing = true;
        aoiInfoList.Clear();
        aoiLightList.Clear();
        // Keys are copied first because EntityLeave removes from entityList, which would break
        // enumeration of the dictionary.
        List<uint> toDelete = new List<uint>();
        foreach (var id in entityList.Keys)
        {
            toDelete.Add(id);
        }
        foreach (var id in toDelete)
        {
            EntityLeave(id);
        }
        ControlStick.Instance.Reset();
        // Counters are forced to zero after all leaves, whatever the decrements left.
        playerCount = 0;
        lightCount = 0;
        sporeCount = 0;
        isClearing = false;
    }

    /// <summary>
    /// Unlike RemoveAllPlayer, this also clears IsSceneLoaded, so later snapshots stay queued until
    /// the next load, and it resets mute state and leaves voice; mapTemplateId and
    /// hasLoadMainCamera are kept.
    /// </summary>
    public void Reset()
    {
        isYunvaLogin = false;
        isShowYunvaLoginTip = false;
        isClearing = true;
        IsSceneLoaded = false;
        List<uint> toDelete = new List<uint>();
        aoiInfoList.Clear();
        aoiLightList.Clear();
        noVoicePlayers.Clear();
        SDKManager.YunvaSDKResetSpeech();
        foreach (var id in entityList.Keys)
        {
            toDelete.Add(id);
        }
        foreach (var id in toDelete)
        {
            EntityLeave(id);
        }
        ControlStick.Instance.Reset();
        SDKManager.YunvaSDKCloseMic();
        SDKManager.YunvaSDKLoginout();
        if (Singleton<VoiceTimeView>.Instance.isOpened)
        {
            Singleton<VoiceTimeView>.Instance.CloseView(0.0f);
        }
        if (Singleton<VoiceView>.Instance.isOpened)
        {
            Singleton<VoiceView>.Instance.CloseView(0.0f);
        }
        SDKManager.EnterVoiceMap(false);
        playerCount = 0;
        lightCount = 0;
        sporeCount = 0;
        isClearing = false;
    }

    public void UpdateRoomMicCD(string room, int cd)
    {
        // Stores, as a string under the room key, the time in milliseconds since
        // World.BeginDateTime at which the mic becomes free; 60000 ms elapsed and cd 30 store
        // 90000.
        double speekingTime = DateTime.UtcNow.Subtract(World.BeginDateTime).TotalMilliseconds + cd * 1000;
        PlayerPrefs.SetString(room, speekingTime.ToString());
    }

    /// <summary>
    /// Only resuming does anything: with a scene loaded, the voice login is repeated with the
    /// current room name.
    /// </summary>
    public void GamePause(bool isPause)
    {
        if (!isPause)
        {
            if (IsSceneLoaded)
            {
                SDKManager.YunvaSDKLogin("qqsj_" + Singleton<LoginModel>.Instance.serverId + "_" + mapId);
            }
        }
    }

    public double MicCD(string room)
    {
        // Returns 0 when the room has no stored value or it does not parse as a double.
        if (PlayerPrefs.HasKey(room))
        {
            try
            {
                return double.Parse(PlayerPrefs.GetString(room));
            }
            catch (Exception)
            {
                return 0;
            }
        }
        return 0;
    }
}
