/*
 * Picks the language resources for the whole application when it starts. It reads the user's
 * locale name through Util.GetCurrentLanguage, rewrites it into the underscore form used by the
 * resource file names, and falls back to en_US when the name is too short or not on the supported
 * list. It then loads both the chosen dictionary and en_US.xaml and merges them into the
 * application resources, en_US first, so that en_US supplies any key the chosen language lacks. If
 * either file fails to load, nothing is merged and the windows fall back on whatever defaults they
 * carry.
 */
using System;
using System.Windows;
using OobeMain;
using OobeMain.Common;
using System.Windows.Threading;

namespace OOBE
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void LoadLanguageResource()
        {
            //得到当前语言
            string cl = Util.GetCurrentLanguage();
            // Registry locale names use hyphens while the resource files use underscores, so
            // "de-DE" becomes "de_DE" here.
            cl = cl.Replace('-', '_');

            //从注册表读取的语言字符串长度为小于2，设置为英文
            if (cl.Length < 2)
            {
                // This also covers the empty string that GetCurrentLanguage returns when the
                // International key cannot be opened.
                cl = "en_US";
            }
            else if(cl.ToUpper() == "SR_LATN_RS")
            {
                // This needs its own case because the general rule below would give "sr_latn_RS",
                // which the exact match in IsSupportLanguage rejects.
                cl = "sr_Latn_RS";
            }
            else if (cl.ToUpper() == "HE_IL")
            {
                // The name "he_IL" is not on the supported list; it is matched to the "iw_IL"
                // entry instead.
                cl = "iw_IL";
            }
            else if (cl.ToUpper() == "ID_ID")
            {
                // The Indonesian resources are stored under "in_ID".
                cl = "in_ID";
            }
            else
            {
                // Everything except the last two characters is lower-cased and those two are
                // upper-cased, e.g. "DE_de" gives "de_" + "DE" = "de_DE".
                cl = cl.Substring(0, cl.Length - 2).ToLower() + cl.Substring(cl.Length - 2, 2).ToUpper();
            }

            // Names that normalize cleanly but are not listed, e.g. "xx_YY", end up as en_US.
            if (!IsSupportLanguage(cl))
            {
                cl = "en_US";
            }
            //根据语言加资载相应的资源文件
            ResourceDictionary rd = null;
            ResourceDictionary dic = null;
            try
            {
                // LoadComponent throws when the named .xaml resource does not exist, and the catch
                // below then returns without merging either dictionary.
                rd = System.Windows.Application.LoadComponent(new Uri(cl + ".xaml", UriKind.Relative)) as ResourceDictionary;
                dic = System.Windows.Application.LoadComponent(new Uri("en_US.xaml", UriKind.Relative)) as ResourceDictionary;
            }
            catch (Exception)
            {
                return;
            }
           
            // WPF searches merged dictionaries from the last one added backwards, so the chosen
            // language overrides en_US and en_US fills the gaps.
            if (rd != null && dic != null)
            {
                //外部变量资源 用于默认语言
                this.Resources.MergedDictionaries.Add(dic);
                //要用的语言资源
                this.Resources.MergedDictionaries.Add(rd);
            }
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so callers must pass the normalized form,
        /// e.g. "sr_Latn_RS" and not "sr_latn_RS".
        /// </summary>
        public bool IsSupportLanguage(string language)
        {
            switch(language)
            {
                case "ar_EG":
                case "ar_QA":
                case "ar_SA":
                case "bg_BG":
                case "bs_BA":
                case "cs_CZ":
                case "da_DK":
                case "de_DE":
                case "el_GR":
                case "en_GB":
                case "en_US":
                case "es_ES":
                case "es_MX":
                case "es_US":
                case "et_EE":
                case "fa_IR":
                case "fi_FI":
                case "fr_CA":
                case "fr_FR":
                case "hr_HR":
                case "hu_HU":
                case "in_ID":
                case "it_IT":
                case "iw_IL":
                case "ja_JP":
                case "kk_KZ":
                case "km_KH":
                case "ko_KR":
                case "lo_LA":
                case "lt_LT":
                case "lv_LV":
                case "mk_MK":
                case "my_MM":
                case "nb_NO":
                case "ne_NP":
                case "nl_NL":
                case "pl_PL":
                case "pt_BR":
                case "pt_PT":
                case "ro_RO":
                case "ru_RU":
                case "sk_SK":
                case "sl_SI":
                case "sr_Latn_RS":
                case "sv_SE":
                case "th_TH":
                case "tr_TR":
                case "vi_VN":
                case "zh_CN":
                case "zh_HK":
                case "zh_TW":
                case "zz_ZX":
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        /// <summary>
        /// Merging at startup makes the strings available to windows created later, such as
        /// MainWindow reading IDS_PC_GENERAL_OOBE_shortCut.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            LoadLanguageResource();
        }
    }
}
