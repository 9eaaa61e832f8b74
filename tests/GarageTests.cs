/*
 * Drives the garage scene through the host's text commands and checks the menus, the save file and
 * the statics the scripts share. Each test starts from a fresh engine on an empty temporary
 * folder, and StartWith writes a save.dat and restarts so the scene reflects it. The assertions
 * read objects by name, the statics of SaveLoad, MenuManager and Language, and the JSON text
 * written to save.dat.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GarageTests : Play
{
    /// <summary>
    /// Looked up by name on every use, so after a StartWith restart it returns the new scene's
    /// MenuManager, not the old one.
    /// </summary>
    MenuManager Menu => Get<MenuManager>("Menu");

    [Fact]
    public void Starts_in_the_garage_with_the_save_loaded_the_fps_shown_and_the_garage_music()
    {
        // XP 2500 is 500 past the 2000 that level 2 needs, which is what the XP label must show
        // against the next step of 3000.
        StartWith("{\"money\":300,\"xp\":2500,\"highScores\":[120,0,0,0]}");
        string shown = Run("wait 2", "show");

        Assert.Contains("level: Garage", shown);
        Assert.Contains("Main menu/Money: \"300\"", shown);
        Assert.Contains("Main menu/XP: \"Level 2 - 500/3000 XP\"", shown);
        Assert.Contains("Grassy_Hills button/Best: \"Best : 120m\"", shown);
        Assert.Matches("label: 5[6-9] FPS", shown);
        // The music plays from the AudioSource on the object named FPS Counter; the race tests
        // read the same source.
        Assert.Equal("Garage music", Get<AudioSource>("FPS Counter").clip.name);
    }

    [Fact]
    public void A_save_reads_back_the_same()
    {
        (SaveLoad.money, SaveLoad.xp, SaveLoad.upgrades, SaveLoad.highScores) = (42, 7000, new[] { 3, 4, 5, 6 }, new[] { 10, 20, 30, 40 });
        Language.translate = true;
        MenuManager.currentColor[1] = new Color32(0x12, 0x34, 0x56, 255);
        MenuManager.savedModelId = new[] { 0, 1, 1, 0 };
        // Save writes these values; the next two lines clear them, down to a zero Color and a null
        // model array, so each assertion below passes only if Load restored it from the file.
        SaveLoad.Save();
        (SaveLoad.money, SaveLoad.xp, SaveLoad.upgrades, SaveLoad.highScores, Language.translate) = (0, 0, null, null, false);
        (MenuManager.currentColor[1], MenuManager.savedModelId) = (new Color(), null);
        SaveLoad.Load();

        Assert.Equal((42, 7000, true), (SaveLoad.money, SaveLoad.xp, Language.translate));
        Assert.Equal(new[] { 3, 4, 5, 6 }, SaveLoad.upgrades);
        Assert.Equal(new[] { 10, 20, 30, 40 }, SaveLoad.highScores);
        Assert.Equal("123456", ColorUtility.ToHtmlStringRGB(MenuManager.currentColor[1]));
        Assert.Equal(new[] { 0, 1, 1, 0 }, MenuManager.savedModelId);
    }

    [Theory]
    [InlineData("not JSON")]
    [InlineData(null)]
    public void A_save_that_is_not_json_or_missing_gives_the_defaults_and_writes_them(string save)
    {
        // Deleting first makes the null case a missing file; the other case writes text that
        // cannot parse.
        File.Delete(SavePath);
        if (save != null) File.WriteAllText(SavePath, save);
        // A nonzero value shows that Load overwrites money with the default 0 rather than keeping
        // what was in memory.
        SaveLoad.money = 99;
        SaveLoad.Load();

        Assert.Equal(0, SaveLoad.money);
        Assert.Equal(new[] { 1, 1, 1, 1 }, SaveLoad.upgrades);
        Assert.Contains("\"money\":0", File.ReadAllText(SavePath));
    }

    [Fact]
    public void Menus_switch_the_camera_follows_escape_goes_back_and_saves_then_quits()
    {
        Run("call Menu SwitchMenu 1", "wait 3");
        Assert.True(Menu.menuList[1].activeSelf && !Menu.menuList[0].activeSelf);
        Assert.True((Find("Main Camera").transform.position - Menu.menuView[1].position).magnitude < 0.5f);

        // With the file gone, its return proves the first Escape saved while going back to menu 0;
        // the second Escape, from the main menu, quits.
        File.Delete(SavePath);
        Run("key Escape");
        Assert.True(Menu.menuList[0].activeSelf && File.Exists(SavePath));
        Assert.False(Engine.quit);
        Run("key Escape");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void Paint_and_parts_change_the_car_carry_into_the_race_and_are_saved()
    {
        // Renderer 2 is the tires here, so the colour and shape 1, the mesh named Tire 2, land on
        // every Tire-tagged object.
        Run("call Menu SwitchMenu 2", "call Menu SelectRenderer 2", "call Menu ChangeColor #00FF00", "call Menu ChangeShape 1");
        Assert.True(Find("Tire choices").activeSelf);
        Assert.All(GameObject.FindGameObjectsWithTag("Tire"), tire =>
            Assert.Equal(("Tire 2", "00FF00"), (tire.GetComponent<MeshFilter>().mesh.name, ColorUtility.ToHtmlStringRGB(tire.GetComponent<Renderer>().material.color))));

        // A bad hex still applies: the zero colour.
        Run("call Menu SelectRenderer 0", "call Menu ChangeColor nonsense", "call Menu SwitchMenu 0");
        Assert.Equal(new Color(), Get<Renderer>("Body").material.color);
        // Going back to menu 0 saved the file: slot 0 holds the zero colour as #000000, and slot 2
        // the green tires with model 1.
        Assert.Contains("\"savedColors\":[\"#000000\",\"#404040\",\"#00FF00\",\"#C8C8C8\"],\"savedModelId\":[0,0,1,0]", File.ReadAllText(SavePath));

        Run("call Menu LoadGame Grassy_Hills", "wait 0.1");
        GameObject raceTire = GameObject.FindGameObjectsWithTag("Tire")[3];
        Assert.Equal("Tire 2", raceTire.GetComponent<MeshFilter>().mesh.name);
        Assert.Equal("00FF00", ColorUtility.ToHtmlStringRGB(raceTire.GetComponent<Renderer>().material.color));
    }

    [Fact]
    public void An_upgrade_costs_its_level_price_and_stops_at_level_10()
    {
        // Row 0 starts at level 1 and row 1 at 9; two purchases on row 0 cost 350 in all, leaving
        // 20000, and the label then asks 500 for the next level.
        StartWith("{\"money\":20350,\"upgrades\":[1,9,1,1]}");
        Text Buy(int row) => Menu.upgradesUI[row].FindChild("Buy/Text").GetComponent<Text>();

        Run("call Menu Updgrade 0", "call Menu Updgrade 0");
        Assert.Equal((3, 20000), (SaveLoad.upgrades[0], SaveLoad.money));
        Assert.Equal("Upgrade\n500 coins", Buy(0).text);
        Assert.Equal(3, Menu.upgradesUI[0].FindChild("Level Slider").GetComponent<Slider>().value);
        Assert.Contains("\"money\":20000", File.ReadAllText(SavePath));

        // Row 1 goes from 9 to 10 while money falls by 10000 across both calls; at 10 the button
        // shows MAX LEVEL instead of a price.
        Run("call Menu Updgrade 1", "call Menu Updgrade 1");
        Assert.Equal((10, 10000), (SaveLoad.upgrades[1], SaveLoad.money));
        Assert.Equal("MAX\nLEVEL", Buy(1).text);

        // With 499 coins and a level-3 row priced 500, the purchase is refused and neither value
        // changes.
        StartWith("{\"money\":499,\"upgrades\":[3,1,1,1]}");
        Run("call Menu Updgrade 0");
        Assert.Equal((3, 499), (SaveLoad.upgrades[0], SaveLoad.money));
    }

    [Theory]
    [InlineData(1999, "Level 1 - 1999/2000 XP", 1)]
    [InlineData(2000, "Level 2 - 0/3000 XP", 2)]
    [InlineData(9499, "Level 3 - 4499/4500 XP", 3)]
    [InlineData(9500, "Level 4 - 0/6750 XP", 4)]
    public void Xp_levels_grow_by_half_and_unlock_tracks_up_to_the_level(int xp, string text, int unlocked)
    {
        // Level steps start at 2000 and grow by half, 2000, 3000, 4500, 6750, so level 3 starts at
        // 5000 XP and level 4 at 9500; 9499 gives level 3 with 4499 of 4500.
        StartWith("{\"xp\":" + xp + "}");
        Run("wait 0.1");

        Assert.Equal(text, Menu.xpText.text);
        Assert.Equal(text.Split(' ')[3].Split('/').Select(float.Parse), new[] { Menu.xpSlider.value, Menu.xpSlider.maxValue });
        string[] tracks = { "Grassy_Hills", "Rock_Mountain", "Toundra", "Moon" };
        for (int i = 0; i < 4; i++)
        {
            GameObject button = Find(tracks[i] + " button");
            Assert.Equal(i < unlocked, button.GetComponent<Button>().interactable);
            // Unlocked buttons have no Level child, so the lookup gives null; a locked one shows
            // the level that unlocks it, one more than its index.
            Assert.Equal(i < unlocked ? null : (i + 1).ToString(), button.transform.FindChild("Level")?.GetComponent<Text>().text);
        }
    }

    [Fact]
    public void Settings_set_the_quality_the_french_texts_and_reset_the_game()
    {
        Run("call Menu SwitchMenu 3", "call Menu SetQuality 0");
        Assert.Null(Find("High quality scenery"));
        Run("call Menu SetQuality 3");
        Assert.NotNull(Find("High quality scenery"));

        Run("call Menu SetLanguage true", "wait 0.1");
        Assert.True(Find("Settings menu").activeSelf);
        Assert.Equal("Paramètres", Text("Title"));
        Run("call Menu ConfirmReset");
        Assert.Equal("Effacer toute\nla progression ?", Text("Question"));

        Run("call Menu ResetGame false");
        Assert.Null(Find("Confirm reset"));
        // Money set just before the confirmed reset must come out as 0 in the written file, with
        // every other field at its default and French off.
        SaveLoad.money = 500;
        Run("call Menu ResetGame true");
        Assert.True(Engine.quit);
        Assert.Contains("\"money\":0,\"xp\":0,\"upgrades\":[1,1,1,1],\"highScores\":[0,0,0,0],\"isFrench\":false", File.ReadAllText(SavePath));
    }
}
