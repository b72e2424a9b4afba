/*
 * Checks the battle scene from the three roles, master, guest and gallery watcher: the colour pair
 * and where it shows, the best-of-three round flow, the 42-value state stream, retry, player
 * names, leaving and quitting. Each test builds a scene through Play or Scenes, advances it by
 * frames, and stands in for the other player by feeding RPCs with FromOther and streams with
 * PhotonServer.ReceiveStream. Results are read from named UI elements, the room's custom
 * properties and the static fields of VariableScripts. Those statics and the room outlive a scene,
 * so a test that needs a second scene calls Play.Fresh before building it.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Each test asserts through Assert.Equal on Color values, which goes to the stub's Equals override
/// and so to its epsilon compare; a colour that has passed through float conversions still matches
/// a literal such as 0.9f, 0.1f, 0.2f.
/// </summary>
public class BattleTests
{
    /// <summary>
    /// Maps the 1P colour name the master picks to the 2P name that must come with it; the seven
    /// keys are the only 1P names a pair can be checked for.
    /// </summary>
    static readonly Dictionary<string, string> Pairs = new Dictionary<string, string>
    {
        ["Wasabi"] = "Grape", ["AquaMarine"] = "Cherry", ["Pansy"] = "Carrot", ["Rose"] = "Orange",
        ["Sapphire"] = "Leaf", ["Carrot"] = "Indigo", ["Grass"] = "Mulberry",
    };
    /// <summary>
    /// Built from the VariableScripts statics at each read, with alpha 1 from the Color
    /// constructor's default, so it always reflects the current colour rather than one cached when
    /// the test began.
    /// </summary>
    static Color First => new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
    static Color Second => new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);
    /// <summary>
    /// Takes the second material (index 1) of the player's Stone child; the tests expect the
    /// player's colour there and not on the first material.
    /// </summary>
    static Color StoneColor(int player) => Stage.CubeOf(player).transform.Find("Stone").GetComponent<Renderer>().materials[1].color;

    /// <summary>The master plays rounds with the canvas counting 42 to 31 until the match's buttons show.</summary>
    static void PlayMatch(Stage s)
    {
        Play.ToStart(s, remote: true);
        Play.ToResult(s, 42f, 31f, 300f);
    }

    /// <summary>What the master's VariableScripts writes, after the test set the shared state.</summary>
    static object[] MasterState(System.Action set)
    {
        // The setter runs after the scene is built and before the single frame, so the values it
        // sets are what that frame writes into the master's stream.
        var s = Play.MasterWithGuest();
        set();
        s.Frame();
        return PhotonServer.Written[s.View];
    }

    [Fact]
    public void MasterPicksAColourPairAndEveryDisplayTakesIt()
    {
        var s = Play.MasterWithGuest();
        // A short run gives the master time to choose the pair and write it to the room before the
        // properties are read.
        s.Run(0.3f);
        var props = PhotonNetwork.room.CustomProperties;
        string name1 = (string)props[VariableScripts.PLAYER_INK_COLOR_NAME_1P];
        // Pairs gives the 2P name expected for whichever 1P name was chosen, so the test holds for
        // any of the seven pairs.
        Assert.Equal(Pairs[name1], props[VariableScripts.PLAYER_INK_COLOR_NAME_2P]);
        Assert.Equal(VariableScripts.PlayerColor_2P_B, props[VariableScripts.PLAYER_INK_COLOR_B_2P]);
        Assert.Equal(name1, s.Text("colorName_1P").text);
        Assert.Equal(First, s.Get<Image[]>("playerColor_F")[0].color);
        Assert.Equal(Second, s.Get<Image[]>("playerColor_S")[1].color);
        Assert.Equal(First, s.Get<Image>("InkGauge_1P").color);
        Assert.Equal(Second, s.Get<Image>("InkGauge_2P").color);
        Assert.Equal(First, StoneColor(1));
        Assert.Equal(Second, StoneColor(2));
        // The 2P trail starts at white with alpha 0.1, not at the player colour that the stone and
        // cube carry.
        Assert.Equal(new Color(1f, 1f, 1f, 0.1f), Stage.CubeOf(2).GetComponent<TrailRenderer>().startColor);
        Assert.Equal(Second, Stage.CubeOf(2).GetComponent<PlayerOperation>().m_Color);
    }

    [Theory]
    [InlineData(Role.Guest)]
    [InlineData(Role.Gallery)]
    public void GuestAndGalleryReadTheColoursFromTheRoom(Role role)
    {
        // Chosen so that Pairs sends it to Grape, whose colour is checked through Second below.
        var wasabi = new Color(0.447f, 0.525f, 0.149f);
        var written = MasterState(() =>
        {
            VariableScripts.BrushSize_1P = 1.25f;
            (VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B) = (wasabi.r, wasabi.g, wasabi.b);
        });
        Play.Fresh();
        // Both roles get a fresh scene after Play.Fresh; only the master's written stream is kept
        // from the scene built inside MasterState.
        var s = role == Role.Guest ? Scenes.Battle(Role.Guest) : Scenes.Battle(Role.Gallery);
        s.Run(0.3f);
        Assert.Equal(("Wasabi", "Grape"), (s.Text("colorName_1P").text, s.Text("colorName_2P").text));
        Assert.Equal(new Color(0.337f, 0.145f, 0.431f), Second);
        Assert.Equal(Second, StoneColor(2));
        // Only the guest waits at the stand-by canvas; only the gallery shows the watching text.
        Assert.Equal(role == Role.Guest, s.Get<Canvas>("standByCanvas").enabled);
        Assert.Equal(role == Role.Gallery, s.Get<GameObject>("watchingText_obj").activeSelf);
        // the 1P colour is shown before the master's first stream, and the 1P size it brings lights in that colour
        Assert.Equal(wasabi, s.Get<Image[]>("playerColor_F")[0].color);
        // The stream brings BrushSize_1P of 1.25, and index 3 of the size buttons is the 1.25 one
        // (clicking brushSizeBtn_arr[3] sends 1.25f), so that button takes the 1P colour after the
        // frame.
        PhotonServer.ReceiveStream(s.View, s.Master, written);
        s.Frame();
        Assert.Equal(wasabi, s.Get<System.Collections.Generic.List<Image>>("btnImageList")[3].color);
    }

    [Fact]
    public void UserSelectedColourIsTheMastersOwn()
    {
        Play.Fresh();
        // In user_select mode the master keeps its own chosen colour instead of one from Pairs,
        // and the name written to the room and shown is "UserSelect".
        OptionManager.PlayerColorSelect = new OptionManager.ColorSelect { mode = "user_select", color = new Color(0.9f, 0.8f, 0.1f) };
        var s = Scenes.Battle(Role.Master);
        s.Frame();
        Assert.Equal(new Color(0.9f, 0.8f, 0.1f), First);
        Assert.Equal("UserSelect", PhotonNetwork.room.CustomProperties[VariableScripts.PLAYER_INK_COLOR_NAME_1P]);
        Assert.Equal("UserSelect", s.Text("colorName_1P").text);
        Play.Fresh();
    }

    [Fact]
    public void MasterPlaysBestOfThree()
    {
        var s = Play.MasterWithGuest();
        // With the guest present, the waiting text is empty and the master stands at the stand-by
        // canvas.
        Assert.Equal("", s.Text("waitingText").text);
        Assert.True(s.Get<Canvas>("standByCanvas").enabled);
        Play.ToStart(s, remote: true);
        Assert.Equal("Round 1", s.Text("roundAllTimeText").text);
        var lamps1 = s.Get<Image[]>("winLump_1P_arr");
        // Each frame paints 42 to 31 in 1P's favour, and the master is 1P, so the round ends as a
        // win within 80 seconds of play.
        Assert.True(s.RunUntil(() => s.Text("countdownText").text == "YOU WIN!", 80f, () => Stage.Painted(42f, 31f)));
        Assert.Equal(Color.yellow, lamps1[0].color);
        Assert.True(s.Get<ParticleSystem[]>("winLumpParticle_1P_arr")[0].isPlaying);
        Assert.Equal(1, VariableScripts.WinNum_1P_int);
        // The mouse is never moved in this test, so the gaze distance shown is 0.
        Assert.Equal("Gaze Distance\n0[px]", s.Text("totalDistanceText").text);

        Assert.True(s.RunUntil(() => s.Text("roundText").text == "Round 2", 10f));
        // The next round is announced to every client, the master included, not only to the
        // others.
        Assert.Equal(PhotonTargets.All, PhotonServer.Sent.Last(r => r.Method == "NextRound").Target);
        Assert.False(s.Get<GameObject>("retryBtn").activeSelf);
        // A second win takes the match, best of three: the second lamp lights, the third stays
        // off, and the title button appears while retry stays hidden.
        Play.ToResult(s, 42f, 31f, 100f);
        Assert.Equal(Color.yellow, lamps1[1].color);
        Assert.NotEqual(Color.yellow, lamps1[2].color);
        Assert.Equal(2, VariableScripts.WinNum_1P_int);
        Assert.True(s.Get<GameObject>("titleBtn").activeSelf);
        Assert.Equal("- Guest -", s.Text("resultMineText_2P").text);
    }

    [Fact]
    public void MasterLosesARoundToTheGuest()
    {
        var s = Play.MasterWithGuest();
        Play.ToStart(s, remote: true);
        // Painting 10 to 30 puts 2P ahead, so the guest wins the round, its first lamp lights and
        // the lose object shows.
        Assert.True(s.RunUntil(() => s.Text("countdownText").text.Contains("YOU LOSE"), 80f, () => Stage.Painted(10f, 30f)));
        Assert.Equal(Color.yellow, s.Get<Image[]>("winLump_2P_arr")[0].color);
        Assert.NotEqual(Color.yellow, s.Get<Image[]>("winLump_1P_arr")[0].color);
        Assert.Equal(1, VariableScripts.WinNum_2P_int);
        Assert.True(s.Get<GameObject>("loseObject").activeSelf);
    }

    [Fact]
    public void GuestSendsItsChoicesToTheMaster()
    {
        Play.Fresh();
        var s = Scenes.Battle(Role.Guest);
        s.Run(0.2f);
        // The guest's stand-by answer goes only to the master and closes the guest's own stand-by
        // canvas.
        s.Click("StandByOKBtn");
        Assert.Equal(PhotonTargets.MasterClient, PhotonServer.Sent.Last().Target);
        Assert.Equal("RPC_StandByOK_S_bool", PhotonServer.Sent.Last().Method);
        Assert.False(s.Get<Canvas>("standByCanvas").enabled);
        s.Click("OKBtn");
        Assert.Equal(new object[] { true }, Play.Sent("RPC_SetPlayer_StatesSecond"));
        Assert.True(s.Get<GameObject>("settingOKText").activeSelf);
        s.Get<Button[]>("brushSizeBtn_arr")[3].onClick.Invoke();
        Assert.Equal(new object[] { 1.25f }, Play.Sent("RPC_BrushSize_2P_Change"));
        Assert.Equal(1.25f, VariableScripts.BrushSize_2P);
        // Calling the handler directly with 0.5 also changes only the 2P size; the guest never
        // touches BrushSize_1P, which stays at 1.
        s.Script<MainBattleSceneManager>().ClickedBrushSizeBtn(0.5f);
        Assert.Equal(new object[] { 0.5f }, Play.Sent("RPC_BrushSize_2P_Change"));
        Assert.Equal(1f, VariableScripts.BrushSize_1P);
    }

    [Fact]
    public void MasterTakesTheGuestsSettingWhenItArrives()
    {
        Play.Fresh();
        var guest = Scenes.Battle(Role.Guest);
        guest.Frame();
        // The guest's settings OK is taken as it was sent, so the same method and arguments can be
        // replayed into the master below.
        guest.Script<MainBattleSceneManager>().ClickedSettingOKBtn();
        var sent = PhotonServer.Sent.Last();
        Assert.Equal(("RPC_SetPlayer_StatesSecond", PhotonTargets.MasterClient), (sent.Method, sent.Target));

        var master = Play.MasterWithGuest();
        // The flag stays false until the guest's RPC reaches the master.
        Assert.False(VariableScripts.PlayerSettingEnabled_2P);
        master.FromOther(sent.Method, sent.Args);
        Assert.True(VariableScripts.PlayerSettingEnabled_2P);
        master.FromOther("RPC_BrushSize_2P_Change", 0.75f);
        master.Frame();
        // The size shows with one decimal: 0.75 becomes "x 0.8".
        Assert.Equal("x 0.8", master.Text("BrushSize_2P_txt").text);
    }

    [Fact]
    public void GuestReadsTheMastersFortyTwoValuesInOrder()
    {
        var written = MasterState(() =>
        {
            VariableScripts.GameStart = true; VariableScripts.GameTime = 12.5f; VariableScripts.Value_1P = 300;
            VariableScripts.BrushSize_2P = 1.5f; VariableScripts.OtherCounter_2P = 7; VariableScripts.StageNum = 2;
            VariableScripts.InkAmount_2P_int = 33; VariableScripts.WinNum_2P_int = 1; VariableScripts.CheeringCounter = new[] { 4, 9 };
        });
        // The master's stream holds 42 values in a fixed order, and the guest must read them back
        // in that same order.
        Assert.Equal(42, written.Length);

        Play.Fresh();
        var s = Scenes.Battle(Role.Guest);
        s.Frame();
        // Before any stream arrives the guest has its own starting time of 60.
        Assert.Equal(60f, VariableScripts.GameTime);
        PhotonServer.ReceiveStream(s.View, s.Master, written);
        Assert.Equal((true, (float)written[9], 1.5f, 33, 9), (VariableScripts.GameStart, VariableScripts.GameTime, VariableScripts.BrushSize_2P,
            VariableScripts.InkAmount_2P_int, VariableScripts.CheeringCounter[1]));
        // A stream opened for writing, passed to the same handler by name, makes the guest write
        // out exactly the 42 values it read, which shows that reading and writing agree item for
        // item.
        var again = new PhotonStream(true);
        Engine.Call(s.Script<VariableScripts>(), "OnPhotonSerializeView", again, new PhotonMessageInfo());
        Assert.Equal(written, again.ToArray());
    }

    [Fact]
    public void WithoutCommunicationTheGuestTakesOnlyThePlayersFlags()
    {
        var written = MasterState(() =>
        {
            // With communication off, the guest keeps its own game time of 60 but still takes the
            // players' stand-by flags and ink amounts from the stream.
            VariableScripts.CommunicationFlag = false; VariableScripts.GameTime = 20f;
            VariableScripts.StandByOK_bool_1P = true; VariableScripts.InkAmount_1P_int = 10;
        });
        Play.Fresh();
        var s = Scenes.Battle(Role.Guest);
        s.Frame();
        PhotonServer.ReceiveStream(s.View, s.Master, written);
        Assert.Equal(60f, VariableScripts.GameTime);
        Assert.True(VariableScripts.StandByOK_bool_1P);
        Assert.Equal(10, VariableScripts.InkAmount_1P_int);
    }

    [Fact]
    public void GallerySeesTheWinnersNameAndLamps()
    {
        var written = MasterState(() =>
        {
            // With 2000 pixels to 500 out of 10000, 1P wins, so the gallery names the Painter in
            // yellow and lights the 1P lamp.
            VariableScripts.GameFinish = true; VariableScripts.Value_1P = 2000; VariableScripts.Value_2P = 500;
            VariableScripts.MaxPixel = 10000;
        });
        Play.Fresh();
        var s = Scenes.Battle(Role.Gallery);
        s.Frame();
        PhotonServer.ReceiveStream(s.View, s.Master, written);
        Assert.True(s.RunUntil(() => s.Text("countdownText").text != "", 5f));
        Assert.Equal("<color=#FFFF00>Painter WIN!</color>", s.Text("countdownText").text);
        Assert.Equal(Color.yellow, s.Get<Image[]>("winLump_1P_arr")[0].color);
        // A watcher is never offered retry.
        Assert.False(s.Get<GameObject>("retryBtn").activeSelf);

        // the master's count of wins arrives: the gallery's lamp follows
        written[37] = 1;
        // The same array is sent again with only these two entries changed, so only the change in
        // wins can account for the 2P lamp lighting.
        written[3] = false;
        PhotonServer.ReceiveStream(s.View, s.Master, written);
        s.Frame();
        Assert.Equal(Color.yellow, s.Get<Image[]>("winLump_2P_arr")[0].color);
    }

    [Fact]
    public void RetryLampsTakeThePlayersColours()
    {
        var s = Play.MasterWithGuest();
        PlayMatch(s);
        s.Frame();
        // Both retry lamps start at the dark grey 0.3, 0.3, 0.3 until a player asks to retry.
        var offColor = new Color(0.3f, 0.3f, 0.3f);
        Assert.Equal((offColor, offColor), (s.Get<Image>("RetryImage_F").color, s.Get<Image>("RetryImage_S").color));
        // The master's retry lights only its own lamp, in its colour, and waits for the guest.
        s.Click("retryBtn");
        s.Frame();
        Assert.Equal((First, offColor), (s.Get<Image>("RetryImage_F").color, s.Get<Image>("RetryImage_S").color));
        Assert.Equal("Waiting for Player...", s.Text("waitingText").text);

        // The guest's retry answer resets the match: the finish flag clears, the round counter
        // returns to 1 and the lamps go back to gray.
        s.FromOther("RPCFunc", true);
        s.Frame();
        Assert.False(VariableScripts.GameFinish);
        Assert.Equal("Round 1", s.Text("roundAllTimeText").text);
        Assert.Equal(Color.gray, s.Get<Image[]>("winLump_1P_arr")[0].color);
        Assert.False(s.Get<GameObject>("retryBtn").activeSelf);
    }

    [Fact]
    public void AWatchersResetIsNoRetry()
    {
        Play.Fresh();
        var s = Scenes.Battle(Role.Gallery);
        s.Frame();
        // The scene holds more than one PhotonView; only the one observing the scene manager
        // carries the retry signal.
        var managerView = s.Scripts.GetComponents<PhotonView>().First(v => v.ObservedComponents.Contains(s.Script<MainBattleSceneManager>()));
        PhotonServer.ReceiveStream(managerView, s.Master, true);   // the master retried: the watcher resets its screen
        s.Frame();
        Assert.True(VariableScripts.Retry_1P);
        // A watcher that resets its screen sends no retry request of its own.
        Assert.DoesNotContain(PhotonServer.Sent, r => r.Method == "RPCFunc");
        // Over the following frames the watcher reports that its reset is done, and exactly once.
        for (int i = 0; i < 2; i++) { PhotonServer.ReceiveStream(managerView, s.Master, true); s.Frame(); }   // until its answer arrives
        Assert.Single(PhotonServer.Sent, r => r.Method == "FinishGalleryReset");
    }

    [Fact]
    public void AfterARetryTheGazeDistanceIsThatOfTheNewRound()
    {
        var s = Play.MasterWithGuest();
        PlayMatch(s);
        s.Click("retryBtn");
        s.Run(1f);
        s.FromOther("RPC_StandByOK_S_bool");
        s.FromOther("RPCFunc", true);
        // Each frame, once the option canvas shows and the 1P setting is not yet done, the master
        // presses OK and the guest's setting is replayed; the guard keeps this to a single press
        // before play starts.
        Assert.True(s.RunUntil(() => VariableScripts.GameStart, 30f, () =>
        {
            if (!s.Get<Canvas>("optionCanvas").enabled || VariableScripts.PlayerSettingEnabled_1P) return;
            s.Click("OKBtn");
            s.FromOther("RPC_SetPlayer_StatesSecond", true);
        }));
        int step = 0;   // the master's gaze moves slowly, 0.75 px a frame for 10 frames
        // The mouse goes through 0, 0.75 and on to 6.75 over ten frames, 6.75 px in all, which the
        // text gives as 6; nothing carries over from the match before the retry.
        s.Run(1f, () => Input.mousePosition = new Vector3(0.75f * step++, 0f));
        Assert.True(s.RunUntil(() => s.Text("totalDistanceText").text != "", 80f, () => Stage.Painted(42f, 31f)));
        Assert.Equal("Gaze Distance\n6[px]", s.Text("totalDistanceText").text);
    }

    [Fact]
    public void NamesComeFromTheRoomCutToTenLetters()
    {
        var s = Play.MasterWithGuest();
        // The room changes right away, but the scene reads the name only on its next frame.
        PhotonNetwork.room.SetCustomProperties(new Hashtable { [VariableScripts.KEY_PLAYERNAME_2P] = "Bartholomew the Great" });
        Assert.Equal("- Guest -", s.Text("mineText_2P").text);
        s.Frame();
        // The name is cut to its first ten letters, "Bartholome", and framed by "- " and " -".
        Assert.Equal("- Bartholome -", s.Text("mineText_2P").text);
        Assert.Equal("- Painter -", s.Text("mineText_1P").text);
    }

    [Fact]
    public void TitleLeavesTheRoomAndExitQuits()
    {
        var s = Play.MasterWithGuest();
        // Leaving waits for the server's answer in the next frame; after it the scene at build
        // index 0 is requested.
        s.Click("titleBtn");
        Assert.True(PhotonNetwork.inRoom);   // until the server answers the leave
        s.Frame();
        Assert.False(PhotonNetwork.inRoom);
        Assert.Equal(0, SceneManager.LastLoadedIndex);

        s = Play.MasterWithGuest();
        // Exit disconnects, asks the application to quit and disables the event system so no
        // further input is taken.
        s.Click("exitBtn");
        Assert.False(PhotonNetwork.connected);
        Assert.True(Application.HasQuit);
        Assert.False(s.Get<UnityEngine.EventSystems.EventSystem>("EventSystem").enabled);
    }

    [Fact]
    public void WhenTheGuestLeavesTheMasterWaitsWithAnEmptySecondPlace()
    {
        var s = Play.MasterWithGuest();
        Play.ToStart(s, remote: true);
        // The guest leaving stops the game, clears the 2P name in the room and puts the waiting
        // music back.
        PhotonServer.RemoteLeave(s.Guest);
        Assert.Equal("Waiting for Player...", s.Text("waitingText").text);
        Assert.Equal("", PhotonNetwork.room.CustomProperties[VariableScripts.KEY_PLAYERNAME_2P]);
        Assert.False(VariableScripts.GameStart || VariableScripts.StandByOK_bool_1P);
        Assert.Equal("waitingBGM", s.Get<AudioSource>("BGMObject").clip.name);
        s.Frame();
        // An empty name between the two dashes leaves two spaces.
        Assert.Equal("-  -", s.Text("mineText_2P").text);
        Assert.True(PhotonNetwork.isMasterClient);
        // the guest's cube and voice went with it
        Assert.DoesNotContain(Object.FindObjectsOfType<PhotonView>(), v => v.owner == s.Guest);
        // Only the master's PlayerStatus remains once the guest's objects are gone.
        Assert.Single(Object.FindObjectsOfType<PlayerStatus>());
    }

    [Fact]
    public void WhenTheMasterLeavesTheGuestBecomesMasterAndRewritesTheRoom()
    {
        Play.Fresh();
        // Set before the scene is built so that, on taking over, this client writes "Guest" as the
        // 1P name; it is put back at the end because the field is static.
        VariableScripts.MyName = "Guest";
        var s = Scenes.Battle(Role.Guest);
        s.Run(0.3f);
        var props = PhotonNetwork.room.CustomProperties;
        PhotonServer.RemoteLeave(s.Master);
        Assert.Equal("Waiting for Player...", s.Text("waitingText").text);
        s.Frame();
        Assert.True(PhotonNetwork.player.IsMasterClient);
        Assert.Equal(("Guest", ""), (props[VariableScripts.KEY_PLAYERNAME_1P], props[VariableScripts.KEY_PLAYERNAME_2P]));
        // After taking over, the new master announces its colour to all clients, while as a guest
        // it sent the same RPC only to the others.
        Assert.Equal(PhotonTargets.All, PhotonServer.Sent.Last(r => r.Method == "ColorUserSelect_PunRPC").Target);
        // then the scene manager takes the room as lost and goes back to the title
        Assert.True(TitleManager.ForceExitFlag_bool);
        s.Frame();
        Assert.Equal(0, SceneManager.LastLoadedIndex);
        VariableScripts.MyName = Scenes.PlayerName;
    }

    [Fact]
    public void GuestsOwnColourReachesEveryColourDisplay()
    {
        Play.Fresh();
        OptionManager.PlayerColorSelect = new OptionManager.ColorSelect { mode = "user_select", color = new Color(0.9f, 0.1f, 0.2f) };
        var guest = Scenes.Battle(Role.Guest);
        guest.Frame();
        Assert.Equal(PhotonTargets.Others, PhotonServer.Sent.Last(r => r.Method == "ColorUserSelect_PunRPC").Target);
        // The guest writes its own colour into the room's 2P slot, so the master can read it
        // there.
        Assert.Equal(0.9f, PhotonNetwork.room.CustomProperties[VariableScripts.PLAYER_INK_COLOR_R_2P]);
        Assert.Equal(new Color(0.9f, 0.1f, 0.2f), Second);

        var s = Play.MasterWithGuest();
        s.Run(0.3f);
        // The test writes the guest's colour into the room itself and then fires the RPC, in the
        // same order the guest would.
        PhotonNetwork.room.SetCustomProperties(new Hashtable
        {
            [VariableScripts.PLAYER_INK_COLOR_R_2P] = 0.9f, [VariableScripts.PLAYER_INK_COLOR_G_2P] = 0.1f,
            [VariableScripts.PLAYER_INK_COLOR_B_2P] = 0.2f, [VariableScripts.PLAYER_INK_COLOR_NAME_2P] = "UserSelect",
        });
        s.FromOther("ColorUserSelect_PunRPC");
        s.Run(1f);
        var chosen = new Color(0.9f, 0.1f, 0.2f);
        Assert.Equal(chosen, Second);
        Assert.Equal("UserSelect", s.Text("colorName_2P").text);
        Assert.Equal(chosen, s.Get<Image[]>("playerColor_S")[0].color);
        Assert.Equal(chosen, s.Get<Image>("InkGauge_2P").color);
        Assert.Equal(chosen, StoneColor(2));
        Assert.Equal(chosen, s.Get<Material>("inkMaterial_2P").color);
        // Debug.Errors collects every LogError and LogException, so an empty list means no display
        // threw while taking the colour.
        Assert.Empty(Debug.Errors);
    }
}
