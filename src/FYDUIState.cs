using System.IO;
using System.Reflection;
using LitJson;
using UnityEngine;

/// <summary>
/// The state of the control screens' modes, trims and language, kept for the next start: Save
/// writes it as JSON in the app's data folder, Instance reads it back. The speed is kept in
/// PlayerPrefs under the key the controllers read it from.
/// </summary>
public class FYDUIState
{
    public bool autoSaveParamters = true;
    public bool staticHeightMode = false;
    public bool gravityMode = false;
    public bool noHeadMode = false;
    public bool oneKeyReturn = false;
    public bool enableGyroscope = false;
    public bool rightHandMode = false;
    public bool iszh_cn = false;
    public int AILSeekbarValue = 0;
    public int ELESeekbarValue = 0;
    public int RUDDSeekbarValue = 0;
    public int CLOUDSeekbarValue = 0;

    public int speedIndex
    {
        get { return PlayerPrefs.GetInt("jl_pref_speed_index", 2); }
        set { PlayerPrefs.SetInt("jl_pref_speed_index", value); }
    }

    private static FYDUIState instance;

    public static FYDUIState Instance
    {
        get
        {
            if (instance == null)
            {
                instance = File.Exists(FilePath) ? JsonMapper.ToObject<FYDUIState>(File.ReadAllText(FilePath)) : new FYDUIState();
                Application.quitting += () => instance.Save();
            }
            return instance;
        }
    }

    static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "FYDUIState.json"); }
    }

    public void Save()
    {
        JsonData data = new JsonData();
        foreach (FieldInfo field in GetType().GetFields())
        {
            data[field.Name] = new JsonData(field.GetValue(this));
        }
        File.WriteAllText(FilePath, data.ToJson());
    }
}
