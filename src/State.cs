/*
 * Static holder for player settings stored in PlayerPrefs. GetState writes defaults for any key
 * not yet saved: solved ids of 1 for the four image groups, isFirst "true", points 0, difficulty
 * 0, music on, not purchased. It then loads those values into the fields and sets
 * A.dataPermissions. Until then the fields keep their C# defaults. The Save, Load and HasKey
 * helpers are thin wrappers over PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class State
{
    public static string name;
    public static int difficultyId;
    public static int points;
    public static int isMusicEnabling;
    public static string isFirst;

    public static int solvedCurrId = 1;
    public static bool isName = false;

    public static int isPurchased;
    public static void GetState()
    {
        // Solved ids are only seeded here; they are not loaded into any field.
        if (!HasKey("Main_solved_id"))
            SaveInt("Main_solved_id", 1);
        if (!HasKey("Butterflies_solved_id"))
            SaveInt("Butterflies_solved_id", 1);
        if (!HasKey("Crystals_solved_id"))
            SaveInt("Crystals_solved_id", 1);
        if (!HasKey("Hearts_solved_id"))
            SaveInt("Hearts_solved_id", 1);


        if (!HasKey("isFirst"))
            SaveStr("isFirst", "true");
        // Loads after the default is seeded, so a first run reads "true".
        isFirst = LoadStr("isFirst");



        Next();
    }

    static void Next()
    {
        if (!HasKey("points"))
            SaveInt("points", 0);

        points = LoadInt("points");


        if (!HasKey("difficulty"))
            SaveInt("difficulty", 0);

        difficultyId = LoadInt("difficulty");


        if (!HasKey("isMusicEnabling"))
            SaveInt("isMusicEnabling", 1); // включен 1, выключен 0

        isMusicEnabling = LoadInt("isMusicEnabling");

        if (!HasKey("isPurchased"))
            SaveInt("isPurchased", 0); // включен 1, выключен 0

        isPurchased = LoadInt("isPurchased");

        A.dataPermissions = true;
    }

    public static void SetName(string _name, bool _isName)
    {
        SaveStr("name", _name);
        name = _name;

        isName = _isName;

        // The flag is stored as the string "true" or "false" rather than an int, unlike the other
        // flags.
        if (_isName)
            SaveStr("isName", "true");
        else
            SaveStr("isName", "false");
    }

    public static void LevelCompleted(string _level)
    {
        // Marks a level as completed by storing 1 under the level's own name as the key.
        PlayerPrefs.SetInt(_level, 1);
    }







    public static void SaveF(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static float LoadF(string key)
    {
        return PlayerPrefs.GetFloat(key);
    }


    public static void SaveInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static int LoadInt(string key)
    {
        // PlayerPrefs returns 0 for a missing key, which is why GetState seeds defaults before
        // loading.
        return PlayerPrefs.GetInt(key);
    }


    public static void SaveStr(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static string LoadStr(string key)
    {
        return PlayerPrefs.GetString(key);
    }


    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }
}
