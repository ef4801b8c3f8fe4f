// Part of the plain stand-in of the Unity engine (UNet), not Unity's code: the one part of UNet's
// weaver that the scripts rely on, done at run time with Harmony (the NuGet package Lib.Harmony).
// UNet's weaver rewrote every call of a [Command] method so that on a client that is not the
// server the call is sent to the server instead of running the body there. The first time
// networking starts (NetworkManager.StartHost or StartClient), every [Command] method of a
// NetworkBehaviour in the loaded assemblies that use this one gets a prefix: on a client that
// joined a remote host, the call goes through Host.SendCommand's path (recorded in sentCommands,
// or dropped with a warning without authority) and the body does not run; on the server or host,
// and so for Host.RemoteCommand, the body runs as before. ClientRpcs are left as they are.
using System;
using System.Linq;
using System.Reflection;
using HarmonyLib;

namespace UnityEngine.Networking
{
    internal static class CommandWeaver
    {
        private static bool _patched;

        internal static void PatchCommands()
        {
            if (_patched)
            {
                return;
            }
            _patched = true;
            Assembly engine = typeof(NetworkBehaviour).Assembly;
            Harmony harmony = new Harmony("UnityEngine.StandIn.CommandWeaver");
            HarmonyMethod prefix = new HarmonyMethod(typeof(CommandWeaver).GetMethod("SendFromClient", BindingFlags.Static | BindingFlags.NonPublic));
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly != engine && !assembly.GetReferencedAssemblies().Any(a => a.Name == engine.GetName().Name))
                {
                    continue;
                }
                foreach (Type type in LoadableTypes(assembly))
                {
                    if (!type.IsSubclassOf(typeof(NetworkBehaviour)) || type.ContainsGenericParameters)
                    {
                        continue;
                    }
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!method.IsAbstract && method.IsDefined(typeof(CommandAttribute), false))
                        {
                            harmony.Patch(method, prefix);
                        }
                    }
                }
            }
        }

        // The prefix: false skips the Command's body.
        private static bool SendFromClient(object __instance, MethodBase __originalMethod, object[] __args)
        {
            if (!NetworkState.clientOnly)
            {
                return true;
            }
            StandIn.Host.SendCommand((NetworkBehaviour)__instance, (MethodInfo)__originalMethod, (object[])__args.Clone());
            return false;
        }

        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
