/*
 * Tests that drive the solo scene, and for brush sizes the master's battle scene, through the Play
 * helpers and a Stage. They act by clicks, key presses, simulated frames and seconds, and calls
 * that arrive from the other player, then check on-screen text, image colours and the static
 * fields in VariableScripts. Play.Solo resets those fields first. RunUntil waits on a condition
 * within a time budget, and ToResult paints the given shares every frame until the retry button
 * shows.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SoloTests
{
    /// <summary>
    /// Play.ToResult paints 42 for the player and 31 for the CPU on each frame, so the player has
    /// the larger share and wins. Its 120-second budget is longer than the 60-second round that
    /// RetryStartsANewRound reads back.
    /// </summary>
    [Fact]
    public void SoloRoundEndsWithTheResultOfThePaintedAmounts()
    {
        var s = Play.Solo();
        Assert.True(s.Get<Canvas>("standByCanvas").enabled);
        Play.ToStart(s);
        Assert.Equal("Start!", s.Text("countdownText").text);
        int step = 0;   // the player's gaze moves slowly, 0.75 px a frame for 10 frames
        // The frame delegate moves the mouse x by 0.75 on each call while one second runs. The
        // gaze distance that builds up from those moves is checked below as 6 px.
        s.Run(1f, () => Input.mousePosition = new Vector3(0.75f * step++, 0f));
        Play.ToResult(s, 42f, 31f);

        Assert.Equal("YOU WIN!", s.Text("countdownText").text);
        // The round ended because its time ran out, so the clock reads zero.
        Assert.Equal("0.0s", s.Text("GameTimeText").text);
        Assert.Equal("42.0%", s.Text("resultcolorRatioText_1P").text);
        Assert.Equal("31.0%", s.Text("resultcolorRatioText_2P").text);
        Assert.Equal("- Painter -", s.Text("resultMineText_1P").text);
        Assert.Equal("- CPU -", s.Text("resultMineText_2P").text);
        // The result slider holds the percentage itself (42), not a fraction, checked to three
        // decimal places.
        Assert.Equal(42f, s.Get<Slider>("resultSliderObject_1P").value, 3);
        Assert.Equal("Gaze Distance\n6[px]", s.Text("totalDistanceText").text);
        Assert.True(s.Get<GameObject>("titleBtn").activeSelf && s.Get<GameObject>("exitBtn").activeSelf);
        Assert.True(s.Get<GameObject>("winObject").activeSelf);
        Assert.True(s.Get<GameObject>("reflectionObject").activeSelf);
        // Fresh cleared Debug.Errors when the test began, so this checks that nothing was logged
        // during the round.
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void StandByPlacesThePlayersThenTheScreenFades()
    {
        var s = Play.Solo();
        var fade = s.Get<Image>("fadeImage");
        s.Click("StandByOKBtn");
        s.Frame();
        Assert.False(s.Get<Canvas>("standByCanvas").enabled);
        // Sorting by PlayerID makes cubes[0] the lowest ID, so the two positions, mirrored at x =
        // 6 and x = -6, are checked in a fixed order.
        var cubes = Object.FindObjectsOfType<Solo_PlayerStatus>().OrderBy(c => c.PlayerID).ToArray();
        Assert.Equal(new Vector3(6f, 0.25f, 0.489f), cubes[0].transform.position);
        Assert.Equal(new Vector3(-6f, 0.25f, 0.489f), cubes[1].transform.position);
        Assert.True(VariableScripts.PlayerSetPosition);
        // Halfway through the fade-in the alpha is near 0.5 and the option screen is still hidden.
        // It shows within the next second, once the image is nearly opaque, and then 1.1 s more
        // clears the fade completely.
        s.Run(1.5f);
        Assert.InRange(fade.color.a, 0.4f, 0.6f);
        Assert.False(s.Get<Canvas>("optionCanvas").enabled);
        Assert.True(s.RunUntil(() => s.Get<Canvas>("optionCanvas").enabled, 1f));
        Assert.True(fade.color.a >= 0.9f);   // faded in; now it fades out
        s.Run(1.1f);
        Assert.Equal(0f, fade.color.a);
    }

    [Fact]
    public void SoloLosesWhenTheCpuPaintedMore()
    {
        var s = Play.Solo();
        Play.ToStart(s);
        // With 10 against 30 the CPU has the larger share, and its win count reaches 1.
        Play.ToResult(s, 10f, 30f);
        Assert.Equal("<color=#00a1e9>YOU LOSE...</color>", s.Text("countdownText").text);
        Assert.True(s.Get<GameObject>("loseObject").activeSelf);
        Assert.Equal(1, VariableScripts.WinNum_2P_int);
    }

    [Fact]
    public void SoloDrawIsPlayedAgain()
    {
        var s = Play.Solo();
        Play.ToStart(s);
        // Equal shares of 20 end the round in "Draw." and not with result buttons, so RunUntil
        // waits on the text instead of ToResult.
        Assert.True(s.RunUntil(() => s.Text("countdownText").text.Contains("Draw."), 120f, () => Stage.Painted(20f, 20f)));
        Assert.True(s.Get<GameObject>("drawObject").activeSelf);
        // About 2 s after the draw, its image and the retry button hide, the clock is back at
        // 60.0s and the round number stays at 0. A countdown from 5 then replays the round.
        s.Run(2.1f);
        Assert.False(s.Get<GameObject>("retryBtn").activeSelf);
        Assert.False(s.Get<GameObject>("drawObject").activeSelf);
        Assert.Equal("60.0s", s.Text("GameTimeText").text);
        Assert.Equal(0, VariableScripts.NowRoundNum);
        // the round starts again: countdown, then a result and the buttons
        Assert.True(s.RunUntil(() => s.Text("countdownText").text == "5", 20f));
        Assert.True(s.RunUntil(() => VariableScripts.GameStart, 10f));
        Assert.Equal("Start!", s.Text("countdownText").text);
        Play.ToResult(s, 42f, 31f);
        Assert.Equal("YOU WIN!", s.Text("countdownText").text);
        Assert.True(s.Get<GameObject>("titleBtn").activeSelf && s.Get<GameObject>("exitBtn").activeSelf);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void RetryStartsANewRound()
    {
        var s = Play.Solo();
        Play.ToStart(s);
        Play.ToResult(s, 42f, 31f);
        // The slider is set to a nonzero value by hand so the next check proves that retry sets it
        // back to 0.
        s.Get<Slider>("SliderObject_1P").value = 0.4f;
        s.Click("retryBtn");
        s.Frame();
        Assert.Equal(0f, s.Get<Slider>("SliderObject_1P").value);
        Assert.False(s.Get<GameObject>("reflectionObject").activeSelf);

        Assert.Equal("60.0s", s.Text("GameTimeText").text);
        Assert.Equal("", s.Text("countdownText").text);
        Assert.Equal("", s.Text("resultMineText_1P").text);
        Assert.False(s.Get<GameObject>("retryBtn").activeSelf);
        Assert.False(s.Get<GameObject>("resultSliderObject_1P").activeSelf);
        Assert.False(VariableScripts.GameFinish);
        Assert.Equal(60f, VariableScripts.GameTime);

        // the players go back to their places and the option screen comes again for the new round
        Assert.True(s.RunUntil(() => s.Get<Canvas>("optionCanvas").enabled, 10f));
        s.Click("OKBtn");
        Play.ToResult(s, 5f, 8f);
        Assert.Equal("<color=#00a1e9>YOU LOSE...</color>", s.Text("countdownText").text);
    }

    [Fact]
    public void SoloKeysAndButtonsLeaveOrMute()
    {
        var s = Play.Solo();
        // Each press of B flips AudioListener.volume between 0 and 1.
        Input.Press(KeyCode.B);
        s.Frame();
        Assert.Equal(0f, AudioListener.volume);
        Input.Press(KeyCode.B);
        s.Frame();
        Assert.Equal(1f, AudioListener.volume);

        Input.Press(KeyCode.R);
        s.Frame();
        // R loads build index 4, and Escape and the title button load index 0. Each load replaces
        // the scene, so a new Solo stage is made before the next key.
        Assert.Equal(4, SceneManager.LastLoadedIndex);

        s = Play.Solo();
        Input.Press(KeyCode.Escape);
        s.Frame();
        Assert.Equal(0, SceneManager.LastLoadedIndex);

        s = Play.Solo();
        s.Click("titleBtn");
        Assert.Equal(0, SceneManager.LastLoadedIndex);
        s.Click("exitBtn");
        Assert.True(Application.HasQuit);
    }
}

public class OptionTests
{
    /// <summary>
    /// The image colours of an option button when its option is on and when it is off.
    /// </summary>
    static readonly Color On = Color.white, Off = Color.gray;

    [Fact]
    public void GameOptionButtonsToggleAndColour()
    {
        var s = Play.Solo();
        var heal = s.Get<GameObject[]>("healEffectObj_arr");
        Assert.False(heal[0].activeSelf);
        Assert.Equal(Off, s.Get<Image>("inkLimitedBtn_Image").color);
        // The CPU speed starts at 5. Level button 3 gives 20 and level button 4 gives 25.
        Assert.Equal(5f, VariableScripts.CPU_MoveSpeed_flo);

        // Limiting ink turns on both heal effect objects, and a second click turns them off again.
        s.Click("inkLimitedBtn_Image");
        Assert.True(VariableScripts.InkLimited_bool);
        Assert.Equal(On, s.Get<Image>("inkLimitedBtn_Image").color);
        Assert.True(heal[0].activeSelf && heal[1].activeSelf);
        s.Click("inkLimitedBtn_Image");
        Assert.False(heal[0].activeSelf);

        s.Click("repaintItemBtn_Image");
        Assert.True(VariableScripts.RePaintObjCreateEnabled_bool);
        Assert.Equal(On, s.Get<Image>("repaintItemBtn_Image").color);
        s.Click("playerCollisionBtn_Image");
        s.Click("playerCollisionBtn_Image");
        Assert.False(VariableScripts.PlayerCollision_bool);
        Assert.Equal(Off, s.Get<Image>("playerCollisionBtn_Image").color);

        var levels = s.Get<Image[]>("CPULevelBtn_Image_arr");
        levels[3].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(20f, VariableScripts.CPU_MoveSpeed_flo);
        Assert.Equal(new[] { Off, Off, Off, On, Off }, levels.Select(i => i.color));
        levels[4].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(25f, VariableScripts.CPU_MoveSpeed_flo);
    }

    [Fact]
    public void HealingEffectIsRemovedWhenInkIsUnlimited()
    {
        var s = Play.Solo();
        Assert.Null(GameObject.Find("HealingEffect_1P"));
        s.Click("inkLimitedBtn_Image");   // the option stays for the scene loaded again (key R)
        // Scenes.Solo is called directly, without Play.Solo, because Fresh would reset the ink
        // option that this reload depends on. The closing Fresh clears it for the tests that
        // follow.
        s = Scenes.Solo();
        s.Frame();
        Assert.NotNull(GameObject.Find("HealingEffect_1P"));
        Play.Fresh();
    }

    [Fact]
    public void SoloBrushSizeGoesToThePlayerOrTheCpu()
    {
        var s = Play.Solo();
        // Buttons and images 0 to 4 are the player's row and 5 to 9 the CPU's. The shown sizes fit
        // 0.5 + 0.25 × index within a row: button 4 gives 1.5, button 6 (the CPU row's index 1)
        // gives 0.75, and button 0 gives 0.5.
        var buttons = s.Get<Button[]>("brushSizeBtn_arr");
        var images = s.Get<System.Collections.Generic.List<Image>>("btnImageList");
        var first = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
        var second = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);

        buttons[4].onClick.Invoke();
        s.Frame();
        Assert.Equal(1.5f, VariableScripts.BrushSize_1P);
        Assert.Equal(1f, VariableScripts.BrushSize_2P);
        // The lit image takes that player's colour, and the rest of the row stays white.
        Assert.Equal(new[] { Color.white, Color.white, Color.white, Color.white, first }, images.Take(5).Select(i => i.color));

        // After CPUColorBtn the size buttons set the CPU's size, and the player's 1.5 is left
        // unchanged.
        s.Click("CPUColorBtn");
        buttons[6].onClick.Invoke();
        s.Frame();
        Assert.Equal(0.75f, VariableScripts.BrushSize_2P);
        Assert.Equal(1.5f, VariableScripts.BrushSize_1P);
        Assert.Equal(new[] { Color.white, second, Color.white, Color.white, Color.white }, images.Skip(5).Select(i => i.color));

        // setting OK hands the buttons back to the player
        s.Click("OKBtn");
        buttons[0].onClick.Invoke();
        Assert.Equal(0.5f, VariableScripts.BrushSize_1P);
    }

    [Fact]
    public void BattleBrushSizeLightsOnlyThatPlayersButton()
    {
        var s = Play.MasterWithGuest();
        var images = s.Get<System.Collections.Generic.List<Image>>("btnImageList");
        var first = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
        var second = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);
        // In battle, the master's click sets the first player's size only, and the guest's size
        // arrives as a call with 0.5. That call lights the first image of the second row and shows
        // "x 0.5", while the master's image 3 keeps its colour.
        s.Get<Button[]>("brushSizeBtn_arr")[3].onClick.Invoke();
        Assert.Equal(1.25f, VariableScripts.BrushSize_1P);
        Assert.Equal(new[] { Color.white, Color.white, Color.white, first, Color.white }, images.Take(5).Select(i => i.color));
        s.FromOther("RPC_BrushSize_2P_Change", 0.5f);
        s.Frame();
        Assert.Equal(new[] { second, Color.white, Color.white, Color.white, Color.white }, images.Skip(5).Select(i => i.color));
        Assert.Equal(first, images[3].color);
        Assert.Equal("x 0.5", s.Text("BrushSize_2P_txt").text);
        // a colour change lights each player's size in its own row again
        s.Get<Button[]>("brushSizeBtn_arr")[2].onClick.Invoke();
        // After the colour choice arrives from the guest and a second has run, each row lights its
        // own current size again in its owner's colour.
        s.FromOther("ColorUserSelect_PunRPC");
        s.Run(1f);
        Assert.Equal(new[] { Color.white, Color.white, first, Color.white, Color.white }, images.Take(5).Select(i => i.color));
        Assert.Equal(second, images[5].color);
        // a size image switches all five images of the row, 2L and 3L too
        s.Get<Button[]>("brushSizeBtn_arr")[4].onClick.Invoke();
        // BtnImageChange sets images[4], which button 4 had lit, back to white even though the
        // call passes images[3], so it resets all five images of that row.
        s.Get<BrushSizeOptionBtn>("BrushSizeBtns").BtnImageChange(images[3]);
        Assert.Equal(Color.white, images[4].color);
    }

    [Fact]
    public void OptionTimerPressesOkItselfAfter30Seconds()
    {
        var s = Play.Solo();
        Assert.Equal("30", s.Text("OptionTimeText").text);
        s.Click("StandByOKBtn");
        Assert.True(s.RunUntil(() => s.Get<Canvas>("optionCanvas").enabled, 10f));
        // The option timer counts down from 30 while the option screen is open. If OK is not
        // clicked within 30 seconds, it confirms the setting itself, shows 30 again, and the game
        // then starts.
        s.Run(10f);
        Assert.Equal("20", s.Text("OptionTimeText").text);
        Assert.False(VariableScripts.PlayerSettingEnabled_1P);
        Assert.True(s.RunUntil(() => VariableScripts.PlayerSettingEnabled_1P, 21f));
        Assert.Equal("30", s.Text("OptionTimeText").text);
        Assert.True(s.RunUntil(() => VariableScripts.GameStart, 10f));
    }
}
