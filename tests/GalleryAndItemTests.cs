/*
 * Exercises online battle features against the simulated Photon server. These cover gallery cheers
 * and the boost on every fiftieth one, ink limits and gauges, the player image sent through room
 * properties, the big cube type, voice chat toggling and ducking, and repaint items. Calls from
 * other clients are injected with FromOther or ReceiveStream. Outgoing calls are read back from
 * PhotonServer.Sent or Play.Sent, and room state from PhotonNetwork.room.CustomProperties.
 */
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CheeringTests
{
    [Fact]
    public void GalleryCheersGoToTheMaster()
    {
        Play.Fresh();
        var s = Scenes.Battle(Role.Gallery, side: 1);
        s.Frame();
        // A gallery member on side 1 sees only the first player's cheer buttons.
        Assert.True(s.Get<GameObject>("CheeringBtns_1").activeSelf);
        Assert.False(s.Get<GameObject>("CheeringBtns_2").activeSelf);
        s.Click("CheeringBtns_1");
        Assert.Equal(new object[] { "1P" }, Play.Sent("Cheering"));
        Assert.Equal(PhotonTargets.MasterClient, PhotonServer.Sent.Last().Target);
        // The Fire1 button sends a second cheer, just as the click did.
        Input.PressButton("Fire1");
        s.Frame();
        Assert.Equal(2, PhotonServer.Sent.Count(r => r.Method == "Cheering"));
    }

    [Fact]
    public void EveryFiftiethCheerBoostsTheBrushForFiveSeconds()
    {
        var s = Play.MasterWithGuest();
        s.FromOther("Cheering", "1P");
        Assert.Equal(0, VariableScripts.CheeringCounter[0]);   // only while the game runs
        Play.ToStart(s, remote: true);
        // Forty-nine cheers leave the brush unchanged. All of them land in one frame, so only one
        // sound and one particle appear.
        for (int i = 0; i < 49; i++) s.FromOther("Cheering", "1P");
        s.Frame();
        Assert.Equal(1f, VariableScripts.BrushSize_1P);
        Assert.Equal("49", s.Text("cheerCountText_txt_0").text);
        Assert.Single(s.Get<AudioSource>("CheerSounds").Played);   // one sound and particle for the frame the count rose in
        Assert.Contains(SceneManager.GetActiveScene().GetRootGameObjects(), g => g.name == "cheeringPerticle_0(Clone)");

        // The fiftieth cheer boosts only 1P's brush, from 1 to 1.25.
        s.FromOther("Cheering", "1P");
        Assert.Equal(1.25f, VariableScripts.BrushSize_1P);
        Assert.Equal(1f, VariableScripts.BrushSize_2P);
        // The boost holds at 4.8 s and is gone by 5.2 s, and the label then reads "x 1.0".
        s.Run(4.8f);
        Assert.Equal(1.25f, VariableScripts.BrushSize_1P);
        s.Run(0.4f);
        Assert.Equal(1f, VariableScripts.BrushSize_1P);
        Assert.Equal("x 1.0", s.Text("BrushSize_1P_txt").text);
    }

    [Fact]
    public void WithLimitedInkTheFiftiethCheerRefillsInk()
    {
        var s = Play.MasterWithGuest(ink: true);
        Play.ToStart(s, remote: true);
        // 2P's ink is first reset to 20. Fifty cheers then fill it to 100 and leave its brush at
        // 1, so in ink mode the refill takes the place of the size boost.
        s.FromOther("InkAmountReset_S", 20);
        for (int i = 0; i < 50; i++) s.FromOther("Cheering", "2P");
        Assert.Equal(100, VariableScripts.InkAmount_2P_int);
        Assert.Equal(1f, VariableScripts.BrushSize_2P);
    }
}

public class InkAndImageTests
{
    [Fact]
    public void InkStaysInRangeAndTheGaugeShowsIt()
    {
        var s = Play.MasterWithGuest();
        // Without ink mode, the infinity icon shows and the gauge text is empty.
        Assert.True(s.Get<Image>("InkInfinity_1P").enabled);
        Assert.Equal("", s.Text("InkGauge_1P").text);

        s = Play.MasterWithGuest(ink: true);
        // Updates are deltas clamped to 0..100: 100 + 30 stays 100, 100 − 45 gives 55, and 55 − 80
        // clamps to 0.
        s.FromOther("InkAmountUpdate_F", 30);
        Assert.Equal(100, VariableScripts.InkAmount_1P_int);
        s.FromOther("InkAmountUpdate_F", -45);
        s.Frame();
        Assert.Equal(55f, s.Get<Slider>("InkGauge_1P").value);
        Assert.Equal("55", s.Text("InkGauge_1P").text);
        Assert.False(s.Get<Image>("InkInfinity_1P").enabled);
        s.FromOther("InkAmountUpdate_F", -80);
        Assert.Equal(0, VariableScripts.InkAmount_1P_int);
        // The _S update changes 2P (100 − 10 = 90), while the reset sets 1P straight to 70.
        s.FromOther("InkAmountUpdate_S", -10);
        s.FromOther("InkAmountReset_F", 70);
        s.Frame();
        Assert.Equal(("70", "90"), (s.Text("InkGauge_1P").text, s.Text("InkGauge_2P").text));
    }

    [Fact]
    public void OwnImageTravelsAsBytesAndComesBackAsTheSameSprite()
    {
        Play.Fresh();
        var texture = new Texture2D(3, 2);
        var pixels = Enumerable.Range(0, 6).Select(i => new Color32((byte)(i * 40), (byte)i, 200, 255)).ToArray();
        texture.SetPixels32(pixels);
        OptionManager.PlayerImageSelect = 2;
        OptionManager.PlayerImageSprite = Sprite.Create(texture, new Rect(0, 0, 3, 2), Vector2.zero);
        var s = Scenes.Battle(Role.Master);
        s.Frame();
        var props = PhotonNetwork.room.CustomProperties;
        // The 3×2 image travels as 6 pixels × 4 bytes (RGBA Color32) = 24 bytes, with its width
        // and height stored beside it.
        Assert.Equal(24, ((byte[])props[VariableScripts.PLAYER_IMAGE_BYTE_1P]).Length);
        Assert.Equal(new[] { 3, 2 }, props[VariableScripts.PLAYER_IMAGE_STATE_1P]);
        s.GuestJoins();
        s.Run(3f);

        // Once the guest has joined, the image change goes out to all clients. The rebuilt sprite
        // has the same size and pixels, and 2P, which set no image, stays null.
        Assert.Equal(PhotonTargets.All, PhotonServer.Sent.Last(r => r.Method == "PlayerImagechange").Target);
        var sprite = VariableScripts.firstPlayerSprite;
        Assert.Equal((3, 2), (sprite.texture.width, sprite.texture.height));
        Assert.Equal(pixels, sprite.texture.GetPixels32());
        Assert.Null(VariableScripts.secondPlayerSprite);
        var chara = Stage.CubeOf(1).transform.Find("Canvas/CharaImage").GetComponent<Image>();
        Assert.Same(sprite, chara.sprite);
        // The character image on 1P's cube shows the sprite at scale 3.
        Assert.Equal(new Vector3(3f, 3f, 3f), chara.transform.localScale);
        Assert.Null(Stage.CubeOf(2).transform.Find("Canvas/CharaImage").GetComponent<Image>().sprite);
        // a refresh (another client's scene start, say) replaces the sprite and frees the one it made before
        s.FromOther("PlayerImagechange");
        s.Frame();
        Assert.Same(VariableScripts.firstPlayerSprite, chara.sprite);
        // Unity's overloaded == reports a destroyed object as null even though the reference is
        // still held.
        Assert.True(sprite == null && sprite.texture == null);
        Play.Fresh();
    }

    [Fact]
    public void BigImageTypeMakesTheCubeBigWithoutCanvas()
    {
        var s = Play.MasterWithGuest();
        // Setting 2P's type to 1 makes its cube flat and wide, hides its canvas and sets its
        // collider radius to 0.35, while 1P keeps the 0.5 cube.
        PhotonNetwork.room.SetCustomProperties(new Hashtable { [VariableScripts.PLAYER_TYPE_STATE_2P] = 1 });
        s.Run(3f);
        var big = Stage.CubeOf(2);
        Assert.Equal(new Vector3(1f, 0.5f, 1f), big.transform.localScale);
        Assert.False(big.transform.Find("Canvas").GetComponent<Canvas>().enabled);
        Assert.Equal(0.35f, big.GetComponent<CapsuleCollider>().radius);
        Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), Stage.CubeOf(1).transform.localScale);
    }
}

public class VoiceTests
{
    [Fact]
    public void VoiceButtonTogglesTheOwnVoice()
    {
        Play.Fresh();
        // One microphone device is present, so the voice can be turned on.
        Microphone.devices = new[] { "Headset" };
        var s = Play.MasterWithGuestKeepingDevices();
        var manager = s.Script<VoiceChatManager>();
        var offColor = new Color(0.3f, 0.3f, 0.3f);
        Assert.False(manager.VoiceChatStates_F());
        Assert.Equal(offColor, s.Get<Image>("voiceChatBtn_1P").color);

        s.Click("voiceChatBtn_1P");
        Assert.True(manager.VoiceChatStates_F());
        // When the voice is on, the buttons take 1P's colour and the icon shows the speaker. When
        // it is off, the buttons are grey 0.3 and the icon shows the silencer.
        var first = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
        Assert.Equal(first, s.Get<Image>("voiceChatBtn_1P").color);
        Assert.Equal(first, s.Get<Image>("voiceChatBtn_1P_OptionCanvs").color);
        Assert.Same(s.Get<Sprite>("speaker"), s.Get<Image>("voicechatYourImage_1P").sprite);
        s.Click("voiceChatBtn_1P");
        Assert.False(manager.VoiceChatStates_F());
        Assert.Same(s.Get<Sprite>("silencer"), s.Get<Image>("voicechatYourImage_1P").sprite);

        // With no microphone devices, the button cannot turn the voice on.
        Microphone.devices = new string[0];
        s.Click("voiceChatBtn_1P");
        Assert.False(manager.VoiceChatStates_F());
    }

    [Fact]
    public void EachRolesVoiceButtonServesItsOwnPlayer()
    {
        Play.Fresh();
        // The button's PlayerID follows the role: gallery 0, master 1, guest 2.
        var s = Scenes.Battle(Role.Gallery);
        s.Frame();
        Assert.Equal(0, s.Script<VoiceChatBtn>().PlayerID);
        s = Play.MasterWithGuest();
        Assert.Equal(1, s.Script<VoiceChatBtn>().PlayerID);

        Play.Fresh();
        Microphone.devices = new[] { "Headset" };
        s = Scenes.Battle(Role.Guest);
        s.Frame();
        Assert.Equal(2, s.Script<VoiceChatBtn>().PlayerID);
        s.Click("voiceChatBtn_2P");
        Assert.True(s.Script<VoiceChatManager>().VoiceChatStates_S());
        s.Click("voiceChatBtn_2P");
        Assert.False(s.Script<VoiceChatManager>().VoiceChatStates_S());
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void VoiceObjectsMadeAfterTheSceneStartedAreTaken()
    {
        foreach (var role in new[] { Role.Master, Role.Guest })
        {
            Play.Fresh();
            Microphone.devices = new[] { "Headset" };
            // voice: false starts the scene without a voice object, so the first click finds
            // nothing to switch.
            var s = Scenes.Battle(role, voice: false);
            s.Frame();
            var manager = s.Script<VoiceChatManager>();
            var button = role == Role.Master ? "voiceChatBtn_1P" : "voiceChatBtn_2P";
            System.Func<bool> ownVoice = role == Role.Master ? manager.VoiceChatStates_F : manager.VoiceChatStates_S;
            s.Click(button);   // no voice object yet: nothing to switch
            PhotonNetwork.Instantiate("VoiceObject", Vector3.zero, Quaternion.identity, 0);
            s.Frame();
            // Once the voice object made later has been seen for one frame, the own voice reads
            // on, and a single click turns it off.
            Assert.True(ownVoice());
            s.Click(button);
            Assert.False(ownVoice());
            Assert.Empty(Debug.Errors);
        }
    }

    [Fact]
    public void TheOthersVoiceLowersTheGameSound()
    {
        var s = Play.MasterWithGuest();
        // Picks the guest's voice object, the one this client does not own.
        var guestVoice = GameObject.FindGameObjectsWithTag("VoiceObject").Select(g => g.GetComponent<PhotonView>()).First(v => !v.isMine);
        // The two streams differ only in their fourth flag. When it is true, the guest's voice
        // plays at 1, game sound drops to 0.1 and the 2P button takes 2P's colour. When it is
        // false, these go back to 0, 1 and grey.
        PhotonServer.ReceiveStream(guestVoice, s.Guest, false, true, false, true, 2);
        s.Frame();
        Assert.Equal(1f, guestVoice.GetComponent<AudioSource>().volume);
        Assert.Equal(0.1f, s.Script<GameSoundManager>().GetVolume());
        Assert.Equal(0.1f, s.Get<AudioSource>("BGMObject").volume);
        Assert.Equal(0.1f, s.Get<AudioSource>("DamageSEObject").volume);
        var second = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);
        Assert.Equal(second, s.Get<Image>("voiceChatBtn_2P").color);

        PhotonServer.ReceiveStream(guestVoice, s.Guest, false, true, false, false, 2);
        s.Frame();
        Assert.Equal(0f, guestVoice.GetComponent<AudioSource>().volume);
        Assert.Equal(1f, s.Get<AudioSource>("SEObject").volume);
        Assert.Equal(1f, s.Get<AudioSource>("DamageSEObject").volume);
        Assert.Equal(new Color(0.3f, 0.3f, 0.3f), s.Get<Image>("voiceChatBtn_2P").color);
    }
}

public class RePaintItemTests
{
    [Fact]
    public void ItemsAppearEveryFiveSecondsInTheLastThirtyAndGoWhenTheGameStops()
    {
        var s = Play.MasterWithGuest(repaint: true);
        Play.ToStart(s, remote: true);
        int Items() => SceneManager.GetActiveScene().GetRootGameObjects().Count(g => g.name == "RePaintObject(Clone)");
        // The first item appears once game time has fallen to between 29.7 and 30 s, and every
        // item is owned by the master.
        Assert.True(s.RunUntil(() => Items() == 1, 40f));
        Assert.InRange(VariableScripts.GameTime, 29.7f, 30f);
        Assert.True(GameObject.FindObjectsOfType<RePaintObjectController>().All(r => r.GetComponent<PhotonView>().isMine));
        // No new item comes within 4.8 s, and the second one is there by 5.2 s.
        s.Run(4.8f);
        Assert.Equal(1, Items());
        s.Run(0.4f);
        Assert.Equal(2, Items());
        // One frame after the game finishes, no items remain.
        Assert.True(s.RunUntil(() => VariableScripts.GameFinish, 40f));
        s.Frame();
        Assert.Equal(0, Items());

        // the master alone removes them: the guest's copy sends nothing while it waits for the removal
        Play.Fresh();
        s = Scenes.Battle(Role.Guest, repaint: true);
        // On the guest, an item made by the master sends no DestroyFlag over 0.3 s.
        PhotonServer.RemoteInstantiate("RePaintObject", s.Master, Vector3.zero);
        s.Run(0.3f);
        Assert.DoesNotContain(PhotonServer.Sent, r => r.Method == "DestroyFlag");
        Play.Fresh();
    }

    [Fact]
    public void OfflineItemsAreMadeWithoutTheNetwork()
    {
        var s = Play.Solo();
        // In solo play, the button turns items on. They still appear at or below 30 s, with
        // nothing sent to the server.
        s.Click("repaintItemBtn_Image");
        Play.ToStart(s);
        Assert.True(s.RunUntil(() => SceneManager.GetActiveScene().GetRootGameObjects().Any(g => g.name == "RePaintObject(Clone)"), 35f));
        Assert.True(VariableScripts.GameTime <= 30f);
        Assert.Empty(PhotonServer.Sent);
        Play.Fresh();
    }
}
