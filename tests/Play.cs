using System;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

// the game keeps static state: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What a player does in the tests, through the example host's scenes.</summary>
static class Play
{
    /// <summary>Resets the choices the title and option screens leave in static fields.</summary>
    public static void Fresh()
    {
        // These fields are static and outlive a scene, so each test starts from the same choices.
        OptionManager.PlayerImageSelect = 0;
        OptionManager.PlayerImageSprite = null;
        OptionManager.PlayerColorSelect = new OptionManager.ColorSelect();
        VariableScripts.RePaintObjCreateEnabled_bool = false;
        VariableScripts.InkLimited_bool = false;
        TitleManager.ForceExitFlag_bool = false;
        // With no microphone devices, a test that wants one sets them after this call.
        Microphone.devices = new string[0];
        Debug.Errors.Clear();
    }

    public static Stage Solo() { Fresh(); var s = Scenes.Solo(); s.Frame(); return s; }

    /// <summary>Stand-by OK and setting OK, then the countdown: the game has started.</summary>
    public static void ToStart(Stage s, bool remote = false)
    {
        s.Click("StandByOKBtn");
        // Without the other player's stand-by and setting calls, a networked scene would wait for
        // them.
        if (remote) s.FromOther("RPC_StandByOK_S_bool");
        Assert.True(s.RunUntil(() => s.Get<Canvas>("optionCanvas").enabled, 10f));
        s.Click("OKBtn");
        if (remote) s.FromOther("RPC_SetPlayer_StatesSecond", true);
        Assert.True(s.RunUntil(() => VariableScripts.GameStart, 15f));
    }

    /// <summary>Plays until the round's buttons show, the canvas counting those shares.</summary>
    public static void ToResult(Stage s, float first, float second, float seconds = 120f) =>
        Assert.True(s.RunUntil(() => s.Get<GameObject>("retryBtn").activeSelf, seconds, () => Stage.Painted(first, second)));

    /// <summary>The master's battle with the guest in the room.</summary>
    public static Stage MasterWithGuest(bool ink = false, bool repaint = false)
    {
        Fresh();
        return MasterWithGuestKeepingDevices(ink, repaint);
    }

    /// <summary>
    /// Skips Fresh so that devices or options set beforehand reach the scene.
    /// </summary>
    public static Stage MasterWithGuestKeepingDevices(bool ink = false, bool repaint = false)
    {
        var s = Scenes.Battle(Role.Master, ink, repaint);
        s.Frame();
        s.GuestJoins();
        s.Frame();
        return s;
    }

    public static object[] Sent(string method) =>
        PhotonServer.Sent.LastOrDefault(r => r.Method == method)?.Args;
}
