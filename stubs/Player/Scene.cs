// Stand-in for Unity's scene 0 of Stockmate, built in code: the objects, serialized fields, prefabs and button wiring
// that the scripts use, with blank placeholder art. Not Unity.
using System.Collections.Generic;
using Cinemachine;
using StarterAssets;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

static class Scene
{
    public static bool Spectate;

    static GameObject Make(string name, Transform parent, float x = 0, float y = 0, bool ui = false)
    {
        GameObject go = new GameObject(name, ui);
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static RectTransform Panel(string name, Transform parent, float x, float y, float w = 0, float h = 0)
    {
        RectTransform rect = (RectTransform)Make(name, parent, x, y, true).transform;
        rect.sizeDelta = new Vector2(w, h);
        return rect;
    }

    static Text Label(string name, Transform parent, float x, float y, string text = "")
    {
        Text t = Panel(name, parent, x, y).gameObject.AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, float x, float y, string label, UnityAction onClick)
    {
        Button b = Panel(name, parent, x, y, 200, 60).gameObject.AddComponent<Button>();
        Label("Text", b.transform, 0, 0, label);
        b.onClick.AddListener(onClick);
        return b;
    }

    // A prefab: an object outside the scene, only copied by Instantiate.
    static GameObject Prefab(string name, bool ui = false)
    {
        GameObject go = new GameObject(name, ui);
        StandIn.Roots.Remove(go);
        return go;
    }

    static readonly string[] PieceNames = { "Pawn", "Knight", "Bishop", "Rook", "Queen", "King", "Amazon", "Chancellor", "Camel", "WildaBeest", "DragonBishop", "Archbishop", "General", "Sergeant", "Wazir", "Ferz" };
    static readonly int[] PieceValues = { 1, 3, 3, 5, 9, 0, 12, 8, 3, 5, 5, 7, 6, 2, 1, 1 };

    static GameObject PiecePrefab(string pieceName, int value, bool white)
    {
        GameObject go = Prefab((white ? "White" : "Black") + pieceName);
        PieceInfo piece = go.AddComponent<PieceInfo>();
        piece.PieceName = pieceName;
        piece.isWhite = white;
        piece.value = value;
        piece.moveSelf = new AudioClip();
        piece.moveCapture = new AudioClip();
        piece.moveCheck = new AudioClip();
        piece.moveCastle = new AudioClip();
        piece.movePromote = new AudioClip();
        go.AddComponent<AudioSource>();
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 0.4f, 0);
        box.size = new Vector3(0.6f, 0.8f, 0.6f);
        return go;
    }

    public static void Build()
    {
        Resources.Registered["TileEffects/HolyTile"] = Prefab("HolyTile");

        Transform board = Make("Board", null).transform;
        for (int rank = 0; rank < 8; rank++)
            for (int file = 0; file < 8; file++)
            {
                GameObject tile = Make("ABCDEFGH"[file].ToString() + (rank + 1), board);
                tile.transform.position = new Vector3(file, 0, rank);
                tile.AddComponent<TileInfo>();
                tile.AddComponent<BoxCollider>().size = new Vector3(1, 0.1f, 1);
            }
        Make("Pieces", null);

        // GUI shown during a round
        Transform gui = Panel("GUI", null, 0, 0, 1920, 1080);
        Panel("Evaluation", gui, -900, 0).gameObject.AddComponent<TextMeshProUGUI>();
        Panel("EvalWhite", Panel("EvalBlack", gui, -850, 0, 35, 508), 0, 0, 35, 254);
        // Gold, round and skill stay in sight in the shop too (the scripts show them there while /GUI is hidden)
        Transform hud = Panel("HUD", null, 0, 0, 1920, 1080);
        Text coins = Label("Text", Panel("Coins", hud, 800, 450), 0, 0);
        Text round = Label("Text", Panel("Round", hud, 800, 350), 0, 0);
        Text skill = Label("Text", Panel("Skill", hud, 800, 250), 0, 0);
        GameObject inventory = Panel("Inventory", hud, 800, -450).gameObject;

        // Main menu
        Transform menu = Panel("MainMenu", null, 0, 0, 1920, 1080);
        Label("Title", menu, 0, 100, "Stockmate");
        Transform menuButtons = Panel("MainMenu", menu, 0, 0);
        Transform newGameMenu = Panel("NewGameMenu", menu, 0, -1080);
        Panel("SeedInput", newGameMenu, 0, 50, 400, 60).gameObject.AddComponent<InputField>();

        // Shop canvas
        Transform shop = Panel("Shop", null, 0, 0, 1920, 1080);
        ShopUI shopUI = shop.gameObject.AddComponent<ShopUI>();
        shopUI.Starting = Panel("Starting", shop, 0, 0, 48, 0).gameObject;
        shopUI.Trinkets = Panel("Trinkets", shop, 0, 0).gameObject;
        RectTransform backpack = Panel("Backpack", shop, 0, 540, 1600, 800);
        backpack.pivot = new Vector2(0.5f, 0);
        shopUI.Bb = backpack;
        shopUI.BackpackGrid = Panel("Grid", backpack, 0, 0);
        RectTransform info = Panel("Info", shop, 0, 0, 400, 300);
        foreach (string field in new[] { "Title", "Description", "Pros", "Cons" }) Label(field, info, 0, 0);
        info.gameObject.SetActive(false);
        shopUI.infoObj = info;
        shopUI.QuickMenu = Panel("QuickMenu", shop, 0, -1080, 600, 400);
        RectTransform winLose = Panel("WinLose", shop, 0, -1080, 800, 600);
        Label("Title", Label("Title", winLose, 0, 200).transform, 0, 0);
        Label("Text", winLose, 0, 0);
        shopUI.WinLose = winLose;
        RectTransform log = Panel("Log", shop, 960, -540, 500, 400);
        log.pivot = new Vector2(1, 0);
        Label("Text", log, 0, 0, "Log");
        shopUI.Logscroll = log;
        shopUI.Version = Label("Version", shop, -900, -520);

        // Card prefab and backpack icon prefab
        GameObject card = Prefab("Trinket", true);
        ((RectTransform)card.transform).sizeDelta = new Vector2(300, 450);
        TrinketGUI cardGUI = card.AddComponent<TrinketGUI>();
        card.AddComponent<Button>().onClick.AddListener(cardGUI.Purchase);
        foreach (string field in new[] { "TrinketTitle", "TriggerType", "Description", "Pros", "Cons", "Cost" }) Label(field, card.transform, 0, 0);
        Panel("Rarity", card.transform, 0, 0).gameObject.AddComponent<Image>();
        Panel("TrinketImage", card.transform, 0, 0).gameObject.AddComponent<Image>();
        shopUI.TrinketPrefab = card;
        GameObject icon = Prefab("TrinketIcon", true);
        icon.AddComponent<Image>();
        icon.AddComponent<TrinketIcons>();
        shopUI.trinketBackpackPrefab = icon;

        // Game handler with the engine
        GameObject handlerObject = Make("GameHandler", null);
        handlerObject.transform.position = new Vector3(3.5f, 0, 3.5f);
        Make("SFX", handlerObject.transform).AddComponent<AudioSource>();
        Make("SFX2", handlerObject.transform).AddComponent<AudioSource>();
        GameHandler gh = handlerObject.AddComponent<GameHandler>();
        gh.Stockfish = handlerObject.AddComponent<Stockfish>();
        gh.Phase = "MainMenu";
        gh.Spectate = Spectate;
        gh.PlayWhite = true;
        gh.BlackDepth = 10;
        gh.money = new AudioClip();
        gh.Checkmate = new AudioClip();
        gh.shopController = shopUI;
        gh.GUI = gui.gameObject;
        gh.coinDisplay = coins;
        gh.roundDisplay = round;
        gh.SkillDisplay = skill;
        gh.InventoryDisplay = inventory;
        Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        for (int i = 0; i < PieceNames.Length; i++)
            foreach (bool white in new[] { true, false })
                prefabs[(white ? "White" : "Black") + PieceNames[i]] = PiecePrefab(PieceNames[i], PieceValues[i], white);
        foreach (System.Reflection.FieldInfo f in typeof(GameHandler).GetFields())
        {
            string key = f.Name.Replace("Prefab", "").Replace("WildeBeest", "WildaBeest");
            if (f.Name.EndsWith("Prefab") && prefabs.ContainsKey(key)) f.SetValue(gh, prefabs[key]);
        }
        gh.LegalMovePrefab = Prefab("LegalMove");
        shopUI.gameHandler = gh;

        // Game events with their sounds and prefabs
        GameObject events = Make("EventSystem", null);
        GameEventsHandler geh = events.AddComponent<GameEventsHandler>();
        geh.gameHandler = gh;
        geh.sfx = events.AddComponent<AudioSource>();
        geh.MinefieldNotification = new AudioClip();
        geh.ICBMNotification = new AudioClip();
        geh.BestMovePrefab = Prefab("BestMove");
        geh.OkayMovePrefab = Prefab("OkayMove");
        GameObject explosion = Prefab("Explosion");
        explosion.AddComponent<ParticleSystem>();
        explosion.AddComponent<AudioSource>();
        geh.ExplosionPrefab = explosion;

        // Camera and player controller
        GameObject cam = Make("MainCamera", null);
        cam.AddComponent<Camera>();
        cam.AddComponent<CinemachineBrain>();
        GameObject plr = Make("PlrController", null);
        plr.transform.position = new Vector3(3.5f, 0, 3.5f);
        PlrControls controls = plr.AddComponent<PlrControls>();
        plr.AddComponent<StarterAssetsInputs>();
        plr.AddComponent<PlayerInput>();
        controls.GameHandler = gh;
        controls.GameEventsHandler = geh;
        controls.RaycastLayerMask = -1;
        controls.Camera = cam.GetComponent<Camera>();
        controls.CinemachineCameraTarget = Make("CameraTarget", plr.transform);
        controls.shopUI = shopUI;
        shopUI.plrControls = controls;

        // Buttons, wired as the scene wires them
        Btn("ContinueBtn", menuButtons, 0, 0, "Continue", gh.ContinueGameFromSave);
        Btn("NewGameBtn", menuButtons, 0, -100, "New Game", gh.GotoNewGamMenu);
        ((RectTransform)Btn("BackBtn", menu, -1895, -515, "Back", gh.GotoMainMenu).transform).pivot = new Vector2(0, 0);
        Btn("StartBtn", newGameMenu, 0, -50, "Start", gh.NewGameBtnFunction);
        shopUI.Refresh = (RectTransform)Btn("Refresh", shop, -4800, -390, "Refresh", gh.RefreshShop).transform;
        shopUI.NxtRound = (RectTransform)Btn("NextRound", shop, 4800, -390, "Next Round", gh.ExitShop).transform;
        Btn("BackpackBtn", shop, 850, -300, "Backpack", shopUI.enterBackpack);
        Btn("Close", backpack, 700, 700, "Close", shopUI.exitBackpack);
        Btn("LogBtn", shop, 850, -200, "Log", shopUI.toggleLog);
        Btn("Resume", shopUI.QuickMenu, 0, 100, "Resume", shopUI.exitQM);
        Btn("MainMenu", shopUI.QuickMenu, 0, 0, "Main Menu", gh.ReturnToMainMenu);
        Btn("Quit", shopUI.QuickMenu, 0, -100, "Quit", gh.CloseApp);
        Label("NotShadow", Btn("NextRound", winLose, 0, -200, "", gh.NextRoundBtn).transform, 0, 0);
    }
}
