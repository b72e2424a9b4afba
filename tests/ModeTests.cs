/*
 * Tests Trace Line (scene 2) and Paint the Shape (scene 3). Start builds a scene, and Lines sets
 * the pixel counters that points come from. MasterStreams records what the master's view writes
 * during and after a round. Those recordings are then played back to guest and gallery clients
 * through ReceiveStream, to check results, retry and gaze distance. Other tests cover players
 * leaving, watchers being sent to the title, gallery resets and the damage flash.
 */
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ModeTests
{
    /// <summary>
    /// Builds scene 2 or 3 for a role. For the master it also lets a guest join and runs one more
    /// frame.
    /// </summary>
    static Stage Start(int scene, Role role = Role.Master)
    {
        Play.Fresh();
        var s = scene == 2 ? Scenes.TraceLine(role) : Scenes.PaintShape(role);
        s.Frame();
        if (role == Role.Master) { s.GuestJoins(); s.Frame(); }
        return s;
    }

    static void Lines(int black1, int black2)
    {
        // Fixes the total at 1000 black pixels, so the counters read as parts of a thousand.
        VariableScripts.BlackPixelCount = 1000;
        VariableScripts.BlackCounter_1P = black1;
        VariableScripts.BlackCounter_2P = black2;
    }

    /// <summary>What the master of Paint the Shape writes while the round is played, then when it has finished.</summary>
    static (object[] playing, object[] finished) MasterStreams(System.Action set)
    {
        var s = Start(3);
        VariableScripts.GameStart = true;
        set();
        s.Frame();
        // The written values are cloned, because the same entry is read again after the next
        // frame.
        var playing = (object[])PhotonServer.Written[s.View].Clone();
        VariableScripts.GameStart = false;
        VariableScripts.GameFinish = true;
        s.Frame();
        return (playing, PhotonServer.Written[s.View]);
    }

    [Fact]
    public void TraceLineEndsWhenBothReachTheGoal()
    {
        var s = Start(2);
        // Both players signal stand-by, the option canvas opens, and both confirm before the round
        // can start.
        s.Click("StandByOKBtn");
        s.FromOther("RPC_StandByOK_S_bool");
        Assert.True(s.RunUntil(() => s.Get<Canvas>("optionCanvas").enabled, 10f));
        s.Click("OKBtn");
        s.FromOther("RPC_SetPlayer_StatesSecond", true);
        s.Frame();
        Assert.Equal("Trace Line!", s.Text("traceLineText").text);
        Assert.True(s.RunUntil(() => VariableScripts.GameStart, 10f));
        // Points grow in proportion to the count: 300 of 1000 gives 41.0P, and in the test below
        // 500 gives 68.4P at brush 1.
        s.Run(10f, () => Lines(300, 200));
        Assert.Equal("41.0P", s.Text("colorRatioText_1P").text);
        // One player at the goal does not end the round, so the clock keeps running.
        Stage.CubeOf(1).EndPosMove();
        s.Run(1f);
        Assert.True(VariableScripts.PlayerGoal_1P);
        Assert.NotEqual("0.0s", s.Text("GameTimeText").text);
        // The second arrival places 2P's cube at its end position, and the next frame shows
        // "Finish!".
        Stage.CubeOf(2).EndPosMove();
        Assert.Equal(new Vector3(-7.5f, 0.25f, 2.6f), Stage.CubeOf(2).transform.position);
        s.Frame();
        Assert.Equal("Finish!", s.Text("countdownText").text);
        float left = VariableScripts.GameTime;
        // The remaining time is frozen once the round ends.
        Play.ToResult(s, 0f, 0f, 10f);
        Assert.Equal(left, VariableScripts.GameTime);
        Assert.Equal("YOU WIN!", s.Text("countdownText").text);
        Assert.Equal(("41.0P", "27.3P"), (s.Text("resultcolorRatioText_1P").text, s.Text("resultcolorRatioText_2P").text));
        Assert.Equal(("- Painter -", "- Guest -"), (s.Text("resultMineText_1P").text, s.Text("resultMineText_2P").text));
        Assert.Empty(Debug.Errors);
    }

    /// <summary>
    /// The same 500 pixels are worth more with a smaller brush, from 44.4P at 1.5 up to 100.0P at
    /// 0.5.
    /// </summary>
    [Theory]
    [InlineData(1.5f, "44.4P")]
    [InlineData(1.25f, "53.3P")]
    [InlineData(1f, "68.4P")]
    [InlineData(0.75f, "91.4P")]
    [InlineData(0.5f, "100.0P")]
    public void TraceLinePointsWeighTheBrushSize(float brush, string points)
    {
        var s = Start(2);
        s.Script<PaintShapeManager>().ClickedBrushSizeBtn(brush);
        Play.ToStart(s, remote: true);
        s.Run(0.3f, () => Lines(500, 0));
        Assert.Equal(points, s.Text("colorRatioText_1P").text);
        Assert.Equal("0.0P", s.Text("colorRatioText_2P").text);
    }

    [Fact]
    public void PaintTheShapePointsCountWhiteLessOtherOnHalfTheCanvas()
    {
        var s = Start(3);
        Play.ToStart(s, remote: true);
        // Half the canvas is 5000. 1P gets (2000 − 500) / 5000 = 30.0P, and 2P's 100 − 900 is
        // below zero, so it shows 0.0P.
        s.Run(0.3f, () =>
        {
            VariableScripts.MaxPixel = 10000;
            VariableScripts.WhiteCounter_1P = 2000; VariableScripts.OtherCounter_1P = 500;
            VariableScripts.WhiteCounter_2P = 100; VariableScripts.OtherCounter_2P = 900;
        });
        Assert.Equal(("30.0P", "0.0P"), (s.Text("colorRatioText_1P").text, s.Text("colorRatioText_2P").text));
    }

    [Fact]
    public void ResultIsToldToEachRole()
    {
        // 2P's 3000 white pixels make the guest the winner.
        var (playing, finished) = MasterStreams(() => { VariableScripts.WhiteCounter_2P = 3000; VariableScripts.MaxPixel = 10000; });
        foreach (var role in new[] { Role.Guest, Role.Gallery })
        {
            var s = Start(3, role);
            PhotonServer.ReceiveStream(s.View, s.Master, playing);
            s.Frame();
            PhotonServer.ReceiveStream(s.View, s.Master, finished);
            Assert.True(s.RunUntil(() => s.Text("countdownText").text.Contains("WIN"), 5f));
            // The guest sees "YOU WIN!" and may retry, while the gallery sees the winner named in
            // yellow and has no retry button.
            Assert.Equal(role == Role.Guest ? "YOU WIN!" : "<color=#FFFF00>Guest WIN!</color>", s.Text("countdownText").text);
            Assert.Equal(role == Role.Guest, s.Get<GameObject>("retryBtn").activeSelf);
        }
    }

    [Fact]
    public void AfterTheGuestsRetryItsGazeDistanceIsThatOfTheNewRound()
    {
        // With both stand-by flags set in the recorded stream, the guest's retry can start a new
        // round.
        var (playing, finished) = MasterStreams(() => VariableScripts.StandByOK_bool_1P = VariableScripts.StandByOK_bool_2P = true);
        var s = Start(3, Role.Guest);
        PhotonServer.ReceiveStream(s.View, s.Master, playing);
        s.Run(1f);
        PhotonServer.ReceiveStream(s.View, s.Master, finished);
        Assert.True(s.RunUntil(() => s.Get<GameObject>("retryBtn").activeSelf, 10f));
        s.Click("retryBtn");
        Assert.Equal(new object[] { true }, Play.Sent("RPCFunc"));   // the guest's retry reaches the master
        s.Frame();
        PhotonServer.ReceiveStream(s.View, s.Master, playing);
        int step = 0;   // the guest's gaze moves 10 px a frame for 10 frames
        s.Run(1f, () => Input.mousePosition = new Vector3(10f * step++, 0f));
        PhotonServer.ReceiveStream(s.View, s.Master, finished);
        Assert.True(s.RunUntil(() => s.Text("totalDistanceText").text != "", 10f));
        // The positions 0, 10, …, 90 make nine 10 px steps, so 90 px: only the new round's gaze is
        // counted.
        Assert.Equal("Gaze Distance\n90[px]", s.Text("totalDistanceText").text);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(3)]
    public void AWatcherLeftAloneGoesToTheTitle(int scene)
    {
        Play.Fresh();
        var s = scene == 1 ? Scenes.Battle(Role.Gallery) : Scenes.PaintShape(Role.Gallery);
        s.Frame();
        // When both players leave, the watcher is flagged to exit, loads scene 0 and leaves the
        // room within 0.2 s.
        PhotonServer.RemoteLeave(s.Guest);
        PhotonServer.RemoteLeave(s.Master);
        Assert.True(TitleManager.ForceExitFlag_bool);
        s.Run(0.2f);
        Assert.Equal(0, SceneManager.LastLoadedIndex);
        Assert.False(PhotonNetwork.inRoom);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void PaintTheShapeFlashesWhenTheOtherCounterRises()
    {
        var s = Start(3);
        Play.ToStart(s, remote: true);
        var damage = s.Get<Image>("damageImage");
        s.Frame();
        Assert.Empty(s.Get<AudioSource>("DamageSEObject").Played);
        VariableScripts.OtherCounter_1P = 5;
        s.Frame();
        // A rise in the own Other counter sets the damage image to full alpha and plays one damage
        // sound.
        Assert.Equal(1f, damage.color.a);
        Assert.Single(s.Get<AudioSource>("DamageSEObject").Played);
        VariableScripts.OtherCounter_1P = 9;   // while it plays, no second flash
        s.Run(0.5f);
        Assert.Single(s.Get<AudioSource>("DamageSEObject").Played);
        // By 1.8 s after the flash, the alpha has faded to 0 or below.
        s.Run(1.3f);
        Assert.True(damage.color.a <= 0f);
        VariableScripts.OtherCounter_2P = 9;   // the other player's counter is not mine
        VariableScripts.OtherCounter_1P = 12;
        s.Frame();
        Assert.Equal(2, s.Get<AudioSource>("DamageSEObject").Played.Count);
    }

    [Fact]
    public void PaintTheShapeRetryAndLeaving()
    {
        var s = Start(3);
        Play.ToStart(s, remote: true);
        // White is held at 800 every step until the retry button appears, within 80 s.
        Assert.True(s.RunUntil(() => s.Get<GameObject>("retryBtn").activeSelf, 80f, () => VariableScripts.WhiteCounter_1P = 800));
        s.Click("retryBtn");
        s.Frame();
        // After the retry, the clock is back at 60.0s, points at 0.0P and the countdown is empty,
        // and this client is already stand-by.
        Assert.Equal(("60.0s", "0.0P", ""), (s.Text("GameTimeText").text, s.Text("colorRatioText_1P").text, s.Text("countdownText").text));
        Assert.Equal("Waiting for Player...", s.Text("waitingText").text);
        Assert.True(VariableScripts.StandByOK_bool_1P);

        PhotonServer.RemoteLeave(s.Guest);
        // The guest's leaving empties the 2P name in the room and on the label.
        Assert.Equal("", PhotonNetwork.room.CustomProperties[VariableScripts.KEY_PLAYERNAME_2P]);
        Assert.Equal("-  -", s.Text("mineText_2P").text);

        s = Start(3, Role.Guest);
        PhotonServer.RemoteLeave(s.Master);
        // the guest takes the 1P place: its name moves to 1P and the 2P place is empty
        Assert.Equal("Guest", PhotonNetwork.room.CustomProperties[VariableScripts.KEY_PLAYERNAME_1P]);
        Assert.Equal(("- Guest -", "-  -"), (s.Text("mineText_1P").text, s.Text("mineText_2P").text));
        s.Frame();
        // After the master leaves, the guest becomes the master client.
        Assert.True(PhotonNetwork.isMasterClient);

        // a watcher resets once for the master's retry, though the master's flag keeps coming until the answer arrives
        s = Start(3, Role.Gallery);
        // Finds the PhotonView that observes PaintShapeManager, the one the master's retry flag
        // arrives on.
        var managerView = s.Scripts.GetComponents<PhotonView>().First(v => v.ObservedComponents.Contains(s.Script<PaintShapeManager>()));
        // Three frames of a true flag send the reset only once.
        for (int i = 0; i < 3; i++) { PhotonServer.ReceiveStream(managerView, s.Master, true); s.Frame(); }
        Assert.Single(PhotonServer.Sent, r => r.Method == "FinishGalleryReset");
        PhotonServer.ReceiveStream(managerView, s.Master, false);   // the answer arrived; the next retry resets again
        PhotonServer.ReceiveStream(managerView, s.Master, true);
        s.Frame();
        Assert.Equal(2, PhotonServer.Sent.Count(r => r.Method == "FinishGalleryReset"));

        // a watcher leaves the room's names to the player who stays: it sends the room nothing
        s = Start(3, Role.Gallery);
        // Counts room-property echoes, to show that the watcher requests no change when the master
        // leaves.
        var echoes = s.Scripts.AddComponent<RoomEchoes>();
        PhotonServer.RemoteLeave(s.Master);
        s.Frame();
        Assert.Equal(0, echoes.Count);

        s = Start(3);
        // The title button loads scene 0 and leaves the room.
        s.Click("titleBtn");
        s.Frame();
        Assert.Equal(0, SceneManager.LastLoadedIndex);
        Assert.False(PhotonNetwork.inRoom);
    }

    /// <summary>Counts the room-property changes the server echoes to this client, its own requests among them.</summary>
    class RoomEchoes : MonoBehaviour
    {
        public int Count;
        void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable changed) => Count++;
    }
}
