/*
 * Keeps money, XP, upgrade levels and high scores as static state. It persists them, together with
 * MenuManager's colours and model ids and the language flag, as JSON in save.dat under the
 * persistent data path. Load falls back to Reset when the file is missing or unparsable, and Reset
 * writes the defaults back out.
 */
using UnityEngine;
using System.IO;


public class SaveLoad : MonoBehaviour {


    public static int money = 0;
    public static int[] upgrades = new int[] {1,1,1,1,1};
    public static int[] highScores = new int[4];
    public static int xp = 0;

    public static void Reset()
    {
        money = 0;
        xp = 0;
        upgrades = new int[] { 1, 1, 1, 1 };
        highScores = new int[4];
        Language.translate = false;
        MenuManager.currentColor = new Color[] { Color.red, new Color32(64, 64, 64, 255), new Color32(51, 51, 51, 255), new Color32(200, 200, 200, 255) };
        MenuManager.savedModelId = new int[4];
        Save();
    }

	public static void Save()
    {

        if (!File.Exists(Application.persistentDataPath + "/save.dat"))
        {
            File.Create(Application.persistentDataPath + "/save.dat").Dispose();
        }

        SaveData data = new SaveData();

        data.money = money;
        data.xp = xp;
        data.upgrades = upgrades;
        data.highScores = highScores;
        data.isFrench = Language.translate;
        data.savedModelId = MenuManager.savedModelId;

        // Colours are stored as "#RRGGBB" without alpha, the form TryParseHtmlString reads back in
        // Load.
        for (int i = 0; i < 4; i++)
        {
            data.savedColors[i] = "#"+ColorUtility.ToHtmlStringRGB(MenuManager.currentColor[i]);
        }

        File.WriteAllText(Application.persistentDataPath + "/save.dat", JsonUtility.ToJson(data));
    }

    public static void Load()
    {

        if (File.Exists(Application.persistentDataPath + "/save.dat"))
        {
            SaveData data = null;
            try
            {
                data = JsonUtility.FromJson<SaveData>(File.ReadAllText(Application.persistentDataPath + "/save.dat"));
            }
            catch (System.ArgumentException)
            {
            }

            // If FromJson threw ArgumentException, data is still null here, and Reset overwrites
            // save.dat with defaults.
            if (data == null)
            {
                Reset();
                return;
            }

            // The arrays are taken over by reference from the parsed object.
            money = data.money;
            xp = data.xp;
            upgrades = data.upgrades;
            highScores = data.highScores;
            Language.translate = data.isFrench;
            MenuManager.savedModelId = data.savedModelId;

            for (int i = 0; i < 4; i++)
            {
                // Parses straight into the static colour array; four saved strings are expected.
                ColorUtility.TryParseHtmlString(data.savedColors[i] , out MenuManager.currentColor[i]);
            }
        } else
        {
            Reset();
        }
    }

}
[System.Serializable]
class SaveData
{
    public int money = 0;
    public int xp = 0;
    public int[] upgrades = new int[] { 1, 1, 1, 1 };
    public int[] highScores = new int[4];
    public bool isFrench;

    /// <summary>
    /// These defaults are MenuManager's starting colours in hex form.
    /// </summary>
    public string[] savedColors = new string[] {"#FF0000","#404040","#333333","#C8C8C8" };
    public int[] savedModelId = new int[4];
}
