// Stand-in for Mirror (with Steam's relay transport): host and players on loopback TCP, GAME_PORT.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    /// <summary>
    /// requiresAuthority is never read here, so a command runs whichever object it targets; Mirror
    /// drops a command from a client without authority over the object while this is true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { public bool requiresAuthority = true; }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class TargetRpcAttribute : Attribute { }

    public class NetworkConnection
    {
        internal TcpClient socket;
        internal StreamWriter writer;
        // Has loaded the game scene: gets the ClientRpcs
        internal bool ready;

        internal void Send(JsonObject message)
        {
            try
            {
                writer?.WriteLine(message.ToJsonString());
            }
            catch (Exception e)
            {
                Console.WriteLine("[network] send failed: " + e.Message);
            }
        }

        internal void Close() => socket?.Close();
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        internal int connectionId;
    }

    public static class NetworkServer
    {
        public static bool active { get; internal set; }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        // Routing is patched in before the first call of a game's network method
        static NetworkBehaviour() => Weaver.Patch();

        /// <summary>
        /// True for every behaviour while this instance hosts; in Mirror it is true only for
        /// objects spawned on the server.
        /// </summary>
        public bool isServer => NetworkServer.active;
    }

    public class NetworkManager : MonoBehaviour
    {
        public int maxConnections = 100;
        public string networkAddress = "localhost";
        internal int onlineScene = 1, offlineScene = 0;

        internal static NetworkManager singleton;
        // Received messages, run on the main thread in the frame
        internal static ConcurrentQueue<Action> received = new ConcurrentQueue<Action>();
        internal static NetworkConnectionToClient hostConnection;
        internal static List<NetworkConnectionToClient> connections = new List<NetworkConnectionToClient>();
        internal static NetworkConnection toServer;
        static TcpListener listener;

        static int Port => int.TryParse(Environment.GetEnvironmentVariable("GAME_PORT"), out int port) ? port : 7777;

        void Awake()
        {
            singleton = this;
            DontDestroyOnLoad(gameObject);
            Engine.sceneLoaded += index =>
            {
                if (index == onlineScene && toServer != null)
                    toServer.Send(new JsonObject { ["ready"] = true });
            };
        }

        void Update()
        {
            while (received.TryDequeue(out Action action))
                Engine.Try(action);
        }

        public void StartHost()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            NetworkServer.active = true;
            hostConnection = new NetworkConnectionToClient { ready = true };
            Console.WriteLine($"[network] hosting on 127.0.0.1:{Port}");
            TcpListener l = listener;
            new Thread(() =>
            {
                int id = 1;
                try
                {
                    while (true)
                    {
                        TcpClient socket = l.AcceptTcpClient();
                        NetworkConnectionToClient conn = new NetworkConnectionToClient { connectionId = id++, socket = socket, writer = new StreamWriter(socket.GetStream()) { AutoFlush = true } };
                        received.Enqueue(() => connections.Add(conn));
                        Read(conn, message => ServerReceive(conn, message), () => ServerDisconnect(conn));
                    }
                }
                catch (Exception)
                {
                    // The listener is stopped
                }
            }) { IsBackground = true }.Start();
            SceneManager.LoadScene(onlineScene);
        }

        public void StartClient()
        {
            // Steam's relay would route the host's Steam ID; here it is a port on this machine
            Console.WriteLine($"[network] connecting to {networkAddress} through 127.0.0.1:{Port}");
            try
            {
                TcpClient socket = new TcpClient();
                // Ignores networkAddress and connects at once, blocking, to the loopback port,
                // then loads the online scene itself; Mirror connects through its transport to
                // networkAddress and loads the scene when the server tells it to.
                socket.Connect(IPAddress.Loopback, Port);
                NetworkConnection conn = new NetworkConnection { socket = socket, writer = new StreamWriter(socket.GetStream()) { AutoFlush = true } };
                toServer = conn;
                Read(conn, ClientReceive, () =>
                {
                    if (toServer == conn)
                    {
                        Console.WriteLine("[network] the host has gone");
                        StopClient();
                    }
                });
                SceneManager.LoadScene(onlineScene);
            }
            catch (SocketException e)
            {
                Console.WriteLine("[network] cannot connect: " + e.Message);
                SceneManager.LoadScene(offlineScene);
            }
        }

        public void StopHost()
        {
            NetworkServer.active = false;
            listener?.Stop();
            foreach (NetworkConnectionToClient conn in connections)
                conn.Close();
            connections.Clear();
            SceneManager.LoadScene(offlineScene);
        }

        public void StopClient()
        {
            NetworkConnection conn = toServer;
            toServer = null;
            conn?.Close();
            SceneManager.LoadScene(offlineScene);
        }

        /// <summary>
        /// Empty here, so calling the base method removes nothing; Mirror's base method destroys
        /// the connection's player objects.
        /// </summary>
        public virtual void OnServerDisconnect(NetworkConnectionToClient conn) { }

        // Reads one JSON message a line on a thread of its own; each is run in the frame
        static void Read(NetworkConnection conn, Action<JsonObject> onMessage, Action onClose)
        {
            new Thread(() =>
            {
                try
                {
                    StreamReader reader = new StreamReader(conn.socket.GetStream());
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        JsonObject message = JsonNode.Parse(line).AsObject();
                        received.Enqueue(() => onMessage(message));
                    }
                }
                catch (Exception)
                {
                    // The connection is closed
                }
                received.Enqueue(onClose);
            }) { IsBackground = true }.Start();
        }

        static void ServerReceive(NetworkConnectionToClient conn, JsonObject message)
        {
            if (message.ContainsKey("ready"))
                conn.ready = true;
            else if (NetworkServer.active)
                Weaver.Receive(message, conn);
        }

        static void ServerDisconnect(NetworkConnectionToClient conn)
        {
            if (!connections.Remove(conn))
                return;
            Console.WriteLine($"[network] player connection {conn.connectionId} closed");
            singleton.OnServerDisconnect(conn);
        }

        static void ClientReceive(JsonObject message)
        {
            if (toServer != null && Engine.activeScene == singleton.onlineScene)
                Weaver.Receive(message, toServer);
        }
    }

    // Does what Mirror's weaver does: a [Command] runs on the host, a [ClientRpc] on the host and every player, a [TargetRpc] on one player
    internal static class Weaver
    {
        static bool patched, runLocal;

        internal static void Patch()
        {
            if (patched)
                return;
            patched = true;
            HarmonyLib.Harmony harmony = new HarmonyLib.Harmony("mirror.standin");
            HarmonyLib.HarmonyMethod prefix = new HarmonyLib.HarmonyMethod(typeof(Weaver).GetMethod(nameof(Prefix), BindingFlags.Static | BindingFlags.NonPublic));
            foreach (Type type in typeof(NetworkBehaviour).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(NetworkBehaviour))))
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Kind(method) != null)
                        harmony.Patch(method, prefix);
        }

        static string Kind(MethodInfo m) =>
            m.IsDefined(typeof(CommandAttribute)) ? "cmd" : m.IsDefined(typeof(ClientRpcAttribute)) ? "rpc" : m.IsDefined(typeof(TargetRpcAttribute)) ? "target" : null;

        static bool Prefix(NetworkBehaviour __instance, MethodBase __originalMethod, object[] __args)
        {
            if (runLocal)
            {
                runLocal = false;
                return true;
            }
            MethodInfo method = (MethodInfo)__originalMethod;
            ParameterInfo[] parameters = method.GetParameters();
            switch (Kind(method))
            {
                case "cmd":
                    if (NetworkServer.active)
                    {
                        for (int i = 0; i < parameters.Length; i++)
                            if (parameters[i].ParameterType == typeof(NetworkConnectionToClient))
                                __args[i] = NetworkManager.hostConnection;
                        Invoke(__instance, method, __args);
                    }
                    else
                        NetworkManager.toServer?.Send(Message(method, parameters, __args));
                    break;
                case "rpc":
                    if (NetworkServer.active)
                    {
                        JsonObject message = Message(method, parameters, __args);
                        foreach (NetworkConnectionToClient conn in NetworkManager.connections)
                            if (conn.ready)
                                conn.Send(message);
                        Invoke(__instance, method, __args);
                    }
                    break;
                case "target":
                    if (NetworkServer.active)
                    {
                        NetworkConnection target = __args[0] as NetworkConnection;
                        // A TargetRpc whose first argument is null or not a connection runs on the
                        // host here; Mirror sends such a call to the client that owns the object.
                        if (target == null || target == NetworkManager.hostConnection)
                            Invoke(__instance, method, __args);
                        else
                            target.Send(Message(method, parameters, __args));
                    }
                    break;
            }
            return false;
        }

        static void Invoke(object target, MethodInfo method, object[] args)
        {
            runLocal = true;
            Engine.Try(() => method.Invoke(target, args));
            runLocal = false;
        }

        // The arguments as JSON by their declared types; connections are not sent
        static JsonObject Message(MethodInfo method, ParameterInfo[] parameters, object[] args)
        {
            JsonArray values = new JsonArray();
            for (int i = 0; i < parameters.Length; i++)
                if (!typeof(NetworkConnection).IsAssignableFrom(parameters[i].ParameterType))
                    values.Add(JsonSerializer.SerializeToNode(args[i], parameters[i].ParameterType));
            return new JsonObject { ["type"] = method.DeclaringType.Name, ["method"] = method.Name, ["args"] = values };
        }

        internal static void Receive(JsonObject message, NetworkConnection from)
        {
            Type type = typeof(NetworkBehaviour).Assembly.GetTypes().First(t => t.Name == (string)message["type"]);
            MethodInfo method = type.GetMethod((string)message["method"], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Commands only go to the host, RPCs only to players
            if ((Kind(method) == "cmd") != NetworkServer.active)
                return;
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            JsonArray values = message["args"].AsArray();
            for (int i = 0, v = 0; i < parameters.Length; i++)
                args[i] = typeof(NetworkConnection).IsAssignableFrom(parameters[i].ParameterType)
                    ? from
                    : JsonSerializer.Deserialize(values[v++], parameters[i].ParameterType);
            // The call goes to the first live, non-template object with a component of the
            // method's type, not to one particular networked object; Mirror routes each call to
            // the object with the network id it was sent for.
            GameObject manager = Engine.objects.FirstOrDefault(go => !go.destroyed && !go.template && Find(go, type) != null);
            if (manager == null)
                Console.WriteLine($"[network] no {type.Name} in the scene for {method.Name}");
            else
                Invoke(Find(manager, type), method, args);
        }

        static Component Find(GameObject go, Type type)
        {
            foreach (Component c in go.components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }
    }
}
