/*
 * Checks OOBE's language files without starting WPF. The strings App's methods load are read from
 * its IL with Mono.Cecil, and the compiled resource names are read from the assembly's
 * g.resources.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Xunit;

public class LanguageFilesTests
{
    // Every code App.IsSupportLanguage accepts; LoadLanguageResource loads "<code>.xaml" for it.
    private static readonly string[] Codes =
    {
        "ar_EG", "ar_QA", "ar_SA", "bg_BG", "bs_BA", "cs_CZ", "da_DK", "de_DE", "el_GR",
        "en_GB", "en_US", "es_ES", "es_MX", "es_US", "et_EE", "fa_IR", "fi_FI", "fr_CA",
        "fr_FR", "hr_HR", "hu_HU", "in_ID", "it_IT", "iw_IL", "ja_JP", "kk_KZ", "km_KH",
        "ko_KR", "lo_LA", "lt_LT", "lv_LV", "mk_MK", "my_MM", "nb_NO", "ne_NP", "nl_NL",
        "pl_PL", "pt_BR", "pt_PT", "ro_RO", "ru_RU", "sk_SK", "sl_SI", "sr_Latn_RS", "sv_SE",
        "th_TH", "tr_TR", "vi_VN", "zh_CN", "zh_HK", "zh_TW", "zz_ZX"
    };

    // App derives from WPF's Application, which Mono cannot load, so the strings an App method
    // compares the language with, and gives it, are read from its IL in order.
    private static List<string> Strings(string method)
    {
        // Single throws unless exactly one method has this name, so an overload would fail the
        // test.
        MethodDefinition definition = AssemblyDefinition.ReadAssembly(Assembly.Load("OOBE").Location).MainModule
            .GetType("OOBE.App").Methods.Single(m => m.Name == method);
        // Only string constants are kept, and other operands such as numbers are dropped.
        return definition.Body.Instructions.Where(i => i.OpCode == OpCodes.Ldstr).Select(i => (string)i.Operand).ToList();
    }

    [Fact]
    public void ModernHebrewAndIndonesianCodesLoadTheLegacyFiles()
    {
        List<string> strings = Strings("LoadLanguageResource");
        // The string after each modern code is what the method gives for it. If the code were
        // absent, IndexOf's -1 would read strings[0].
        Assert.Equal("iw_IL", strings[strings.IndexOf("HE_IL") + 1]);
        Assert.Equal("in_ID", strings[strings.IndexOf("ID_ID") + 1]);
    }

    [Fact]
    public void EverySupportedLanguageHasItsCompiledDictionary()
    {
        Assembly oobe = Assembly.Load("OOBE");
        List<string> accepted = Strings("IsSupportLanguage");
        var compiled = new HashSet<string>();
        using (var reader = new ResourceReader(oobe.GetManifestResourceStream("OOBE.g.resources")))
        {
            foreach (DictionaryEntry entry in reader)
            {
                compiled.Add((string)entry.Key);
            }
        }

        // Guards the list itself, so a dropped or added code shows up here.
        Assert.Equal(52, Codes.Length);
        foreach (string code in Codes)
        {
            Assert.Contains(code, accepted);
            // WPF compiles each XAML page into g.resources under a lowercased .baml name, so
            // zh_CN.xaml becomes zh_cn.baml.
            Assert.Contains(code.ToLowerInvariant() + ".baml", compiled);
        }
    }
}
