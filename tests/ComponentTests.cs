/*
 * Each test builds a few objects in its own Scene and attaches one game component. It then drives
 * the component with scene.Frames, given a frame count and, where stated, seconds per frame, or
 * with scene.Until, which runs frames until a condition holds and reports whether it did.
 * Positions, shader vectors, active flags, callbacks and logs are checked against values worked
 * out by hand from the inputs. The using block disposes the Scene after each test, but statics
 * such as ActorPlaneShadow.open, UIButton.current and Application.logMessageReceived are shared,
 * so the tests that touch them reset them or unsubscribe.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvtaRen;
using UnityEngine;
using Xunit;
using A = AccountType;
using D = ClientDeviceType;
using P = UnityEngine.RuntimePlatform;

public class PressEndReceiver : MonoBehaviour
{
    public GameObject from;
    void OnPressEnd(GameObject go) { from = go; }
}

public class ComponentTests
{
    /// <summary>
    /// Passes when the two points lie within 0.001 of each other, so rounded expectations such as
    /// 0.8660 can match.
    /// </summary>
    static void Near(Vector3 e, Vector3 a) { Assert.True((e - a).magnitude < 1e-3f, "expected " + e + " got " + a); }

    /// <summary>
    /// Vector4 values pass when their printed forms agree, which absorbs small rounding differences
    /// such as 0.7071 against a unit diagonal.
    /// </summary>
    static void Near(Vector4 e, Vector4 a) { Assert.Equal(e.ToString(), a.ToString()); }

    static Camera MainCamera(Scene scene)
    {
        GameObject go = scene.Add("camera");
        go.tag = "MainCamera";
        return go.AddComponent<Camera>();
    }

    [Fact]
    public void ActorPlaneShadowDirectionOpenAndFollow()
    {
        using (var scene = new Scene())
        {
            Camera cam = MainCamera(scene);
            cam.transform.position = new Vector3(1, 2, 3);
            cam.transform.rotation = Quaternion.Euler(0, 90, 0);
            var shadow = scene.Add("shadow").AddComponent<ActorPlaneShadow>();
            // Adding the component publishes _ProjectDir before any frame runs: (0,-1,1) scaled to
            // length 1, with none of the camera's facing, which is +x after the 90° yaw.
            Near(new Vector4(0, -0.7071f, 0.7071f, 0), Shader.GetGlobalVector("_ProjectDir"));
            // The static setter writes the global at once, without a frame.
            ActorPlaneShadow.SetShadowDirection(Vector3.down);
            Near(new Vector4(0, -1, 0, 0), Shader.GetGlobalVector("_ProjectDir"));
            scene.Frames(1);
            // After a frame the shadow sits 10 along the camera's forward and 1 against its up:
            // (1,2,3) + 10·(1,0,0) − (0,1,0) = (11,1,3).
            Near(new Vector3(11, 1, 3), shadow.transform.position);
            cam.transform.rotation = Quaternion.Euler(-90, 0, 0);
            scene.Frames(1);
            // A pitch of −90° turns forward to (0,1,0) and up to (0,0,−1): (1,2,3) + (0,10,0) +
            // (0,0,1) = (1,12,4).
            Near(new Vector3(1, 12, 4), shadow.transform.position);
            ActorPlaneShadow.open = false;
            // Clearing the static switch disables the component that already exists, and the
            // position below stays put while it is disabled.
            Assert.False(shadow.enabled);
            cam.transform.position = Vector3.zero;
            scene.Frames(1);
            Near(new Vector3(1, 12, 4), shadow.transform.position);
            // This also restores the shared switch for any later test.
            ActorPlaneShadow.open = true;
            Assert.True(shadow.enabled);
            scene.Frames(1);
            // Re-enabled, it follows again: (0,0,0) + (0,10,0) + (0,0,1).
            Near(new Vector3(0, 10, 1), shadow.transform.position);
        }
    }

    [Fact]
    public void ActRotatorExampleTurnsAboutY()
    {
        using (var scene = new Scene())
        {
            var rotator = scene.Add("rotator").AddComponent<ActRotatorExample>();
            rotator.speed = 30f;
            scene.Frames(10, 0.1f);
            // 10 frames of 0.1 s at 30 °/s turn it 30° about Y, so forward is (sin 30°, 0, cos
            // 30°) = (0.5, 0, 0.8660).
            Near(new Vector3(0.5f, 0, 0.8660f), rotator.transform.forward);
        }
    }

    [Fact]
    public void BeforeTheBattlePlaysInTurnThenFinishes()
    {
        using (var scene = new Scene())
        {
            var battle = scene.Add("battle").AddComponent<BeforeTheBattle>();
            var elements = battle.mPlayQueue = new BeforeTheBattle.BElement[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject go = scene.Add("e" + i, battle.transform);
                // Elements start inactive; Play must activate the first one only, and the next one
                // after the first one's tweens end.
                go.SetActive(false);
                var e = elements[i] = new BeforeTheBattle.BElement { alpha = go.AddComponent<TweenAlpha>(), scale = go.AddComponent<TweenScale>() };
                e.alpha.from = 0f;
                e.scale.from = Vector3.zero;
                e.alpha.duration = e.scale.duration = 0.5f;
            }
            int finished = 0;
            battle.OnFinish = () => finished++;
            battle.Play(true);
            Assert.True(elements[0].alpha.gameObject.activeSelf);
            Assert.False(elements[1].alpha.gameObject.activeSelf);
            // 26 frames of 0.02 s make 0.52 s, just past the first element's 0.5 s tweens, so it
            // has reached full alpha and scale and the second one has started.
            scene.Frames(26, 0.02f);
            Assert.Equal(1f, elements[0].alpha.value);
            Near(Vector3.one, elements[0].scale.transform.localScale);
            Assert.True(elements[1].alpha.gameObject.activeSelf);
            Assert.Equal(0, finished);
            // 50 more frames give the second element 1 s, twice its 0.5 s; by then OnFinish has
            // run once and every element and the battle object are inactive.
            scene.Frames(50, 0.02f);
            Assert.Equal(1, finished);
            Assert.Equal(1f, elements[1].alpha.value);
            Assert.False(elements[0].alpha.gameObject.activeSelf || elements[1].alpha.gameObject.activeSelf || battle.gameObject.activeSelf);

            // With an empty queue Play finishes inside the call: OnFinish runs on the shared
            // counter and the object deactivates, with no frame stepped.
            var empty = scene.Add("empty").AddComponent<BeforeTheBattle>();
            empty.mPlayQueue = new BeforeTheBattle.BElement[0];
            empty.OnFinish = () => finished++;
            empty.Play(true);
            Assert.Equal(2, finished);
            Assert.False(empty.gameObject.activeSelf);
        }
    }

    [Fact]
    public void ClientCanCloseLogoAfterTwoSeconds()
    {
        using (var scene = new Scene())
        {
            var client = scene.Add("client").AddComponent<Client>();
            GameObject logo = client.logo = scene.Add("logo");
            // 20 frames of 0.1 s make 2 s and the flag is still false; two more frames, reaching
            // 2.2 s, set it.
            scene.Frames(20, 0.1f);
            Assert.False(client.canCloseLogo);
            scene.Frames(2, 0.1f);
            Assert.True(client.canCloseLogo);
            client.CloseLoGo();
            // The reference itself is not null, but UnityEngine.Object's == treats a destroyed
            // object as null, so CloseLoGo must destroy the logo at once, with no frame in
            // between.
            Assert.True(logo == null);
        }
    }

    [Fact]
    public void ClipParticleOnUIPanelClipsOncePerReClip()
    {
        using (var scene = new Scene())
        {
            var panel = scene.Add("panel").AddComponent<UIPanel>();
            panel.hasClipping = true;
            panel.finalClipRegion = new Vector4(0, 0, 200, 100);
            // The region (0,0,200,100) is a 200 by 100 rectangle centred on the panel; scaled by
            // 0.01 and placed at (1,2), it covers x 0..2 and y 1.5..2.5 in world units.
            panel.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            panel.transform.position = new Vector3(1, 2, 0);
            GameObject fx = scene.Add("fx", panel.transform);
            var on = scene.Add("on", fx.transform).AddComponent<MeshRenderer>();
            GameObject hidden = scene.Add("hidden", fx.transform);
            var inactive = hidden.AddComponent<MeshRenderer>();
            hidden.SetActive(false);
            var off = scene.Add("off", fx.transform).AddComponent<MeshRenderer>();
            off.enabled = false;
            var clip = fx.AddComponent<ClipParticleOnUIPanel>();
            scene.Frames(1);
            // The renderer on an inactive object is switched too; the disabled one keeps its
            // default Standard shader.
            foreach (Renderer r in new Renderer[] { on, inactive })
            {
                Assert.Equal("Bleach/Particles Additive Area Clip", r.material.shader.name);
                // _Area holds xMin, yMin, xMax and yMax of that world rectangle.
                Near(new Vector4(0, 1.5f, 2, 2.5f), r.material.GetVector("_Area"));
            }
            Assert.Equal("Standard", off.material.shader.name);
            panel.transform.position = new Vector3(2, 2, 0);
            scene.Frames(2);
            // Moving the panel to x 2 does not by itself change _Area: the area is written once,
            // not on every frame.
            Near(new Vector4(0, 1.5f, 2, 2.5f), on.material.GetVector("_Area"));
            clip.ReClip();
            scene.Frames(1);
            // After ReClip and one frame, the area follows the panel: x 1..3, with y unchanged.
            Near(new Vector4(1, 1.5f, 3, 2.5f), on.material.GetVector("_Area"));
        }
    }

    [Fact]
    public void ExportCoordinatesLogsEachChildMesh()
    {
        using (var scene = new Scene())
        {
            GameObject root = scene.Add("root");
            root.transform.position = new Vector3(1, 0, 0);
            // World positions are the root's (1,0,0) plus the local ones: a at (1,2,3) and b at
            // (5,5,6).
            scene.Add("a", root.transform).AddComponent<MeshRenderer>().transform.localPosition = new Vector3(0, 2, 3);
            scene.Add("b", root.transform).AddComponent<MeshRenderer>().transform.localPosition = new Vector3(4, 5, 6);
            var logs = new List<string>();
            Application.LogCallback log = (c, s, t) => logs.Add(c);
            Application.logMessageReceived += log;
            // The handler is removed before any frame, so the coordinates are logged while
            // AddComponent runs: one message with a line per child mesh, giving the name and
            // tab-separated x, y and z, and no line for the root.
            root.AddComponent<ExportCoordinates>();
            Application.logMessageReceived -= log;
            Assert.Equal(new[] { "a\t1\t2\t3\nb\t5\t5\t6\n" }, logs);
        }
    }

    [Fact]
    public void FlyCamFliesThroughWaypointsInOrder()
    {
        using (var scene = new Scene())
        {
            GameObject path = scene.Add("path");
            var points = new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 80), new Vector3(80, 0, 80), new Vector3(80, 0, 0) };
            // The loop starts at 1 because points[0], the origin, gets no child: it is where the
            // path object itself stays.
            for (int i = 1; i < points.Length; i++) scene.Add("p" + i, path.transform).transform.position = points[i];
            path.AddComponent<WaypointCam>();
            var cam = MainCamera(scene).gameObject.AddComponent<FlyCam>();
            // The camera starts 20 units behind point 0 on z.
            cam.transform.position = new Vector3(0, 0, -20);
            cam.rotateSpeed = 5;
            cam.moveSpeed = 20;
            var visits = new List<int>();
            // The loop stops after six visits or 4000 frames, so a camera that never arrives fails
            // on the sequence instead of hanging.
            for (int f = 0; f < 4000 && visits.Count < 6; f++)
            {
                scene.Frames(1);
                for (int i = 0; i < points.Length; i++)
                    if ((cam.transform.position - points[i]).magnitude < 10 && (visits.Count == 0 || visits[visits.Count - 1] != i)) visits.Add(i);
            }
            Assert.Equal(new[] { 0, 1, 2, 3, 0, 1 }, visits);
        }
    }

    [Fact]
    public void LODHelperGivesRenderersLODGroups()
    {
        using (var scene = new Scene())
        {
            var helper = scene.Add("lod").AddComponent<LODHelper>();
            helper.percents = new[] { 0.6f, 0.3f, 0.1f };
            var a = scene.Add("a", helper.transform).AddComponent<MeshRenderer>();
            var b = scene.Add("b", helper.transform).AddComponent<MeshRenderer>();
            // Excute runs twice through SendMessage; the single LODGroup found below shows that
            // the second run adds no second group.
            helper.SendMessage("Excute");
            helper.SendMessage("Excute");
            foreach (Renderer r in new Renderer[] { a, b })
            {
                Assert.Single(r.gameObject.GetComponentsInChildren<LODGroup>());
                LOD[] lods = r.GetComponent<LODGroup>().GetLODs();
                Assert.Equal(new[] { 0.6f, 0.3f, 0.1f }, Array.ConvertAll(lods, l => l.screenRelativeTransitionHeight));
                // Each renderer has its own group, with one LOD per percent and that renderer
                // alone in each LOD.
                Assert.All(lods, l => Assert.Same(r, Assert.Single(l.renderers)));
            }
        }
    }

    [Fact]
    public void MoveTextureUVOffsetFollowsTime()
    {
        using (var scene = new Scene())
        {
            var mover = scene.Add("uv").AddComponent<MoveTextureUV>();
            mover.myTexture = mover.gameObject.AddComponent<UITexture>();
            mover.moveX = 0.5f;
            mover.moveY = -2f;
            scene.Frames(3, 0.1f);
            // The expectation uses Time.time after the three 0.1 s frames rather than 0.3, so
            // float rounding in the sum cannot break the exact match: the rect is (0.5t, −2t, 1,
            // 1).
            Assert.Equal(new Rect(0.5f * Time.time, -2f * Time.time, 1, 1), mover.myTexture.uvRect);
        }
    }

    [Fact]
    public void UIButtonActivateSetsTheTargetOnClick()
    {
        using (var scene = new Scene())
        {
            var button = scene.Add("button").AddComponent<UIButtonActivate>();
            GameObject target = scene.Add("target");
            // A click with no target yet must not throw.
            button.SendMessage("OnClick");
            button.target = target;
            button.state = false;
            // With state false, a click deactivates the target.
            button.SendMessage("OnClick");
            Assert.False(target.activeSelf);
        }
    }

    [Fact]
    public void UIButtonPressFiresOnceWhenHeldLongEnough()
    {
        using (var scene = new Scene())
        {
            // The static may be left over from another test.
            UIButton.current = null;
            var button = scene.Add("button").AddComponent<UIButtonPress>();
            var receiver = (button.dragTarget = scene.Add("drag")).AddComponent<PressEndReceiver>();
            int fired = 0;
            EventDelegate.Add(button.onPress, () => fired++, false);
            scene.Frames(1);
            button.SendMessage("OnPress", true);
            Assert.Equal(UIButton.State.Pressed, button.state);
            // After a 0.4 s hold the press has not fired; at 0.7 s it has fired once, so the
            // required hold time lies between the two.
            scene.Frames(4, 0.1f);
            Assert.Equal(0, fired);
            scene.Frames(3, 0.1f);
            Assert.Equal(1, fired);
            // Holding on does not fire it again.
            scene.Frames(10, 0.1f);
            Assert.Equal(1, fired);
            button.SendMessage("OnPress", false);
            Assert.Equal(UIButton.State.Normal, button.state);
            // Releasing sends OnPressEnd to dragTarget with the button's own object.
            Assert.Same(button.gameObject, receiver.from);

            button.SendMessage("OnPress", true);
            scene.Frames(2, 0.1f);
            // A drag during the press cancels it: the release below sends no OnPressEnd, and the
            // 0.2 s hold fires nothing.
            button.SendMessage("OnDrag", new Vector2(1, 0));
            receiver.from = null;
            button.SendMessage("OnPress", false);
            Assert.Null(receiver.from);
            button.isEnabled = false;
            // A press while disabled starts no hold, so a further second of frames leaves the
            // count at 1.
            button.SendMessage("OnPress", true);
            button.isEnabled = true;
            scene.Frames(10, 0.1f);
            Assert.Equal(1, fired);
        }
    }

    [Fact]
    public void ConvertorsMapAsTheirSwitchesSay()
    {
        // Inputs outside each switch fall back to a default: AT_Unknown for an unknown name,
        // "Internal" for AT_Unknown and AT_Count, CDT_Unknown for LinuxPlayer, and LAN for "Test"
        // and for null, which must not throw.
        Assert.Equal(new[] { A.AT_Internal, A.AT_Business, A.AT_SohaGame, A.AT_Unknown },
            Array.ConvertAll(new[] { "Internal", "Business", "SohaGame", "nobody" }, AccountTypeConvertor.convertFromName));
        Assert.Equal(new[] { "Internal", "Business", "SohaGame", "Internal", "Internal" },
            Array.ConvertAll(new[] { A.AT_Internal, A.AT_Business, A.AT_SohaGame, A.AT_Unknown, A.AT_Count }, AccountTypeConvertor.convertFromType));
        var platforms = new[] { P.OSXEditor, P.OSXDashboardPlayer, P.WindowsEditor, P.OSXWebPlayer,
            P.IPhonePlayer, P.Android, P.NaCl, P.FlashPlayer, P.PS3, P.XBOX360, P.LinuxPlayer };
        Assert.Equal(new[] { D.CDT_MacOS, D.CDT_MacOS, D.CDT_Windows, D.CDT_WebPlayer, D.CDT_IOS,
            D.CDT_Android, D.CDT_Chrome, D.CDT_Flash, D.CDT_PS3, D.CDT_XBOX360, D.CDT_Unknown },
            Array.ConvertAll(platforms, AccountTypeConvertor.convertDeviceType));
        Assert.Equal(new[] { EditionType.CD, EditionType.LAN, EditionType.BJ, EditionType.LAN, EditionType.LAN },
            Array.ConvertAll(new[] { "CD", "LAN", "BJ", "Test", null }, EditionTypeConvertor.convertFromName));
    }

    [Fact]
    public void FormatterRoundTripsARecord()
    {
        var desc = new ActorDesc { name = "hero", id = 7, radius = 0.5f, vfxGroup = VisualEffectGroup.BossNpc, queue = eAssetLoadQueue.Slow,
            allParts = new[] { new ActorPartMeshDesc { abName = "body.ab", resName = "body" } } };
        // The two records are compared member by member, down into the part array, so every field
        // set here must survive the round trip.
        Assert.Equivalent(desc, Formatter.Deserialize(Formatter.Serialize(desc)), true);
    }

    [Fact]
    public void CopyDirectoryCopiesUnderItsOwnName()
    {
        using (var scene = new Scene())
        {
            // The source ends in folder b, and the copy must land under dest/b, keeping the source
            // folder's name.
            string src = Path.Combine(scene.Folder, "a", "b"), dest = Path.Combine(scene.Folder, "c");
            Directory.CreateDirectory(Path.Combine(src, "d"));
            foreach (string n in new[] { "x", "d/y", "d/z" }) File.WriteAllText(Path.Combine(src, n + ".txt"), n);
            var counts = new List<string>();
            var names = new List<string>();
            GlobalFun.CopyDirectory(src, dest, (n, total, file) => { counts.Add(n + "/" + total); names.Add(Path.GetFileName(file)); });
            Assert.Equal("x", File.ReadAllText(Path.Combine(dest, "b", "x.txt")));
            Assert.Equal("d/z", File.ReadAllText(Path.Combine(dest, "b", "d", "z.txt")));
            // Sorted so the order of the reports does not matter. Every report has a total of 2,
            // even the one for x.txt, the only file in the top folder.
            counts.Sort();
            names.Sort();
            Assert.Equal(new[] { "1/2", "1/2", "2/2" }, counts);
            Assert.Equal(new[] { "x.txt", "y.txt", "z.txt" }, names);
        }
    }

    [Fact]
    public void DownLoadMgrCompletesInOrderWithProgress()
    {
        using (var scene = new Scene())
        {
            Func<string, string> f = n => Path.Combine(scene.Folder, n);
            File.WriteAllBytes(f("a.bin"), new byte[200000]);
            File.WriteAllBytes(f("b.bin"), new byte[300]);
            var done = new List<string>();
            var progress = new List<string>();
            var threads = new HashSet<int>();
            // The test thread's id; every callback must arrive on it.
            int main = Environment.CurrentManagedThreadId;
            Action<DownLoadMgr.Task, System.Net.DownloadProgressChangedEventArgs> onProgress = (t, e) =>
                { threads.Add(Environment.CurrentManagedThreadId); progress.Add(Path.GetFileName(t._localPath) + e.BytesReceived); };
            Action<bool, DownLoadMgr.Task> onDone = (ok, t) => { threads.Add(Environment.CurrentManagedThreadId); done.Add(ok + " " + Path.GetFileName(t._localPath)); };
            Player.Frame(0f);
            DownLoadMgr.Instance.AddTask(new Uri(f("a.bin")).AbsoluteUri, f("a.out"), onProgress, onDone);
            DownLoadMgr.Instance.AddTask(new Uri(f("b.bin")).AbsoluteUri, f("b.out"), onProgress, onDone);
            // This source does not exist and has no progress callback; it must still complete,
            // with false.
            DownLoadMgr.Instance.AddTask(new Uri(f("none.bin")).AbsoluteUri, f("n.out"), null, onDone);
            // Until runs frames until all three completions arrive, and they must arrive in the
            // order the tasks were added.
            Assert.True(scene.Until(() => done.Count == 3));
            Assert.Equal(new[] { "True a.out", "True b.out", "False n.out" }, done);
            Assert.Equal(200000, new FileInfo(f("a.out")).Length);
            // The last two progress reports give each file's full size, a's before b's.
            Assert.Equal(new[] { "a.out200000", "b.out300" }, progress.GetRange(progress.Count - 2, 2));
            // Progress and completion callbacks are both delivered on the test thread, which runs
            // the frames, and not on a download thread.
            Assert.Equal(new HashSet<int> { main }, threads);
        }
    }
}
