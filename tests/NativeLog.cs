using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Points a stand-in's record file (an environment variable the stubs/ libraries read on every
/// call) at a fresh temporary file and reads it back.
/// </summary>
public sealed class NativeLog
{
    private readonly string path = Path.GetTempFileName();

    public NativeLog(string variable)
    {
        Environment.SetEnvironmentVariable(variable, path);
    }

    public string Text => File.ReadAllText(path);
}
