/*
 * Checks what entering a match builds, both through a full client Run and in-process against
 * SceneManager and MySelf. The in-process tests share global World state. The constructor saves
 * World.myself and the body transforms, installs a MySelf with id 7 under fresh child objects and
 * resets the scene. Dispose resets the scene again and puts the saved values back. Weight packets
 * are built by hand with BinaryWriter and passed straight to the client's handler by reflection.
 * Positions come out as the packet's units divided by 100, so usPosX 1000 becomes X 10.
 */
using System;
using System.IO;
using System.Reflection;
using Com.Core;
using Com.Data;
using Com.Net;
using UnityEngine;
using Xunit;

public class MatchEnterTests : IDisposable
{
    [Fact]
    public void EnteringAMatchShowsTheBallsLightsAndThorns()
    {
        // The Run is disposed at the end of the block, after both client starts.
        using (Run run = new Run())
        {
            run.Start();
            run.Expect("UDP recv MsgSocket");
            run.Enter("Ann");
            string screen = run.Screen();
            Assert.Contains("lblmass [label] 质量:10", screen);
            Assert.DoesNotContain("LoadingView", screen);
            string world = run.World();
            Assert.Contains("Myself_1000001 pos (10.00, 20.00", world);
            // The name label sits just above the ball, at y 20.51, and is scaled to a tenth.
            Assert.Contains("name pos (10.00, 20.51, 0.00) scale (0.10, 0.10, 0.10) [text] Ann", world);
            Assert.Contains("Light_1001 pos (11.50, 20.00", world);
            Assert.Contains("Thorn_2001 pos (30.00, 30.00", world);
            Assert.Contains("camera_main pos (10.00, 20.00", world);

            // A second player, on its own account, sees Ann's ball as another player's.
            run.Start(data: Path.Combine(run.DataDir, "second"));
            run.Expect("UDP recv MsgSocket");
            run.Enter("Bob");
            world = run.World();
            // The first ball keeps id 1000001 but is drawn as a Snake, while the new ball takes
            // the next id, 1000002, at y 24.
            Assert.Contains("Snake_1000001 pos (10.00, 20.00", world);
            Assert.Contains("Myself_1000002 pos (10.00, 24.00", world);
            Assert.Contains("[text] Ann", world);
        }
    }



    // In-process: a fresh SceneManager, own id 7, the entity roots under one object.
    readonly GameObject root = new GameObject("MatchEnterTests");
    /// <summary>
    /// Saved before the constructor replaces them and restored by Dispose, since xUnit builds a new
    /// instance for each test.
    /// </summary>
    readonly MySelf oldMyself = World.myself;
    readonly Transform oldClone = World.bodyClone, oldFree = World.bodyFree;

    public MatchEnterTests()
    {
        // Loads configuration and tables only when they are missing or lack look 120001, the
        // dwBaseLook that every Player uses.
        if (World.cfg == null || !TData<TBoll>.Contains(120001))
        {
            AssetManager.Instance.FirstLoad(o => { });
        }
        // Id 7 is the owner id that makes a Player count as the test's own ball.
        World.myself = Child("myself").AddComponent<MySelf>();
        World.myself.id = 7;
        World.bodyClone = Child("clone").transform;
        World.bodyFree = Child("free").transform;
        NewScene();
    }

    public void Dispose()
    {
        NewScene();
        World.myself = oldMyself;
        World.bodyClone = oldClone;
        World.bodyFree = oldFree;
        UnityEngine.Object.Destroy(root);
    }

    internal static void NewScene()
    {
        // Clears SceneManager's private static instance through reflection, so a test does not
        // start with the entities, queued adds or player count left by another.
        typeof(SceneManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // The light and spore pools are static, so without clearing them a test could get back an
        // entity pooled by an earlier test.
        EntityLight.lightCollector.Clear();
        EntityLight.sporeCollector.Clear();
    }

    GameObject Child(string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = root.transform;
        return go;
    }

    /// <summary>
    /// A player ball at (x / 100, 20). Owner 7 makes it the test's own ball, and any other owner
    /// makes it another player's.
    /// </summary>
    static PlayerInfoData Player(uint id, uint owner, ushort x)
    {
        return new PlayerInfoData { idRole = id, idOwner = owner, dwBaseLook = 120001, dwWeight = 1000, usPosX = x, usPosY = 2000, name = "p" + id };
    }

    /// <summary>
    /// A weight-100 monster at (5, 5). Type 0 is a light, 1 a thorn and 2 a spore, and for spores
    /// the owner is the key of their pool.
    /// </summary>
    static MonsterInfoData Monster(uint id, byte type, uint owner = 0)
    {
        return new MonsterInfoData { id = id, idOwner = owner, weight = 100, usPosX = 500, usPosY = 500, ucTypeType = type };
    }

    [Fact]
    public void AddsWaitForTheSceneAndALeaveDropsAQueuedAdd()
    {
        SceneManager scene = SceneManager.Instance;
        scene.EntityAdd(Player(101, 7, 1000));
        scene.EntityAdd(Player(102, 8, 1000));
        scene.EntityAdd(Monster(201, 1));
        // The leave for 102 arrives while its add is still queued, so 102 never appears once the
        // scene loads.
        scene.EntityLeave(102);
        Assert.Empty(scene.EntityList);

        // Only once the scene is loaded does Update turn the queued adds into entities.
        scene.IsSceneLoaded = true;
        scene.Update();
        Assert.IsType<EntityMyself>(scene.GetEntity(101));
        Assert.Null(scene.GetEntity(102));
        Assert.Equal(EntityType.Thorn, scene.GetEntity(201).type);
    }

    [Fact]
    public void OwnerIdPicksOwnBallAndADuplicateIdKeepsTheFirst()
    {
        SceneManager scene = SceneManager.Instance;
        scene.IsSceneLoaded = true;
        scene.EntityAdd(Player(101, 7, 1000));
        // The same id again at x 30: the first add's X of 10 is kept.
        scene.EntityAdd(Player(101, 7, 3000));
        scene.EntityAdd(Player(102, 8, 1000));
        Assert.Equal(10f, scene.GetEntity<EntityMyself>(101).X);
        Assert.True(World.myself.IsMyself(101));
        Assert.Equal(EntityType.Snake, scene.GetEntity(102).type);
        Assert.False(World.myself.IsMyself(102));
        // playerCount counts distinct ids, so the repeated 101 is counted once.
        Assert.Equal(2, scene.playerCount);

        scene.EntityLeave(101);
        // Leaving 101 also removes it from MySelf, leaving zero own balls.
        Assert.Equal(0, World.myself.Count);
        Assert.Equal(1, scene.playerCount);
    }

    [Fact]
    public void LeftLightsAndSporesArePooledAndReused()
    {
        SceneManager scene = SceneManager.Instance;
        scene.IsSceneLoaded = true;
        scene.EntityAdd(Monster(301, 0));
        EntityLight light = scene.GetEntity<EntityLight>(301);
        scene.EntityLeave(301);
        // A light that leaves is not destroyed but parked in the pool with inCollector set.
        Assert.True(light.inCollector);
        // The next light add takes the parked object, whatever its new id.
        scene.EntityAdd(Monster(302, 0));
        Assert.Same(light, scene.GetEntity(302));
        Assert.False(light.inCollector);

        scene.EntityAdd(Monster(401, 2, 150001));
        EntityLight spore = scene.GetEntity<EntityLight>(401);
        scene.EntityLeave(401);
        Assert.Same(spore, EntityLight.sporeCollector[150001].Peek());
        // Spores are pooled per owner: owner 150002 finds no parked spore and gets a new one,
        // while owner 150001 gets back the one that 401 left.
        scene.EntityAdd(Monster(402, 2, 150002));
        Assert.NotSame(spore, scene.GetEntity(402));
        scene.EntityAdd(Monster(403, 2, 150001));
        Assert.Same(spore, scene.GetEntity(403));
        Assert.Equal(EntityType.Spore, spore.type);
    }

    [Fact]
    public void CameraViewCoversOwnBallsAndMassFollowsTheTotal()
    {
        MySelf me = World.myself;
        me.x = 3;
        me.y = 4;
        // With no balls, the view is MySelf's own x and y at the configured camera distance.
        Assert.Equal(new Vector3(3, 4, World.cfg.cameraDistance), me.GetCameraView());
        me.Add(1, new EntityMyself { X = 10, Y = 20, nowRadius = 1 });
        me.Add(2, new EntityMyself { X = 14, Y = 20, nowRadius = 1 });
        // Two balls of radius 1 at x 10 and 14 give the centre (12, 20) and a distance 6 beyond
        // the configured one.
        Assert.Equal(new Vector3(12, 20, World.cfg.cameraDistance + 6), me.GetCameraView());

        // A total weight of 2500 shows as mass 25, while 500 shows 10 rather than 5.
        Weights(2500);
        Assert.Equal(25u, me.mass);
        Weights(500);
        Assert.Equal(10u, me.mass);
    }

    // 1333 with the player's total weight (type 12), through the client's handler.
    static void Weights(uint total)
    {
        MemoryStream body = new MemoryStream();
        BinaryWriter w = new BinaryWriter(body);
        // The layout written here has to match what Get_MsgRoleAttri reads; the fields before the
        // type-12 pair are fixed values.
        w.Write((ushort)0);
        w.Write((ushort)1333);
        w.Write(1u);
        w.Write((byte)1);
        w.Write((byte)0);
        w.Write((ushort)0);
        w.Write(12u);
        w.Write(total);
        // MsgRoleAtrrib is looked up by name in the client assembly and its static handler is
        // invoked directly, so no socket is involved.
        typeof(SceneManager).Assembly.GetType("Com.Net.MsgRoleAtrrib").GetMethod("Get_MsgRoleAttri")
            .Invoke(null, new object[] { new NetData(body.ToArray()) });
    }
}
