/*
 * Tests movement, splitting, spore shooting, eating, the match clock and the rank list. One test
 * drives a full client Run by input commands and reads positions back from the world dump. The
 * rest work in-process on World state that the constructor saves and replaces and Dispose
 * restores, with the scene reset through MatchEnterTests.NewScene. Joystick output is checked on a
 * real loopback TCP socket. Rank and move packets are built with BinaryWriter and fed to the view
 * or handler directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Com.Core;
using Com.Data;
using Com.Net;
using UnityEngine;
using Xunit;

public class MatchPlayTests : IDisposable
{
    [Fact]
    public void JoystickSplitSpitEatAndClock()
    {
        using (Run run = new Run())
        {
            run.Start();
            run.Expect("UDP recv MsgSocket");
            run.Enter("Ann");
            // The clock text is captured before moving so it can be compared afterwards.
            string time = Run.Between(run.Screen(), "lblTime [label] ", "\n");
            run.Send("drag Joystick 50 0");
            run.Send("wait 1");
            run.Send("release Joystick");
            run.Send("wait 0.5");
            string world = run.World();
            // After a second of dragging right and a release, the own ball has left x 10 for a
            // point between 11.5 and 13, and the light it crossed is gone.
            float x = Xs(world, "Myself_1000001 ").Single();
            Assert.InRange(x, 11.5f, 13f);
            Assert.Empty(Xs(world, "Light_1001 "));
            string screen = run.Screen().Replace("\r", "");
            Assert.Contains("lblmass [label] 质量:1", screen);
            // After eating, the mass label still starts with 1 but no longer reads exactly 10.
            Assert.DoesNotContain("lblmass [label] 质量:10\n", screen);
            // The player's name appears both in the own rank row and as rank 1, each with its own
            // colour code.
            Assert.Contains("rank_my\n            lblName [label] [1fcd5c]Ann[-]", screen);
            Assert.Contains("rank_1\n            lblName [label] [eb0546]Ann[-]", screen);
            // An ordinal comparison of two readings in the same format shows that the clock has
            // counted down.
            Assert.True(string.CompareOrdinal(Run.Between(screen, "lblTime [label] ", "\n"), time) < 0);
            run.Send("wait 0.5");
            // Half a second later x is unchanged, so the ball stops when the stick is released.
            Assert.Equal(x, Xs(run.World(), "Myself_1000001 ").Single());

            run.Send("click BtnShoot");
            run.Send("wait 0.5");
            // A click on BtnShoot splits, adding a second own ball with id 1000002.
            Assert.Single(Xs(run.World(), "Myself_1000002 "));
            run.Send("press BtnSpore");
            run.Send("wait 1");
            run.Send("release BtnSpore");
            run.Send("wait 1");
            world = run.World();
            List<float> spores = Xs(world, "Spore_");
            Assert.NotEmpty(spores);
            // Every spore lies right of x 14, and the world dump is the failure message.
            Assert.True(spores.Min() > 14f, world);
            run.Send("wait 0.5");
            // The spores have not moved half a second later.
            Assert.Equal(spores, Xs(run.World(), "Spore_"));
        }
    }


    static List<float> Xs(string world, string name)
    {
        // Takes each line whose trimmed start is the name and parses the x after "pos (" with the
        // invariant culture, so a locale that uses a decimal comma still reads "12.50".
        return world.Split('\n').Where(l => l.TrimStart().StartsWith(name))
            .Select(l => float.Parse(Run.Between(l, "pos (", ","), System.Globalization.CultureInfo.InvariantCulture)).ToList();
    }


    // In-process: a fresh SceneManager, own id 7.
    readonly GameObject root = new GameObject("MatchPlayTests");
    readonly MySelf oldMyself = World.myself;
    readonly Transform oldClone = World.bodyClone, oldFree = World.bodyFree;
    /// <summary>
    /// Saved because JoystickSendsDirectionAndStop replaces World.socket.
    /// </summary>
    readonly NetSocket oldSocket = World.socket;

    public MatchPlayTests()
    {
        if (World.cfg == null || !TData<TBoll>.Contains(120001))
        {
            AssetManager.Instance.FirstLoad(o => { });
        }
        World.myself = root.AddComponent<MySelf>();
        World.myself.id = 7;
        // Both body parents are the root object, so a single object serves as the parent for
        // clones and free bodies.
        World.bodyClone = World.bodyFree = root.transform;
        MatchEnterTests.NewScene();
    }


    public void Dispose()
    {
        MatchEnterTests.NewScene();
        World.myself = oldMyself;
        World.bodyClone = oldClone;
        World.bodyFree = oldFree;
        World.socket = oldSocket;
        UnityEngine.Object.Destroy(root);
    }

    // Rank rows (id, rank, name): uint id, byte rank, byte lastRank, ushort 0, string(64) name.
    static MemoryStream Rows(params object[] rows)
    {
        BinaryWriter w = new BinaryWriter(new MemoryStream());
        // Each triple writes 72 bytes for an ASCII name: 4 + 1 + 1 + 2 + 64.
        for (int i = 0; i < rows.Length; i += 3)
        {
            w.Write((uint)(int)rows[i]);
            w.Write((byte)(int)rows[i + 1]);
            // The rank is written a second time as lastRank.
            w.Write((byte)(int)rows[i + 1]);
            w.Write((ushort)0);
            // The name is padded with NULs to 64 characters before UTF-8 encoding, so an ASCII
            // name fills exactly 64 bytes.
            w.Write(Encoding.UTF8.GetBytes(((string)rows[i + 2]).PadRight(64, '\0')));
        }
        // Rewound so the reader starts at the first row.
        w.BaseStream.Position = 0;
        return (MemoryStream)w.BaseStream;
    }

    [Fact]
    public void RankListAppendChangeAndOwnRow()
    {
        MainView view = MainView.Instance;
        // my and data are private fields, read and reset here through reflection.
        FieldInfo myField = typeof(MainView).GetField("my", BindingFlags.NonPublic | BindingFlags.Instance);
        FieldInfo dataField = typeof(MainView).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance);
        // Renders the list as name plus rank, for example "A1,Me2".
        Func<string> names = () => string.Join(",", ((List<MainRankData>)dataField.GetValue(view)).Select(d => d.name + d.rank));
        try
        {
            // The own row is set first, and the list then updates its rank to 2.
            view.UpdateRankData_my(Rows(7, 5, "Me"));
            view.UpdateRankData_list(2, Rows(1, 1, "A", 7, 2, "Me"));
            Assert.Equal("A1,Me2", names());
            Assert.Equal(2, ((MainRankData)myField.GetValue(view)).rank);
            // Appending one row adds C at the end.
            view.UpdateRankData_append(1, Rows(3, 3, "C"));
            Assert.Equal("A1,Me2,C3", names());
            // Changing two rows rewrites their ranks and re-sorts, moving C above Me, and the own
            // row follows to rank 3.
            view.UpdateRankData_change(2, Rows(3, 2, "C", 7, 3, "Me"));
            Assert.Equal("A1,C2,Me3", names());
            Assert.Equal(3, ((MainRankData)myField.GetValue(view)).rank);
            // A new list of one row replaces the whole list.
            view.UpdateRankData_list(1, Rows(3, 1, "C"));
            Assert.Equal("C1", names());
        }
        finally
        {
            // MainView is a singleton, so its fields are cleared to leave no rows behind for other
            // tests.
            myField.SetValue(view, null);
            dataField.SetValue(view, null);
        }
    }

    [Fact]
    public void JoystickSendsDirectionAndStop()
    {
        // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        World.socket = new NetSocket();
        World.socket.StartConnect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        using (Socket server = listener.AcceptSocket())
        {
            // The listener stops after one accept, while the accepted socket stays open.
            listener.Stop();
            // Waits up to 5 s for the client to report connected before sending input.
            SpinWait.SpinUntil(World.socket.IsConnected, 5000);
            root.AddComponent<ControlStick>();
            // SendMessage calls ControlStick's OnPress and OnDrag the way Unity does on input.
            root.SendMessage("OnPress", true);
            root.SendMessage("OnDrag", new Vector2(0, 25));
            // The four events yield three packets: one for each drag and one on release, which
            // carries mode and speed 0 with the last direction, 180.
            root.SendMessage("OnDrag", new Vector2(-100, -25));
            root.SendMessage("OnPress", false);
            // Three 1301 packets: head, uint 0, byte mode, byte speed step, ushort direction.
            byte[] all = new byte[36];
            server.ReceiveTimeout = 5000;
            // Receive can return part of the data, so it loops until all 36 bytes are in; each
            // call times out after 5 s.
            for (int got = 0; got < all.Length; got += server.Receive(all, got, all.Length - got, SocketFlags.None))
            {
            }
            World.socket.Close();
            // Offsets 8, 9 and 10 of each 12-byte packet hold mode, speed step and direction. The
            // drag (0, 25) gives 1, 50, 90, and (-100, -25) gives 1, 100, 180.
            Assert.Equal("1,50,90 1,100,180 0,0,180", string.Join(" ", Enumerable.Range(0, 3).Select(i => all[i * 12 + 8] + "," + all[i * 12 + 9] + "," + BitConverter.ToUInt16(all, i * 12 + 10))));
        }
    }

    [Fact]
    public void MoveCorrectionGoesThroughSceneManager()
    {
        SceneManager scene = SceneManager.Instance;
        scene.IsSceneLoaded = true;
        scene.EntityAdd(new PlayerInfoData { idRole = 101, idOwner = 7, dwBaseLook = 120001, dwWeight = 1000, usPosX = 1000, usPosY = 2000, name = "Me" });
        scene.EntityAdd(new MonsterInfoData { id = 401, idOwner = 150001, weight = 100, usPosX = 500, usPosY = 500, ucTypeType = 2 });
        // With no idOwner and no type, this monster is a light.
        scene.EntityAdd(new MonsterInfoData { id = 301, weight = 100, usPosX = 500, usPosY = 500 });
        // 1302: ball 101 up from (12, 21) at 2/s; spore 401 and light 301 to (8, 5).
        BinaryWriter w = new BinaryWriter(new MemoryStream());
        w.Write(0u); // packet head
        // The count byte 3 matches the three 20-byte Move entries that follow.
        w.Write((byte)3);
        w.Write((byte)0);
        w.Write((ushort)0);
        Move(w, 101, 1, 200, 90, 1200, 2100);
        Move(w, 401, 0, 0, 0, 800, 500);
        Move(w, 301, 0, 0, 0, 800, 500);
        typeof(SceneManager).Assembly.GetType("Com.Net.MsgMoveEx").GetMethod("Get_MsgMoveEx")
            .Invoke(null, new object[] { new NetData(((MemoryStream)w.BaseStream).ToArray()) });

        EntityMyself ball = scene.GetEntity<EntityMyself>(101);
        // The handler snaps the own ball straight to the packet's position.
        Assert.Equal(new Vector3(12, 21, 0), ball.controller.transform.position);
        // Only the own ball is counted as a collected move; the spore and the light are not.
        Assert.Equal(1, World.myself.moveCollectCount);
        PlayerLoop.Frame();
        Stopwatch clock = Stopwatch.StartNew();
        // Twenty 20 ms steps, each a frame plus a scene Update, give roughly 0.4 s of motion.
        for (int i = 0; i < 20; i++)
        {
            Thread.Sleep(20);
            PlayerLoop.Frame();
            scene.Update();
        }
        // Moving up keeps X at 12. Y has risen at least 0.2, and by no more than 2 per elapsed
        // second beyond 21.1.
        Assert.Equal(12f, ball.X);
        Assert.InRange(ball.Y, 21.2f, 21.1f + 2 * (float)clock.Elapsed.TotalSeconds);
        // The spore takes x 8 from the packet, while the light stays at x 5.
        Assert.Equal(8f, scene.GetEntity(401).X);
        Assert.Equal(5f, scene.GetEntity(301).X);
    }

    /// <summary>
    /// Writes a 20-byte entry: id, mode, a zero byte, then speed, dir twice, and x and y twice.
    /// </summary>
    static void Move(BinaryWriter w, uint id, byte mode, ushort speed, ushort dir, ushort x, ushort y)
    {
        w.Write(id);
        w.Write(mode);
        w.Write((byte)0);
        foreach (ushort v in new[] { speed, dir, dir, x, y, x, y })
        {
            w.Write(v);
        }
    }
}
