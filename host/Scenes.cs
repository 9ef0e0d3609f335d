// Example that plays the engine player's part: the game's three scenes, built in code the way their scene files hold them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers "Loading" (0), "Main" (1) and "Splash" (2). A component's empty public fields are filled
/// as a scene file fills them: a child named after the field holding that component (under "Box" in
/// popups), blank art, arrays sized from SIZES, scroller prefabs under an inactive holder.
/// </summary>
public static class Scenes
{
    /// <summary>Array lengths as the code indexes them; any other array holds two.</summary>
    static readonly Dictionary<string, int> SIZES = new Dictionary<string, int>
    {
        { "GamePanel.imgHand", 4 }, { "GamePanel.texDice", 4 }, { "UIDice.matDice", 4 }, { "UIDice.posPower", 3 },
        { "Player.texPlayer", 6 }, { "PVPPanel.texSafe", 3 }, { "ShopPopup.itemMoney", 4 }, { "UIMissionItem.imgStars", 5 },
        { "UIBuildingItem.imgFloors", 5 }, { "OptionPopup.btnToggles", 3 }, { "RankingPanel.buttons", 3 },
        { "SpriteManager.ShopRolls", 6 }, { "SpriteManager.ShopGems", 6 }, { "SpriteManager.ShopTop", 5 },
        { "SpriteManager.RankingBar", 3 }, { "BackgroundManager.backgrounds", 3 }, { "UISpriteAnimation.sprites", 4 },
    };

    /// <summary>Handlers the scene file wires; besides these a Button "btnX" calls its owner's OnBtnX when there is one.</summary>
    static readonly Dictionary<string, string> WIRES = new Dictionary<string, string>
    {
        { "GamePanel.btnAuto", "OnBtnAuto" }, { "OptionPopup.btnToggles0", "OnBtnBGM" }, { "OptionPopup.btnToggles1", "OnBtnSound" },
        { "OptionPopup.btnToggles2", "OnBtnNotification" }, { "ChatPanel.inputMessage", "OnChatSubmit" },
        { "ChatPanel.inputNickname", "OnNicknameSubmit" }, { "AdPopup.btnAd", "OnBtnOK" }, { "UIMissionItem.btnReward", "OnBtnClicked" },
        { "GamePanel.btn30Days", "OnBtnEvent" },
    };

    /// <summary>Cell types of the scrollers whose prefab field has the base type.</summary>
    static readonly Dictionary<string, Type> CELLS = new Dictionary<string, Type>
    {
        { "ShopPopup.prefab", typeof(UIShopItem) }, { "RankingPanel.prefab", typeof(UIRankingItem) },
    };

    /// <summary>Every key SoundManager.Play is given in src, the die's voices added below.</summary>
    static readonly string[] SOUNDS = { "button", "construct", "coin", "dice_roll_up", "pvp_win", "pvp_lose", "building_cash" };

    static readonly Type[] POPUPS =
    {
        typeof(MessagePopup), typeof(ExitPopup), typeof(ShopPopup), typeof(MissionPopup), typeof(OptionPopup), typeof(CouponPopup),
        typeof(AdPopup), typeof(PVPAdPopup), typeof(ProfilePopup), typeof(SharePopup), typeof(BuildingUpgradePopup),
        typeof(DailyPopup), typeof(EventPopup), typeof(ItemUpgradePopup), typeof(FamePopup), typeof(DevPopup),
    };

    /// <summary>Where the die is thrown: in front of the camera ray's reach (front face at z -3.5).</summary>
    static readonly Vector3 DIE = new Vector3(0f, -1f, -3f);

    static Transform prefabs;

    public static void Register()
    {
        Engine.RegisterScene("Loading", 0, Loading);
        Engine.RegisterScene("Main", 1, MainScene);
        Engine.RegisterScene("Splash", 2, Splash);
    }

    static void Splash()
    {
        MainCamera();
        var canvas = UiRoot(false);
        Make<SplashPanel>("SplashPanel", canvas);
        var logo = Make<UITweenColor>("Logo", canvas);
        logo.endColor = Color.clear;
        logo.repeat = UITween.eRepeat.PingPong;
    }

    static void Loading()
    {
        var managers = Obj("Managers", null, typeof(DontDestroyOnLoad)).transform;
        var sound = Add<SoundManager>("SoundManager", managers);
        var sprites = Add<SpriteManager>("SpriteManager", managers);
        foreach (var t in new[] { typeof(BillingManager), typeof(AdMob), typeof(TimeManager), typeof(MVManager) })
            Add(t, t.Name, managers);
        sound.Sound = SOUNDS.Concat(Enumerable.Range(1, 6).SelectMany(i => new[] { $"voice_dice_{i:00}", $"voice_dice_en_{i:00}" }))
            .Select(k => new SoundManager.SoundData(k, new AudioClip { name = k })).ToArray();
        // Sprites by key: the board's tile faces (GamePanel's tile codes) and the Building doc's icons and floors.
        var roomTypes = (int[])typeof(GamePanel).GetField("TYPES", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        var keys = roomTypes.Select(t => $"room_{t:00}").Append("room_back").ToList();
        var buildings = new BuildingData();
        buildings.Init("Building");
        for (int i = 0; i < buildings.GetCount(); i++)
            keys.AddRange(buildings.GetData(i).spriteName.Prepend(buildings.GetData(i).icon));
        sprites.Sprites = keys.Distinct().Select(k => new SpriteManager.SpriteData(k, new Sprite { name = k })).ToArray();
        sprites.Atlas = new[] { "Atlas/flags" };
        Fill(sprites);

        MainCamera();
        var canvas = UiRoot(true);
        var loading = Add<LoadingPanel>("LoadingPanel", canvas);
        loading.buttons = Obj("buttons", loading.transform);
        var google = Make<Button>("btnGoogle", loading.buttons.transform);
        google.onClick.AddListener(() => loading.OnBtnClicked(0));
        loading.btnGoogle = google.gameObject;
        loading.btnFacebook = Make<Button>("btnFacebook", loading.buttons.transform).gameObject;
        Fill(loading);
        Make<MessagePopup>("MessagePopup", canvas);
        Make<ExitPopup>("ExitPopup", canvas);
    }

    static void MainScene()
    {
        MainCamera();
        Fill(Obj("Background", null, typeof(SpriteRenderer)).AddComponent<BackgroundManager>());
        // The die: six face colliders named by their number, opposite faces adding up to 7.
        var die = Obj("Dice", null, typeof(Rigidbody), typeof(Renderer));
        die.transform.position = DIE;
        var faces = new[] { new Vector3(0, 0, -1), new Vector3(0, 1, 0), new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, -1, 0), new Vector3(0, 0, 1) };
        for (int i = 0; i < 6; i++)
            Obj((i + 1).ToString(), die.transform, typeof(BoxCollider)).transform.localPosition = faces[i] * 0.5f;
        prefabs = Obj("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        var canvas = UiRoot(true);

        var game = Add<GamePanel>("GamePanel", canvas);
        game.tmRooms = Obj("tmRooms", game.transform).transform;
        for (int i = 0; i < GamePanel.ROOMS; i++)
        {
            // Around the edge of a 7 x 7 grid, counter-clockwise from the bottom-left corner.
            int k = i % 6, side = i / 6;
            int x = side == 0 ? k : side == 1 ? 6 : side == 2 ? 6 - k : 0, y = side == 0 ? 0 : side == 1 ? k : side == 2 ? 6 : 6 - k;
            Make<UIRoom>("Room" + i.ToString("00"), game.tmRooms).transform.localPosition = new Vector3((x - 3) * 130, (y - 3) * 130, 0);
        }
        // The banner hides itself until an ad loads, then shows its own panel.
        var banner = game.obj_mv_banner_ = Add<MVBanner>("obj_mv_banner_", game.transform);
        banner.panel = banner.gameObject.AddComponent<Image>();
        Fill(banner);
        Fill(game);
        // The music's source plays on awake; the options stop it where the music setting is off.
        game.bgm.Play();
        game.imgMisstionNoti.AddComponent<UITweenScale>().end = Vector3.one * 1.2f;
        game.btnAdBonus.gameObject.AddComponent<UITweenRotate>().end = new Vector3(0, 0, 10);
        game.imgHand[GamePanel.HAND_LEAGUE].AddComponent<UITweenColor>().repeat = UITween.eRepeat.PingPong;
        var player = Make<Player>("Player", game.transform);
        player.particle.gameObject.AddComponent<Renderer>();
        player.particle.gameObject.AddComponent<VFXSorter>();

        var dice = Add<UIDice>("UIDice", canvas);
        dice.tmDice = die.transform;
        dice.bodyDice = die.GetComponent<Rigidbody>();
        dice.renderer = die.GetComponent<Renderer>();
        dice.dicePosition = DIE;
        Fill(dice);

        // The building strip lives on the board, so its cells stay active while the panel is hidden.
        var building = Add<BuildingPanel>("BuildingPanel", canvas);
        building.scroller = Make<EnhancedScroller>("BuildingStrip", game.transform);
        Fill(building);
        building.prefab.txtPrice.transform.SetParent(building.prefab.imgLock.transform, false);
        Make<UISpriteAnimation>("Coins", building.particleCollect.transform).repeat = UITween.eRepeat.Loop;
        // Hint hands, the league list and the building panel's back button wait hidden until the code shows them.
        foreach (var hidden in game.imgHand.Concat(building.imgHand).Append(game.listLeague).Append(building.btnBack))
            hidden.SetActive(false);

        var pvp = Add<PVPPanel>("PVPPanel", canvas);
        pvp.select = Obj("select", pvp.transform);
        Make<Button>("btnSafe0", pvp.select.transform);
        Make<Button>("btnSafe1", pvp.select.transform);
        Fill(pvp);
        pvp.imgResult.transform.SetParent(pvp.result.transform, false);
        pvp.txtResult.transform.SetParent(pvp.result.transform, false);

        foreach (var t in POPUPS)
        {
            var popup = Add(t, t.Name, canvas);
            var box = popup.transform.Find("Box");
            if (popup is ShopPopup shop)
            {
                shop.tmItems = Obj("tmItems", box).transform;
                // One cell per gem pack.
                for (int i = 0; i < ShopPopup.ITEMS.Length; i++)
                    Make<UIShopItem>("Item" + i, shop.tmItems);
            }
            Fill(popup);
            if (popup is SharePopup share)
            {
                share.tmPoints[0].localPosition = new Vector3(-300, 400, 0);
                share.tmPoints[1].localPosition = new Vector3(300, -400, 0);
            }
            else if (popup is OptionPopup)
                Make<LocalizedText>("lblShare", box).key = "share";
            else if (popup is ProfilePopup profile)
                profile.imgHand.SetActive(false);
            else if (popup is DevPopup)
                Make<UIDevItem>("UIDevItem", box);
        }

        var message = Add<UIMessage>("UIMessage", canvas);
        message.group = message.gameObject.AddComponent<CanvasGroup>();
        Fill(message);
        var tutorial = Add<TutorialPopup>("TutorialPopup", canvas);
        tutorial.gameObject.AddComponent<Image>();
        Fill(tutorial);
        var ranking = Make<RankingPanel>("RankingPanel", canvas);
        ranking.buttons[RankingPanel.Current].isOn = true;
        // The tab toggles form a group: the one turned on turns the others off and shows its tab.
        for (int i = 0; i < ranking.buttons.Length; i++)
        {
            int tab = i;
            ranking.buttons[i].onValueChanged.AddListener(on =>
            {
                if (!on)
                    return;
                foreach (var other in ranking.buttons)
                    other.isOn = other == ranking.buttons[tab];
                ranking.OnBtnTab(tab);
            });
        }
        ranking.gameObject.SetActive(false);
        Make<ChatPanel>("ChatPanel", canvas);
        Make<HUDFPS>("FPS", canvas);
        var viewer = Make<XsollaWebViewer>("XsollaWebViewer", null);
        viewer.obj_close_button_.transform.SetParent(viewer.dialog_.transform, false);
        viewer.dialog_.SetActive(false);
        foreach (var t in new[] { typeof(UIInviteItem), typeof(UIPVPProfileItem), typeof(UISlotItem) })
            Make(t, t.Name, prefabs);
    }

    static void MainCamera()
    {
        var camera = Obj("MainCamera", null, typeof(Camera), typeof(AudioSource), typeof(CameraRatio));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
    }

    /// <summary>The UI root, in pixels: 192 px to the world unit, as the camera's orthographic size 5 shows 1920 px.</summary>
    static Transform UiRoot(bool backKey)
    {
        var canvas = Obj("Canvas", null, typeof(Canvas));
        canvas.transform.localScale = Vector3.one / 192f;
        if (backKey)
            canvas.AddComponent<AndroidBackButton>();
        return canvas.transform;
    }

    static GameObject Obj(string name, Transform parent = null, params Type[] components)
    {
        var g = new GameObject(name);
        if (parent != null)
            g.transform.SetParent(parent, false);
        foreach (var t in components)
            g.AddComponent(t);
        return g;
    }

    /// <summary>A new object holding the component (a popup gets its "Box" first, a Button its Image); fields left empty.</summary>
    static Component Add(Type type, string name, Transform parent)
    {
        var g = Obj(name, parent);
        for (var t = type; t != null; t = t.BaseType)
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(BasePopup<>))
                Obj("Box", g.transform);
        var c = g.AddComponent(type);
        if (c is Button)
            g.AddComponent<Image>();
        return c;
    }

    static T Add<T>(string name, Transform parent) where T : Component { return (T)Add(typeof(T), name, parent); }

    static Component Make(Type type, string name, Transform parent)
    {
        var c = Add(type, name, parent);
        Fill(c);
        return c;
    }

    static T Make<T>(string name, Transform parent) where T : Component { return (T)Make(typeof(T), name, parent); }

    /// <summary>Fills the game component's empty public fields of object, art and array types.</summary>
    static void Fill(Component c)
    {
        var type = c.GetType();
        if (type.Assembly != typeof(GamePanel).Assembly)
            return;
        var under = c.transform.Find("Box") ?? c.transform;
        foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            string key = type.Name + "." + f.Name;
            if (f.GetValue(c) != null || f.FieldType == typeof(UniWebView))
                continue;
            if (!f.FieldType.IsArray)
            {
                f.SetValue(c, Value(c, f.FieldType, f.Name, key, under));
                continue;
            }
            var array = Array.CreateInstance(f.FieldType.GetElementType(), SIZES.TryGetValue(key, out int n) ? n : 2);
            for (int i = 0; i < array.Length; i++)
                array.SetValue(Value(c, f.FieldType.GetElementType(), f.Name + i, key + i, under), i);
            f.SetValue(c, array);
        }
    }

    static object Value(Component owner, Type type, string name, string key, Transform under)
    {
        if (type == typeof(Sprite))
            return new Sprite { name = name };
        if (type == typeof(Texture) || type == typeof(Texture2D))
            return new Texture2D(1, 1) { name = name };
        if (type == typeof(AudioClip))
            return new AudioClip { name = name };
        if (type == typeof(Material))
            return new Material { name = name };
        if (type == typeof(GameObject))
            return name.StartsWith("btn") ? Make<Button>(name, under).gameObject : Obj(name, under, typeof(Image));
        if (!typeof(Component).IsAssignableFrom(type))
            return null;
        type = CELLS.TryGetValue(key, out var cell) ? cell : type;
        var c = name == "prefab" ? Make(type, type.Name, prefabs) : Make(type, name, under);
        if (!WIRES.TryGetValue(key, out var method))
            method = name.StartsWith("btn") ? "OnBtn" + name.Substring(3) : null;
        object ev = c is Button b ? b.onClick : c is Toggle t ? t.onValueChanged : c is InputField i ? i.onEndEdit : null;
        if (method != null && ev != null)
        {
            var add = ev.GetType().GetMethod("AddListener");
            var call = Delegate.CreateDelegate(add.GetParameters()[0].ParameterType, owner, method, false, false);
            if (call != null)
                add.Invoke(ev, new object[] { call });
        }
        return c;
    }
}
