/*
 * Drives the garage menu. It moves a camera between preset views and edits the car's per-part
 * colours and meshes. It also shows score, XP and upgrade state from SaveLoad, and saves whenever
 * the player returns to menu 0. Part index i selects the same part across currentColor,
 * currentMesh, savedModelId and elementList; parts 2 and 3 go to every object tagged Tire or Rim.
 * Customisation lives in static arrays, so it survives scene reloads and is visible to SaveLoad.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour {


    /// <summary>
    /// Indexes menuList and menuView; while it is 2 the camera aims at customView[currentElement]
    /// instead.
    /// </summary>
    private int currentMenu;
    public GameObject[] menuList;
    public Transform[] menuView;
    public Transform[] customView;
    public Transform menuCamera;
    public GameObject loadingScreen;
    public GameObject confirmReset;

    //--CUSTOM SHIT--
    //  0 = Paint
    //  1 = Bonnet
    //  2 = Wheel
    //  3 = Rim
    //--END CUSTOM_SHIT--

    public Renderer[] elementList;
    private int currentElement;

    /// <summary>
    /// Static, so colour edits persist across scene loads until SaveLoad.Reset or Load replaces the
    /// array.
    /// </summary>
    public static Color[] currentColor = new Color[] { Color.red, new Color32(64, 64, 64, 255), new Color32(51, 51, 51, 255), new Color32(200, 200, 200, 255) };

    public Mesh[] bonnetMeshes;
    public Mesh[] tireMeshes;
    public Mesh[] rimMeshes;
    /// <summary>
    /// Null until the first menu Start fills it; later loads keep the player's choices.
    /// </summary>
    public static Mesh[] currentMesh = new Mesh[4];
    public static int[] savedModelId = new int[4];

    public Transform[] upgradesUI;
    public UnityEngine.UI.Text moneyUI;

    public UnityEngine.UI.Slider xpSlider;
    public UnityEngine.UI.Text xpText;

    public UnityEngine.UI.Text[] highScoreDisplays;

    /// <summary>
    /// Indexed by current upgrade level: raising level 1 costs 100 and level 10 is priced at
    /// int.MaxValue, matching the MAX display above 9.
    /// </summary>
    public static int[] upgradePrices = new int[] { 0, 100, 250, 500, 1000, 2000,4000, 6000, 8000, 10000, int.MaxValue};
    public static int xpLevel = 1;

    public GameObject[] customUIList;


    /// <summary>
    /// Set by SetLanguage before reloading, so the next Start reopens menu 3 instead of the default
    /// view.
    /// </summary>
    private static bool loadSettings = false;

    public GameObject[] highQualityObjects;

    // Use this for initialization
    void Start () {

        // Fresh terrain seed on every menu load, so each run's levels differ.
        Generator.seed = Random.Range(0, 2000);

        if (loadSettings)
        {
            loadSettings = false;
            // Snaps rather than eases, so the camera does not fly in after the reload.
            menuCamera.position = menuView[3].position;
            menuCamera.rotation = menuView[3].rotation;
            SwitchMenu(3);
        }
        for (int i = 0; i < highQualityObjects.Length; i++)
        {
            // Quality level 0 hides these objects; any other level shows them.
            highQualityObjects[i].SetActive(QualitySettings.GetQualityLevel() != 0);
        }

        //should not reload values unless back to true main menu
        if (currentMesh[0] == null)
        {
            //initialize values
            currentMesh[0] = elementList[0].GetComponent<MeshFilter>().mesh;
            currentMesh[1] = bonnetMeshes[0];
            currentMesh[2] = tireMeshes[0];
            currentMesh[3] = rimMeshes[0];

            // The body mesh comes from elementList[0]'s MeshFilter. The defaults just assigned to
            // parts 1-3 are replaced by savedModelId, which is all zeros unless a save set it.
            currentMesh[1] = bonnetMeshes[savedModelId[1]];
            currentMesh[2] = tireMeshes[savedModelId[2]];
            currentMesh[3] = rimMeshes[savedModelId[3]];
        }

        InitializeCar();

        InitializeHighScores();

        InitializeXP();

        UpdateUpgradeUI();
    }

    /// <summary>
    /// Pushes each part's stored colour and mesh onto the car. Renderer.material gives each
    /// renderer its own material instance, so recolouring does not touch shared assets. Tires and
    /// rims need at least four tagged objects, and the first four found are changed.
    /// </summary>
    void InitializeCar()
    {
        for (int i = 0; i < elementList.Length; i++){
            Color mat = currentColor[i];
            Mesh mesh = currentMesh[i];

            if (i == 2)
            {
                GameObject[] tires = GameObject.FindGameObjectsWithTag("Tire");

                for (int j = 0; j < 4; j++)
                {
                    tires[j].GetComponent<Renderer>().material.color = mat;
                    tires[j].GetComponent<MeshFilter>().mesh = mesh;
                }
                continue;
            }
            
            if (i == 3)
            {
                GameObject[] rims = GameObject.FindGameObjectsWithTag("Rim");

                for (int j = 0; j < 4; j++)
                {
                    rims[j].GetComponent<Renderer>().material.color = mat;
                    rims[j].GetComponent<MeshFilter>().mesh = mesh;
                }
                continue;
            }

            elementList[i].material.color = mat;
            elementList[i].GetComponent<MeshFilter>().mesh = mesh;
        }
    }

    void InitializeHighScores()
    {
        for (int i = 0; i < 4;i++)
        {
            highScoreDisplays[i].text = "Best : " + SaveLoad.highScores[i] + "m";
        }
    }

    /// <summary>
    /// Derives the level from total XP, with thresholds growing 1.5x: 2000, 3000, 4500... With 6000
    /// XP: 6000-2000=4000 gives level 2 with goal 3000, then 4000-3000=1000 gives level 3 with goal
    /// 4500, so the bar shows 1000/4500.
    /// </summary>
    void InitializeXP()
    {
        int xp = SaveLoad.xp;
        int goal = 2000;
        xpLevel = 1;

        while (xp >= goal)
        {
            xp -= goal;
            goal = Mathf.RoundToInt(goal * 1.5f);
            xpLevel++;
        }

        xpSlider.maxValue = goal;
        xpSlider.value = xp;

        xpText.text = "Level " + xpLevel + " - " + xp + "/" + goal + " XP";
    }
	
	// Update is called once per frame
	void Update () {

        // View 0 orbits the origin at 6 degrees per second, so the home camera slowly circles it.
        menuView[0].RotateAround(Vector3.zero, Vector3.up, Time.deltaTime * 6);

        if (currentMenu == 2)
        {
            // Easing by deltaTime*3 closes about 5% of the gap per frame at 60 fps, so the camera
            // settles smoothly on the target view.
            menuCamera.position = Vector3.Lerp(menuCamera.transform.position, customView[currentElement].transform.position, Time.deltaTime * 3);
            menuCamera.rotation = Quaternion.Lerp(menuCamera.transform.rotation, customView[currentElement].transform.rotation, Time.deltaTime * 3);
        }
        else
        {
            menuCamera.position = Vector3.Lerp(menuCamera.transform.position, menuView[currentMenu].transform.position, Time.deltaTime * 3);
            menuCamera.rotation = Quaternion.Lerp(menuCamera.transform.rotation, menuView[currentMenu].transform.rotation, Time.deltaTime * 3);
        }

        // From menu 0 Escape quits; from any other menu it returns to 0, which also saves.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (currentMenu == 0)
            {
                Application.Quit();
            }
            else
            {
                SwitchMenu(0);
            }
        }

    }

    /// <summary>
    /// Entering 2 reselects the current part so its option panel shows, and entering 0 saves. Only
    /// menuList[newMenu] stays active.
    /// </summary>
    public void SwitchMenu(int newMenu)
    {
        currentMenu = newMenu;

        if (currentMenu == 2)
        {
            SelectRenderer(currentElement);
        }

        if (currentMenu == 0)
        {
            SaveLoad.Save();
        }

        for (int i = 0; i < menuList.Length; i++)
        {
            menuList[i].SetActive(currentMenu==i);
        }
    }

    public void LoadGame(string levelName)
    {
        loadingScreen.SetActive(true);
        Application.LoadLevel(levelName);
    }

    /// <summary>
    /// Charges the price for the current level, then raises the level, saves and refreshes. id must
    /// index SaveLoad.upgrades.
    /// </summary>
    public void Updgrade(int id)
    {
        if (SaveLoad.money >= upgradePrices[SaveLoad.upgrades[id]])
        {
            SaveLoad.money -= upgradePrices[SaveLoad.upgrades[id]];
            SaveLoad.upgrades[id]++;
            SaveLoad.Save();
            UpdateUpgradeUI();
        }
    }

    /// <summary>
    /// Four rows: the slider shows the raw level, and the button shows the next price, or MAX once
    /// the level exceeds 9.
    /// </summary>
    void UpdateUpgradeUI()
    {
        moneyUI.text = "" + SaveLoad.money;
        for (int i = 0; i < 4; i++)
        {
            upgradesUI[i].FindChild("Level Slider").GetComponent<UnityEngine.UI.Slider>().value = SaveLoad.upgrades[i];
            if (SaveLoad.upgrades[i] > 9)
            {
                upgradesUI[i].FindChild("Buy/Text").GetComponent<UnityEngine.UI.Text>().text = "MAX\nLEVEL";
            } else
            {
                upgradesUI[i].FindChild("Buy/Text").GetComponent<UnityEngine.UI.Text>().text = "Upgrade\n" + upgradePrices[SaveLoad.upgrades[i]] + " coins";
            }
        }
    }

    /// <summary>
    /// Shows only the option panel for the chosen part; Update then eases the camera to
    /// customView[id].
    /// </summary>
    public void SelectRenderer(int id)
    {
        currentElement = id;

        for (int i = 0; i < customUIList.Length; i++)
        {
            customUIList[i].SetActive(id == i);
        }
    }

    /// <summary>
    /// Takes an HTML colour string such as "#FF0000". Storing it in currentColor keeps it across
    /// reloads and includes it in the next Save.
    /// </summary>
    public void ChangeColor(string colorHex)
    {
        Color newColor;
        ColorUtility.TryParseHtmlString(colorHex, out newColor);
        currentColor[currentElement] = newColor;

        if (currentElement == 2){
            GameObject[] tires = GameObject.FindGameObjectsWithTag("Tire");

            for (int j = 0; j < 4; j++)
            {
                tires[j].GetComponent<Renderer>().material.color = newColor;
            }
        }else
        if (currentElement == 3)
        {
            GameObject[] rims = GameObject.FindGameObjectsWithTag("Rim");

            for (int j = 0; j < 4; j++)
            {
                rims[j].GetComponent<Renderer>().material.color = newColor;
            }
        }else
        {
            elementList[currentElement].material.color= newColor;
        }
    }

    /// <summary>
    /// Swaps the current part's mesh and records id in savedModelId for saving. For parts 1-3, id
    /// must lie within that part's mesh array.
    /// </summary>
    public void ChangeShape(int id)
    {
        // Body (element 0) has no shape list, so a new empty mesh is what gets applied to it.
        Mesh newMesh = currentElement == 0 ? new Mesh() : null;

        switch (currentElement)
        {
            case 1:
                newMesh = bonnetMeshes[id];
                break;
            case 2:
                newMesh = tireMeshes[id];
                break;
            case 3:
                newMesh = rimMeshes[id];
                break;
        }

        currentMesh[currentElement] = newMesh;

        if (currentElement == 2)
        {
            GameObject[] tires = GameObject.FindGameObjectsWithTag("Tire");

            for (int j = 0; j < 4; j++)
            {
                tires[j].GetComponent<MeshFilter>().mesh = newMesh;
            }
        }
        else if (currentElement == 3)
        {
            GameObject[] rims = GameObject.FindGameObjectsWithTag("Rim");

            for (int j = 0; j < 4; j++)
            {
                rims[j].GetComponent<MeshFilter>().mesh = newMesh;
            }
        }
        else
        {
            elementList[currentElement].GetComponent<MeshFilter>().mesh = newMesh;
        }

        savedModelId[currentElement] = id;
    }

    /// <summary>
    /// Applies the level with expensive changes, then repeats the level-0 rule used in Start.
    /// </summary>
    public void SetQuality(int level)
    {
        QualitySettings.SetQualityLevel(level, true);
        for (int i = 0; i < highQualityObjects.Length; i++)
        {
            highQualityObjects[i].SetActive(level != 0);
        }
    }

    /// <summary>
    /// Language texts are chosen only in Language.Start, so a switch needs scene 0 reloaded;
    /// loadSettings brings the player back to menu 3 afterwards.
    /// </summary>
    public void SetLanguage(bool isFrench)
    {
        if (isFrench == Language.translate)
        {
            return;
        }

        //reload level
        loadSettings = true;
        Language.translate = isFrench;
        Application.LoadLevel(0);
    }

    public void ConfirmReset()
    {
        confirmReset.SetActive(true);
    }

    /// <summary>
    /// True wipes the save and quits; false just hides the confirmation.
    /// </summary>
    public void ResetGame(bool choice)
    {
        if (choice)
        {
            SaveLoad.Reset();
            Application.Quit();
        } else
        {
            confirmReset.SetActive(false);
        }
    }
}
