/*
 * Tests static methods of the OOBE assembly's Util type by reflection: flags written under
 * HKLM\SOFTWARE\PCManager\setting, and a support check that reads a product feature file and the
 * registry product name. The static constructor points Mono's file-backed registry at a temporary
 * folder. The instance constructor deletes both vendor trees, so each test starts with no keys.
 * Call runs a parameterless static method by name, and Setting reads one value back.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

public class UtilTests
{
    /// <summary>
    /// GetType returns null if the type is missing, and every Call would then throw a
    /// NullReferenceException.
    /// </summary>
    private static readonly Type Util = Assembly.Load("OOBE").GetType("OobeMain.Common.Util");

    // Util's own folder; off Windows it names a folder in the working folder.
    private const string ProductAdapter = @"C:\Program Files\Galvorio\PCManager\config\product_adapter";

    static UtilTests()
    {
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "OOBE.Tests.Registry"));
    }

    public UtilTests()
    {
        // xUnit builds a new instance for each test, so this runs before every one; false keeps a
        // missing tree from throwing.
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\PCManager", false);
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Galvorio", false);
    }

    private static object Call(string method)
    {
        // Results come back boxed, so Assert.Equal(false, ...) compares objects; a method that
        // takes arguments would throw here.
        return Util.GetMethod(method).Invoke(null, null);
    }

    private static object Setting(string name)
    {
        using (RegistryKey setting = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PCManager\setting"))
        {
            // Null covers both a missing setting key and a missing value.
            return setting?.GetValue(name);
        }
    }

    [Fact]
    public void OnceFlagIsSetOnlyUnderAnExistingRoot()
    {
        Call("SetOnce");
        // With no PCManager root, SetOnce must not create the flag.
        Assert.Equal(false, Call("IsSelfUpdateItemExist"));

        Registry.LocalMachine.CreateSubKey(@"SOFTWARE\PCManager").Close();
        Assert.Equal(false, Call("IsSelfUpdateItemExist"));
        Call("SetOnce");
        Assert.Equal(true, Call("IsSelfUpdateItemExist"));
        Assert.Equal(1, Setting("openonce"));
    }

    [Fact]
    public void OobeFirstWritesTheUpdateFlags()
    {
        Call("SetOOBEFirst");
        Assert.Equal(1, Setting("selfupdate"));
        Assert.Equal(1, Setting("checkupdate"));
        Assert.Null(Setting("SQGData"));
    }

    [Fact]
    public void SqgFirstAlsoWritesTheSqgFlag()
    {
        Call("SetSQGFirst");
        Assert.Equal(1, Setting("selfupdate"));
        Assert.Equal(1, Setting("checkupdate"));
        Assert.Equal(1, Setting("SQGData"));
    }

    [Fact]
    public void ModelsOnTheProductFeatureListAreRefused()
    {
        Directory.CreateDirectory(ProductAdapter);
        // The test expects "hubble-W19" to be refused by the "Hubble" entry despite the case and
        // the suffix, an unlisted "Darwin-W00" to pass, and no ProductName at all to be refused.
        File.WriteAllText(ProductAdapter + @"\ProductFeature.xml", "<config><sqgdata>\r\n  Kepler;Hubble;\r\n</sqgdata></config>");
        try
        {
            Assert.Equal(false, Call("VersionXmlSupport"));

            // Mono shares one handle for a key's every opening, so Util's Close ends this one too.
            Action<string> productName = name =>
            {
                using (RegistryKey product = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Galvorio\PCManager"))
                {
                    product.SetValue("ProductName", name);
                }
            };
            productName("hubble-W19");
            Assert.Equal(false, Call("VersionXmlSupport"));
            productName("Darwin-W00");
            Assert.Equal(true, Call("VersionXmlSupport"));
        }
        finally
        {
            File.Delete(ProductAdapter + @"\ProductFeature.xml");
            Directory.Delete(ProductAdapter);
        }
    }
}
