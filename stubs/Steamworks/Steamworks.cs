// Stand-in for Steamworks.NET: users and lobbies shared by the instances on this machine in the folder STEAM_DIR.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() => m_SteamID.ToString();
    }

    public enum EResult { k_EResultOK = 1 }
    public enum ELobbyType { k_ELobbyTypePublic = 2 }
    public enum EFriendFlags { k_EFriendFlagAll = 0xFFFF }
    public enum ELobbyDistanceFilter { k_ELobbyDistanceFilterDefault = 1 }

    public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
    public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; }
    public struct LobbyMatchList_t { public uint m_nLobbiesMatching; }
    public struct LobbyDataUpdate_t { public ulong m_ulSteamIDLobby; }
    // Comes only from Steam's overlay, which the stand-in has not
    public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; }

    public class Callback<T>
    {
        internal static List<Action<T>> handlers = new List<Action<T>>();

        /// <summary>
        /// Handlers stay registered for the whole process, as nothing removes them; a
        /// Steamworks.NET Callback can be unregistered.
        /// </summary>
        public static Callback<T> Create(Action<T> func)
        {
            handlers.Add(func);
            return new Callback<T>();
        }
    }

    public static class SteamAPI
    {
        static Queue<Action> pending = new Queue<Action>();

        internal static void Post<T>(T answer) => pending.Enqueue(() =>
        {
            foreach (Action<T> handler in Callback<T>.handlers.ToArray())
                handler(answer);
        });

        // Called every frame (by the start), as a game's Steam manager does
        internal static void RunCallbacks()
        {
            for (int n = pending.Count; n > 0; n--)
                UnityEngine.Engine.Try(pending.Dequeue());
        }
    }

    // The shared folder: users/<id> holds a persona name, lobbies/<id> the owner's process and the lobby data
    internal static class SteamDir
    {
        internal static string path = Path.GetFullPath(Environment.GetEnvironmentVariable("STEAM_DIR") ?? Path.Combine(Path.GetTempPath(), "steam-standin"));
        internal static string persona = Environment.GetEnvironmentVariable("STEAM_NAME") ?? Environment.UserName;
        internal static ulong me;
        internal static List<ulong> ownLobbies = new List<ulong>();

        static SteamDir()
        {
            ulong hash = 14695981039346656037;
            foreach (char c in persona)
                hash = (hash ^ c) * 1099511628211;
            me = 76561197960265728 + (hash & 0xFFFFFFF);
            Directory.CreateDirectory(Path.Combine(path, "users"));
            Directory.CreateDirectory(Path.Combine(path, "lobbies"));
            File.WriteAllText(Path.Combine(path, "users", me.ToString()), persona);
            // A lobby goes when the instance that made it ends
            AppDomain.CurrentDomain.ProcessExit += (s, e) => ownLobbies.ForEach(id => File.Delete(Lobby(id)));
        }

        internal static string Lobby(ulong id) => Path.Combine(path, "lobbies", id.ToString());

        internal static Dictionary<string, string> Read(ulong id)
        {
            try
            {
                return File.ReadAllLines(Lobby(id)).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            }
            catch (IOException)
            {
                return null;
            }
        }

        internal static void Write(ulong id, Dictionary<string, string> data)
        {
            string temp = Lobby(id) + ".tmp";
            File.WriteAllLines(temp, data.Select(p => p.Key + "=" + p.Value));
            File.Move(temp, Lobby(id), true);
        }

        internal static bool Open(ulong id)
        {
            Dictionary<string, string> data = Read(id);
            if (data == null || !int.TryParse(data.GetValueOrDefault("owner.pid"), out int pid))
                return false;
            try
            {
                return !Process.GetProcessById(pid).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        internal static List<ulong> Friends() => Directory.GetFiles(Path.Combine(path, "users")).Select(f => ulong.Parse(Path.GetFileName(f))).Where(id => id != me).OrderBy(id => id).ToList();
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => new CSteamID(SteamDir.me);
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => SteamDir.persona;
        /// <summary>
        /// Counts every other user in the shared folder and ignores the flags; Steam counts only
        /// the friends matching them.
        /// </summary>
        public static int GetFriendCount(EFriendFlags iFriendFlags) => SteamDir.Friends().Count;
        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags) => new CSteamID(SteamDir.Friends()[iFriend]);
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            string file = Path.Combine(SteamDir.path, "users", steamIDFriend.ToString());
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }
    }

    public static class SteamMatchmaking
    {
        static List<ulong> lobbyList = new List<ulong>();

        /// <summary>
        /// The lobby type and cMaxMembers are ignored, so any number can join; Steam enforces the
        /// member cap.
        /// </summary>
        public static void CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            ulong id = 109775240000000000 + (ulong)Random.Shared.NextInt64(1, 1000000000);
            SteamDir.Write(id, new Dictionary<string, string> { ["owner.pid"] = Environment.ProcessId.ToString() });
            SteamDir.ownLobbies.Add(id);
            SteamAPI.Post(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = id });
            SteamAPI.Post(new LobbyEnter_t { m_ulSteamIDLobby = id });
        }

        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            Dictionary<string, string> data = SteamDir.Read(steamIDLobby.m_SteamID);
            if (data == null)
                return false;
            data[pchKey] = pchValue;
            SteamDir.Write(steamIDLobby.m_SteamID, data);
            return true;
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey) => SteamDir.Read(steamIDLobby.m_SteamID)?.GetValueOrDefault(pchKey) ?? "";

        /// <summary>
        /// Does nothing: every open lobby in the folder is listed, where Steam limits the search by
        /// distance.
        /// </summary>
        public static void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter eLobbyDistanceFilter) { }

        // The lobbies open now
        public static void RequestLobbyList()
        {
            lobbyList = Directory.GetFiles(Path.Combine(SteamDir.path, "lobbies")).Select(Path.GetFileName)
                .Where(n => ulong.TryParse(n, out _)).Select(ulong.Parse).Where(SteamDir.Open).ToList();
            SteamAPI.Post(new LobbyMatchList_t { m_nLobbiesMatching = (uint)lobbyList.Count });
        }

        public static CSteamID GetLobbyByIndex(int iLobby) => new CSteamID(lobbyList[iLobby]);

        public static bool RequestLobbyData(CSteamID steamIDLobby)
        {
            SteamAPI.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID });
            return SteamDir.Open(steamIDLobby.m_SteamID);
        }

        /// <summary>
        /// Enters any id, open or not, and never reports a failure; Steam's LobbyEnter_t carries a
        /// response that tells when entry failed.
        /// </summary>
        public static void JoinLobby(CSteamID steamIDLobby) => SteamAPI.Post(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID });
    }
}
