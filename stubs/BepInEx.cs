// Stand-in for BepInEx: the plugin attribute, the plugin base class and its log source,
// which writes to the console as BepInEx's console does.
using System.Reflection;

namespace BepInEx;

public class BepInPlugin : System.Attribute
{
    public readonly string Name;

    public BepInPlugin(string guid, string name, string version) { Name = name; }
}

public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
{
    protected ManualLogSource Logger { get; }

    protected BaseUnityPlugin()
    {
        Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
    }
}

public class ManualLogSource(string sourceName)
{
    public void LogInfo(object data) => System.Console.WriteLine("[Info   :" + sourceName + "] " + data);
}
