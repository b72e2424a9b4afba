/*
 * Drives game scenes through the Play and Scenes stage helpers. Run and Frame move simulated time
 * forward, and the tests then check UI text, played audio and shared static state. Together they
 * cover a pulsing label, the gaze-to-add word panel, the Ctrl+D debug overlay, removal of stray
 * root objects, random cheer sounds and the reset of a button's scale. Most tests begin from
 * Play.Fresh or a newly built stage, and static lists such as PlayerNameManager.NameList are
 * cleared by hand before use.
 */
using System.Linq;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SmallEffectTests
{
    [Fact]
    public void FlashingTextPulsesItsAlpha()
    {
        var s = Play.Solo();
        var text = s.Text("waitingText");
        s.Run(0.4f);
        // The sine's argument moves one-for-one with run time: it reads 0.5 after the first 0.4 s
        // and 1.5 after a further 1.0 s, compared to three decimal places.
        Assert.Equal(Mathf.Sin(0.5f * 3.14f) + 0.8f, text.color.a, 3);
        s.Run(1.0f);
        Assert.Equal(Mathf.Sin(1.5f * 3.14f) + 0.8f, text.color.a, 3);
    }
}

public class SmallScriptTests
{
    [Fact]
    public void GazingASecondAddsTheWordOnceThenPauses()
    {
        Play.Fresh();
        var s = Scenes.Words();
        var panel = s.Get<WordPanelController>("WordPanel_1");
        PlayerNameManager.NameList.Clear();
        s.Frame();
        Assert.Equal("Red", s.Text("FirstWord_1").text);

        // Gaze timing: at 0.5 s the circle is showing but nothing has been added; by 1.05 s the
        // word is added once with one sound; at 1.95 s there is still one entry; by 3.15 s a
        // second one has been added.
        panel.OnPointerEnter(new PointerEventData());
        s.Run(0.5f);
        Assert.True(s.Get<Image>("GazeCircle_1").enabled);
        Assert.Empty(PlayerNameManager.NameList);
        s.Run(0.55f);
        Assert.Equal(new[] { "Red" }, PlayerNameManager.NameList);
        Assert.Single(s.Get<AudioSource>("SEObject").Played);
        s.Run(0.9f);
        Assert.Single(PlayerNameManager.NameList);
        s.Run(1.2f);
        Assert.Equal(2, PlayerNameManager.NameList.Count);

        panel.OnPointerExit(new PointerEventData());
        Assert.False(s.Get<Image>("GazeCircle_1").enabled);
        // A click just after leaving the panel adds nothing. After 1 s, ConvertWord swaps the
        // first and second words, so the next click appends the new first word.
        panel.Clicked();
        Assert.Equal(2, PlayerNameManager.NameList.Count);
        s.Run(1f);
        panel.ConvertWord();
        Assert.Equal(("Fox", "Red"), (s.Text("FirstWord_1").text, s.Text("SecondWord_1").text));
        panel.Clicked();
        Assert.Equal("Fox", PlayerNameManager.NameList.Last());
    }

    [Fact]
    public void CtrlDShowsAndHidesTheDebugText()
    {
        var s = Play.MasterWithGuest();
        var canvas = s.Get<Canvas>("DebugCanvas");
        // D only toggles the overlay while Left Control is held: the first press opens it and
        // fills the text, and the second closes it and clears the text.
        Input.Hold(KeyCode.LeftControl, true);
        Input.Press(KeyCode.D);
        s.Frame();
        Assert.True(canvas.enabled);
        Assert.StartsWith("Your Master? : True\nScratchFlag : False", s.Text("debugText").text);
        Assert.Contains("\nPlayingBGM : waitingBGM\n", s.Text("debugText").text);
        Input.Press(KeyCode.D);
        s.Frame();
        Input.Hold(KeyCode.LeftControl, false);
        Assert.False(canvas.enabled);
        Assert.Equal("", s.Text("debugText").text);
        // With Control released, D alone does not reopen the overlay.
        Input.Press(KeyCode.D);
        s.Frame();
        Assert.False(canvas.enabled);
    }

    [Fact]
    public void UnknownObjectsAreRemovedAndThePlayerIsSpawnedWithTheMainCamera()
    {
        Play.Fresh();
        var s = Scenes.Battle(Role.Master);
        // A bare GameObject is created at the scene root under Unity's default name "New Game
        // Object", which the assertions then look for.
        new GameObject();
        s.Frame();
        s.Frame();
        // cleared at Start, and RePaintItemCreater leaves none behind; one made later goes when the next player joins
        Assert.DoesNotContain(SceneManager.GetActiveScene().GetRootGameObjects(), g => g.name == "New Game Object");
        new GameObject();
        s.GuestJoins();
        s.Frame();
        Assert.DoesNotContain(SceneManager.GetActiveScene().GetRootGameObjects(), g => g.name == "New Game Object");

        // The master's own spawned cube sits at (0, 0.25, 0) and uses the scene's main camera.
        var own = SceneManager.GetActiveScene().GetRootGameObjects().First(g => g.name == "PlayerCube(Clone)");
        Assert.Same(Camera.main, own.GetComponent<PlayerOperation>().PlayerCamera);
        Assert.Equal(new Vector3(0f, 0.25f, 0f), own.transform.position);

        // the spark effect leaves no empty object behind
        s = Play.Solo();
        s.Script<VariableScripts>().MakeEffect(Vector3.zero);
        s.Frame();
        Assert.DoesNotContain(SceneManager.GetActiveScene().GetRootGameObjects(), g => g.name == "New Game Object");
    }

    [Fact]
    public void RandomSoundAndButtonResize()
    {
        var s = Play.Solo();
        var player = s.Get<RandomSoundPlayer>("CheerSounds");
        // Each call plays one clip, and that clip must come from the "sounds" array.
        player.Played();
        var played = s.Get<AudioSource>("CheerSounds").Played;
        Assert.Single(played);
        Assert.Contains(played[0], s.Get<AudioClip[]>("sounds"));

        s = Scenes.Words();
        var button = s.Get<RectTransform>("PasswordBtn_2");
        button.localScale = new Vector3(1.2f, 1.2f, 1f);
        // Hiding the password panel puts the enlarged button back to scale one.
        s.Get<GameObject>("PasswordPanel").SetActive(false);
        Assert.Equal(Vector3.one, button.localScale);
    }
}
