// Stand-in for Photon PUN classic (PhotonNetwork, PhotonView, PhotonPlayer, PhotonStream, PunRPC, Photon.MonoBehaviour,
// ExitGames.Client.Photon.Hashtable) and Photon Voice's PhotonVoiceSpeaker. Photon's game server is not rebuilt:
// this process is one client in a room, and the host plays the remote side through PhotonServer (stand-in only).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: a missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour { }
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public class PhotonPlayer
{
    public int ID { get; }
    public string NickName { get; set; }
    public PhotonPlayer(int id, string nickName) { ID = id; NickName = nickName; }
    public bool IsMasterClient => PhotonNetwork.masterClient == this;
    public override string ToString() => $"#{ID} '{NickName}'";
}

public class Room
{
    public ExitGames.Client.Photon.Hashtable CustomProperties { get; } = new ExitGames.Client.Photon.Hashtable();

    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
    {
        foreach (var pair in propertiesToSet.ToArray()) CustomProperties[pair.Key] = pair.Value;
        // the server echoes the change to every client: the callback comes with the next frame's network events
        PhotonNetwork.incoming.Add(() => Engine.Broadcast("OnPhotonCustomRoomPropertiesChanged", propertiesToSet));
    }
}

public struct PhotonMessageInfo
{
    public PhotonPlayer sender;
    public PhotonView photonView;
}

public class PhotonStream
{
    readonly List<object> data;
    int next;
    public PhotonStream(bool write, IEnumerable<object> incoming = null)
    {
        isWriting = write;
        data = incoming?.ToList() ?? new List<object>();
    }
    public bool isWriting { get; }
    public int Count => data.Count;
    public void SendNext(object obj) => data.Add(obj);
    public object ReceiveNext() => next < data.Count ? data[next++] : throw new InvalidOperationException("PhotonStream: nothing more to read");
    public object[] ToArray() => data.ToArray();
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    /// <summary>The components whose OnPhotonSerializeView this view calls, in order; empty: every script on its object that has one.</summary>
    public List<Component> ObservedComponents = new List<Component>();
    [NonSerialized] internal PhotonPlayer creator;
    [NonSerialized] int? playerId;

    /// <summary>Scene views belong to the master client; instantiated ones to who made them.</summary>
    public PhotonPlayer owner => creator ?? PhotonNetwork.masterClient;
    public int ownerId => owner?.ID ?? 0;
    public bool isMine => !PhotonNetwork.connected || owner == PhotonNetwork.player;
    /// <summary>The player number this view stands for: its owner's, unless a script sets it.</summary>
    public int PlayerId { get => playerId ?? ownerId; set => playerId = value; }

    public void RefreshRpcMonoBehaviourCache() { }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        bool toAll = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered && target != PhotonTargets.MasterClient;
        bool local = toAll || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
        if (PhotonNetwork.connected && !(target == PhotonTargets.MasterClient && local))
            PhotonServer.Sent.Add(new PhotonServer.SentRpc(this, methodName, target, parameters));
        if (local) Execute(methodName, PhotonNetwork.player, parameters);
    }

    internal void Execute(string methodName, PhotonPlayer sender, object[] parameters)
    {
        var info = new PhotonMessageInfo { sender = sender, photonView = this };
        foreach (var mb in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
            for (var t = mb.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName || m.GetCustomAttribute<PunRPC>() == null) continue;
                    var ps = m.GetParameters();
                    var args = ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo)
                        ? parameters.Concat(new object[] { info }).ToArray() : parameters;
                    try { m.Invoke(mb, args); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    catch (ArgumentException e) { Debug.LogException(e); }
                }
    }

    internal IEnumerable<UnityEngine.MonoBehaviour> Observed() =>
        (ObservedComponents.Count > 0 ? ObservedComponents.OfType<UnityEngine.MonoBehaviour>()
            : gameObject.GetComponents<UnityEngine.MonoBehaviour>().Where(c => !(c is PhotonView)))
        .Where(c => c != null && Engine.Find(c.GetType(), "OnPhotonSerializeView") != null);
}

public static class PhotonNetwork
{
    static readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    public static bool connected { get; internal set; }
    public static bool inRoom => room != null;
    public static Room room { get; internal set; }
    public static PhotonPlayer player { get; internal set; } = new PhotonPlayer(-1, "");
    public static PhotonPlayer masterClient { get; internal set; }
    public static string playerName { get => player.NickName; set => player.NickName = value; }
    public static PhotonPlayer[] playerList => players.ToArray();
    /// <summary>Offline, this client is its own master (as in PUN's offline mode).</summary>
    public static bool isMasterClient => !connected || (room != null && masterClient == player);

    internal static List<PhotonPlayer> Players => players;
    internal static readonly List<Action> incoming = new List<Action>();

    /// <summary>Once a frame, before the scripts' Update: the events that arrived from the server.</summary>
    internal static void DispatchIncoming()
    {
        var events = incoming.ToArray();
        incoming.Clear();
        if (room != null) foreach (var e in events) e();
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (room == null) return false;
        // a request to the server: this client is in the room until the answer comes with the next frame's network events
        incoming.Add(() =>
        {
            room = null;
            players.RemoveAll(p => p != player);
            Engine.Broadcast("OnLeftRoom");
        });
        return true;
    }

    public static void Disconnect()
    {
        if (!connected) return;
        connected = false;
        room = null;
        players.RemoveAll(p => p != player);
        Engine.Broadcast("OnDisconnectedFromPhoton");
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (room == null || !players.Contains(masterClientPlayer)) return false;
        // a request to the server: the switch comes back with the next frame's network events
        incoming.Add(() => PhotonServer.SwitchMaster(masterClientPlayer));
        return true;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group) =>
        PhotonServer.Spawn(prefabName, player, position, rotation);

    public static void Destroy(GameObject targetGo) => UnityEngine.Object.Destroy(targetGo);

    /// <summary>Once a frame: views owned here write their state (kept for the host in PhotonServer.Written).</summary>
    internal static void SerializeViews()
    {
        if (!connected || room == null) return;
        foreach (var view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
        {
            if (!view.isMine || !view.isActiveAndEnabled) continue;
            var stream = new PhotonStream(true);
            var info = new PhotonMessageInfo { sender = player, photonView = view };
            foreach (var mb in view.Observed()) Engine.Call(mb, "OnPhotonSerializeView", stream, info);
            PhotonServer.Written[view] = stream.ToArray();
        }
    }
}

/// <summary>Stand-in only: what Photon's server and the other clients would do, driven by the host.</summary>
public static class PhotonServer
{
    public sealed class SentRpc
    {
        public PhotonView View { get; }
        public string Method { get; }
        public PhotonTargets Target { get; }
        public object[] Args { get; }
        public SentRpc(PhotonView view, string method, PhotonTargets target, object[] args) { View = view; Method = method; Target = target; Args = args; }
    }

    /// <summary>The RPCs this client sent to others, in order.</summary>
    public static readonly List<SentRpc> Sent = new List<SentRpc>();
    /// <summary>What each view owned here wrote in its last OnPhotonSerializeView.</summary>
    public static readonly Dictionary<PhotonView, object[]> Written = new Dictionary<PhotonView, object[]>();

    /// <summary>Back offline, as before connecting.</summary>
    public static void Reset()
    {
        PhotonNetwork.connected = false;
        PhotonNetwork.room = null;
        PhotonNetwork.masterClient = null;
        PhotonNetwork.Players.Clear();
        PhotonNetwork.incoming.Clear();
        PhotonNetwork.player = new PhotonPlayer(-1, PhotonNetwork.playerName);
        Sent.Clear();
        Written.Clear();
    }

    /// <summary>This client joins a room of those properties as a player of that id and name; it is the master until told otherwise.</summary>
    public static PhotonPlayer Join(string nickName, int id, ExitGames.Client.Photon.Hashtable roomProperties)
    {
        Reset();
        PhotonNetwork.connected = true;
        PhotonNetwork.room = new Room();
        foreach (var pair in roomProperties) PhotonNetwork.room.CustomProperties[pair.Key] = pair.Value;
        PhotonNetwork.player = new PhotonPlayer(id, nickName);
        PhotonNetwork.Players.Add(PhotonNetwork.player);
        PhotonNetwork.masterClient = PhotonNetwork.player;
        return PhotonNetwork.player;
    }

    /// <summary>A player who was in the room before this client (no callback); master if said so.</summary>
    public static PhotonPlayer AddPlayer(string nickName, int id, bool master = false)
    {
        var p = new PhotonPlayer(id, nickName);
        PhotonNetwork.Players.Add(p);
        if (master) PhotonNetwork.masterClient = p;
        return p;
    }

    /// <summary>A remote player joins now: OnPhotonPlayerConnected to every script.</summary>
    public static PhotonPlayer RemoteJoin(string nickName, int id)
    {
        var p = AddPlayer(nickName, id);
        Engine.Broadcast("OnPhotonPlayerConnected", p);
        return p;
    }

    /// <summary>A remote player leaves: the objects it instantiated are removed, and OnPhotonPlayerDisconnected goes to every script (the master is not switched by this).</summary>
    public static void RemoteLeave(PhotonPlayer p)
    {
        PhotonNetwork.Players.Remove(p);
        foreach (var root in Engine.Roots().Where(r => r.GetComponentsInChildren<PhotonView>().Any(v => v.creator == p)))
            UnityEngine.Object.Destroy(root);
        Engine.Broadcast("OnPhotonPlayerDisconnected", p);
    }

    /// <summary>The server makes another player master: OnMasterClientSwitched to every script.</summary>
    public static void SwitchMaster(PhotonPlayer p)
    {
        PhotonNetwork.masterClient = p;
        Engine.Broadcast("OnMasterClientSwitched", p);
    }

    /// <summary>An RPC from a remote client arrives on that view.</summary>
    public static void ReceiveRpc(PhotonView view, string method, PhotonPlayer sender, params object[] args) =>
        view.Execute(method, sender, args);

    /// <summary>A serialized stream from the view's owner arrives: its observed scripts read it in the order written.</summary>
    public static void ReceiveStream(PhotonView view, PhotonPlayer sender, params object[] values)
    {
        var stream = new PhotonStream(false, values);
        var info = new PhotonMessageInfo { sender = sender, photonView = view };
        foreach (var mb in view.Observed()) Engine.Call(mb, "OnPhotonSerializeView", stream, info);
    }

    /// <summary>A remote client instantiates a prefab of Resources: the copy belongs to that player.</summary>
    public static GameObject RemoteInstantiate(string prefabName, PhotonPlayer owner, Vector3 position) =>
        Spawn(prefabName, owner, position, Quaternion.identity);

    internal static GameObject Spawn(string prefabName, PhotonPlayer owner, Vector3 position, Quaternion rotation)
    {
        var prefab = Resources.Load(prefabName) ?? throw new ArgumentException("PhotonNetwork.Instantiate: no prefab in Resources named " + prefabName);
        Engine.beforeAwake = go => { foreach (var v in go.GetComponentsInChildren<PhotonView>()) v.creator = owner; };
        try { return UnityEngine.Object.Instantiate(prefab, position, rotation); }
        finally { Engine.beforeAwake = null; }
    }
}

public class PhotonVoiceSpeaker : UnityEngine.MonoBehaviour { }
