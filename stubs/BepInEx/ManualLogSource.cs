// Stand-in for the BepInEx mod loader: a log source that writes each line to the console.
using System;

namespace BepInEx.Logging;

public class ManualLogSource(string sourceName)
{
    public string SourceName { get; } = sourceName;

    public void LogInfo(object data) => Log("Info", data);
    public void LogWarning(object data) => Log("Warning", data);
    public void LogError(object data) => Log("Error", data);
    public void LogDebug(object data) => Log("Debug", data);

    private void Log(string level, object data) => Console.Out.WriteLine($"[{level,-7}:{SourceName}] {data}");
}
