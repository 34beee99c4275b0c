using LitJson;
using UnityEngine;

/// <summary>
/// The app's strings in four locales, from the table Resources/I18n.json (key -> locale -> text).
/// The locale is kept in the singleton, so it survives scene reloads.
/// </summary>
public class I18n
{
    public const string ZH_CN = "zh-CN";
    public const string EN_US = "en-US";
    public const string de = "de";
    public const string fr = "fr";

    private static I18n instance;
    private JsonData table;

    public static I18n Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new I18n();
            }
            return instance;
        }
    }

    public string CurrentLocale { get; set; }

    I18n()
    {
        CurrentLocale = FYDUIState.Instance.iszh_cn ? ZH_CN : EN_US;
        table = JsonMapper.ToObject(Resources.Load<TextAsset>("I18n").text);
    }

    public string s(string key)
    {
        if (!table.ContainsKey(key) || !table[key].ContainsKey(CurrentLocale))
        {
            return key;
        }
        return (string)table[key][CurrentLocale];
    }
}
