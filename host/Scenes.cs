// The scene builders: what the Unity scenes hold, built in code. LoadingScene holds LoadingScene;
// PlayScene holds the InstanceController root with every singleton, the player rig, the scenery and the
// HUD, with the references between them that the code reads. The prefabs are built in Prefabs.cs.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The scene and prefab builders run only when the engine asks for them by name, so Register
    /// has to run before any load. The builders share the static root through S&lt;T&gt;, so every
    /// S&lt;T&gt; call is only valid once BuildPlayScene has set root and added the singletons.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The layer of the money notes, which the player's sphere cast looks for.</summary>
        const int MoneyLayer = 9;

        /// <summary>
        /// Registration only maps names to builder delegates; nothing is created here. Each
        /// delegate builds fresh objects every time the engine calls it.
        /// </summary>
        public static void Register() {
            Engine.RegisterScene("LoadingScene", () => { new GameObject("LoadingScene").AddComponent<LoadingScene>(); });
            Engine.RegisterScene("PlayScene", BuildPlayScene);
            Engine.RegisterPrefab("Prefabs/DroppedMoney", DroppedMoney);
            // Each of these prefab builders returns the gameObject of the component it added last,
            // which is the new object itself.
            Engine.RegisterPrefab("Prefabs/TapEffect", () => new GameObject("TapEffect").AddComponent<TapEffectScript>().gameObject);
            Engine.RegisterPrefab("Prefabs/CollectPS", () => {
                GameObject ps = new GameObject("CollectPS");
                ps.AddComponent<ParticleSystem>();
                return ps.AddComponent<ParticleSystemRecyclable>().gameObject;
            });
            // Prefabs.Register adds the remaining prefabs, such as the notification and skill
            // cooldown ring that BuildPlayScene and BuildHud load by path.
            Prefabs.Register();
        }

        /// <summary>
        /// Set at the start of BuildPlayScene and read by every S&lt;T&gt; lookup; a second build
        /// of PlayScene replaces it, so later lookups see only the newest root.
        /// </summary>
        static GameObject root;

        /// <summary>The component of type T under the InstanceController root.</summary>
        static T S<T>() where T : Component { return root.GetComponentInChildren<T>(true); }

        /// <summary>
        /// The singletons, first of all GameController, whose Start loads the saves before any other Start.
        /// HUD and the HUD's own widgets are built with the HUD.
        /// </summary>
        static Type[] SingletonTypes() {
            // These four are added on HUD objects in BuildHud instead, so each exists once; the
            // HUD is not under root, so S<T> never finds them.
            Type[] onHud = { typeof(HUD), typeof(InactiveMoneyDisplay), typeof(ScreenBlocker), typeof(FatCatController) };
            // Scans every concrete class in GameController's assembly whose base chain reaches
            // Singleton<>. The sort key is 0 for GameController and 1 for all others, so it is
            // created first and the rest follow by name, giving the same creation order on every
            // run.
            return typeof(GameController).Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && IsSingleton(t) && !onHud.Contains(t))
                .OrderBy(t => t == typeof(GameController) ? 0 : 1).ThenBy(t => t.Name).ToArray();
        }

        /// <summary>
        /// The walk starts at the direct base type, so Singleton&lt;&gt; itself is never matched.
        /// For class A : B where B : Singleton&lt;B&gt;, the second step finds the closed
        /// Singleton&lt;B&gt;, whose generic definition equals Singleton&lt;&gt;, and returns true.
        /// </summary>
        static bool IsSingleton(Type t) {
            for (Type b = t.BaseType; b != null; b = b.BaseType) {
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Singleton<>)) return true;
            }
            return false;
        }

        /// <summary>
        /// Steps run in this order because everything after the singleton loop reaches the
        /// singletons through S&lt;T&gt;, which searches the root built in the first two lines.
        /// </summary>
        static void BuildPlayScene() {
            root = new GameObject("InstanceController");
            root.AddComponent<InstanceController>();
            // Each singleton lives on its own child of root, named after its type.
            foreach (Type type in SingletonTypes()) Child(root, type.Name).AddComponent(type);

            AudioController audio = Child(root, "AudioController").AddComponent<AudioController>();
            // Every mixer is built from the names of SoundLevel, so all six share the same set of
            // levels.
            audio.masterMixer = Mixer("Master");
            audio.ambientMixer = Mixer("Ambient");
            audio.soundMixer = Mixer("Sound");
            audio.playerMixer = Mixer("Player");
            audio.weaponMixer = Mixer("Weapon");
            audio.uiMixer = Mixer("UI");
            audio.audioListener = Child(root, "AudioListener").AddComponent<AudioListener>();
            // The EventSystem is a separate top-level object, not a child of root.
            new GameObject("EventSystem").AddComponent<EventSystem>();

            // The slots the code reads by fixed index: a blank sprite each (there is no art).
            S<UnlockablesModel>().unlockableIcons = Sprites("UnlockableIcon", 43);
            // Each array must hold at least one entry more than the highest index the models read;
            // the sprites are named, for example, CountryFlag0 to CountryFlag37.
            S<CountryModel>().flagIcons = Sprites("CountryFlag", 38);
            // Loaded by path through Resources.Load, so this path must already be registered when
            // the scene builds.
            S<NotificationModel>().notificationPrefab = Prefab("Prefabs/Notification");

            // An orthographic size of 9.6 shows 19.2 world units vertically; the camera sits at z
            // -10, in front of the stage objects near z 0.
            Camera mainCamera = Child(root, "MainCameraObject").AddComponent<Camera>();
            mainCamera.orthographicSize = 9.6f;
            mainCamera.transform.position = new Vector3(0f, 0f, -10f);
            S<MainCamera>().camera = mainCamera;
            Child(root, "StageController").AddComponent<StageController>();

            BuildPlayer();
            BuildScenery();
            BuildHud();
        }

        /// <summary>The player rig: the tap area, the character and its animation, the money and effect queues.</summary>
        static void BuildPlayer() {
            // The rig hangs under a separate Stage object, but its parts are assigned into the
            // PlayerController singleton found under root.
            PlayerController player = S<PlayerController>();
            GameObject stage = new GameObject("Stage");

            GameObject tapArea = Child(stage, "TapButton");
            // In front of the money notes (z -0.2 to 0), so a tap on a note still reaches the tap area.
            tapArea.transform.position = new Vector3(0f, 0.6f, -1f);
            BoxCollider tapCollider = tapArea.AddComponent<BoxCollider>();
            // The tap box is centred at (0, 0.6, -1), so it spans x -5.4 to 5.4 and y -4.9 to 6.1,
            // the same width as the section boxes.
            tapCollider.size = new Vector3(10.8f, 11f, 1f);
            player.tapButton = tapArea.AddComponent<TouchableButton>();

            GameObject floor = Child(stage, "Floor");
            // A 12 by 0.4 box centred at y -5 has its top at y -4.8, the bottom edge of the lowest
            // row of section boxes.
            floor.transform.position = new Vector3(0f, -5f, 0f);
            player.floor = floor.AddComponent<BoxCollider>();
            player.floor.size = new Vector3(12f, 0.4f, 1f);

            GameObject character = Child(stage, "Character");
            PlayerAnimationStateMachine stateMachine = character.AddComponent<PlayerAnimationStateMachine>();
            player.stateMachine = stateMachine;
            stateMachine.playerSpriteContainer = Child(character, "PlayerSpriteContainer");
            // The sprite container is placed in world space at y -3.6, after it is parented, so
            // the setting holds relative to the scene and not the parent.
            stateMachine.playerSpriteContainer.transform.position = new Vector3(0f, -3.6f, 0f);
            stateMachine.playerSprite = Child(stateMachine.playerSpriteContainer, "PlayerSprite").AddComponent<PlayerLWFSprite>();
            stateMachine.playerSpriteBack = Child(stateMachine.playerSpriteContainer, "PlayerSpriteBack").AddComponent<PlayerLWFSprite>();
            Child(stateMachine.playerSprite.gameObject, "Mesh").AddComponent<MeshRenderer>();
            player.playerSprite = stateMachine.playerSprite;
            stateMachine.moneySpritesContainer = Child(stateMachine.playerSpriteContainer, "MoneySprites");
            // Three money sprites and three cutoffs are created with matching lengths.
            stateMachine.playerMoneySprites = new PlayerLWFSprite[3];
            for (int i = 0; i < 3; i++) {
                stateMachine.playerMoneySprites[i] = Child(stateMachine.moneySpritesContainer, "MoneySprite" + i).AddComponent<PlayerLWFSprite>();
            }
            stateMachine.playerMoneyCutoffs = new[] { 1, 10, 100 };
            stateMachine.sectionBoxes = SectionBoxes(Child(character, "Sections"));
            GameObject bulldozer = Child(character, "Bulldozer");
            bulldozer.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
            // The field takes the bulldozer's GameObject, not its 2 by 2 collider.
            stateMachine.bulldozerCollider = bulldozer;

            // Each queue gets its own child as its container and a prefab by path. The two tap
            // queues share one prefab and the three collect queues share another, but their pooled
            // objects stay in separate containers.
            player.queue = Queue<MoneyQueue>(stage, "MoneyQueue", "Prefabs/DroppedMoney");
            player.tapQueue = Queue<TapQueue>(stage, "TapQueue", "Prefabs/TapEffect");
            player.criticalTapQueue = Queue<TapQueue>(stage, "CriticalTapQueue", "Prefabs/TapEffect");
            player.smallCollectQueue = Queue<ParticleSystemQueue>(stage, "SmallCollectQueue", "Prefabs/CollectPS");
            player.mediumCollectQueue = Queue<ParticleSystemQueue>(stage, "MediumCollectQueue", "Prefabs/CollectPS");
            player.largeCollectQueue = Queue<ParticleSystemQueue>(stage, "LargeCollectQueue", "Prefabs/CollectPS");

            GameObject autoTap = Child(stage, "AutoTapAnimation");
            player.autoTapAnimation = autoTap.AddComponent<MakeItRainAnimationScript>();
            player.autoTapAnimation.makeItRainLWF = Child(autoTap, "MakeItRainLWF").AddComponent<LWFSprite>();
            // The three outfit folders all end in a slash.
            player.customizationPaths = new[] { "Images/Player/Outfit1/", "Images/Player/Outfit2/", "Images/Player/Outfit3/" };
            player.whiteSprite = Child(stage, "WhiteSprite").AddComponent<SpriteRenderer>();
        }

        /// <summary>
        /// The zones of the stage, one box per PlayerAnimationStateMachine.States value from Top, in
        /// the enum's order: where money lies decides how the character grabs it.
        /// </summary>
        static BoxCollider[] SectionBoxes(GameObject parent) {
            // Each row is centre x, centre y, width, height; row i becomes the box for States
            // value i, so the enum needs at least 23 values starting with Top. Row 0 spans x -1 to
            // 1 and y 1.2 to 6.0; row 1 sits right below it, y -3.6 to 1.2. The columns meet edge
            // to edge at x ±1, ±2.2, ±3.4 and ±5.4, and the bottom row, y -4.8 to -3.6, rests on
            // the floor.
            float[][] boxes = {
                new[] { 0f, 3.6f, 2f, 4.8f }, new[] { 0f, -1.2f, 2f, 4.8f },
                new[] { -1.6f, 3.6f, 1.2f, 4.8f }, new[] { 1.6f, 3.6f, 1.2f, 4.8f },
                new[] { -1.6f, -1.2f, 1.2f, 4.8f }, new[] { 1.6f, -1.2f, 1.2f, 4.8f },
                new[] { -2.8f, -2.4f, 1.2f, 2.4f }, new[] { 2.8f, -2.4f, 1.2f, 2.4f },
                new[] { -2.8f, 0f, 1.2f, 2.4f }, new[] { 2.8f, 0f, 1.2f, 2.4f },
                new[] { -2.8f, 3.6f, 1.2f, 4.8f }, new[] { 2.8f, 3.6f, 1.2f, 4.8f },
                new[] { -4.4f, -2.4f, 2f, 2.4f }, new[] { 4.4f, -2.4f, 2f, 2.4f },
                new[] { -4.4f, 0f, 2f, 2.4f }, new[] { 4.4f, 0f, 2f, 2.4f },
                new[] { -4.4f, 3.6f, 2f, 4.8f }, new[] { 4.4f, 3.6f, 2f, 4.8f },
                new[] { 0f, -4.2f, 2f, 1.2f }, new[] { -2.2f, -4.2f, 2.4f, 1.2f }, new[] { 2.2f, -4.2f, 2.4f, 1.2f },
                new[] { -4.4f, -4.2f, 2f, 1.2f }, new[] { 4.4f, -4.2f, 2f, 1.2f },
            };
            BoxCollider[] colliders = new BoxCollider[boxes.Length];
            for (int i = 0; i < boxes.Length; i++) {
                // An index with no named enum value would give its digits as the name, through the
                // enum's ToString.
                GameObject box = Child(parent, ((PlayerAnimationStateMachine.States)i).ToString());
                box.transform.position = new Vector3(boxes[i][0], boxes[i][1], 0f);
                // Layer 2 differs from MoneyLayer, so a cast that looks only for the money layer
                // does not hit the section boxes.
                box.layer = 2;
                colliders[i] = box.AddComponent<BoxCollider>();
                colliders[i].size = new Vector3(boxes[i][2], boxes[i][3], 1f);
            }
            return colliders;
        }

        /// <summary>A money note: its sphere collider on its own object, on the money layer.</summary>
        static GameObject DroppedMoney() {
            GameObject money = new GameObject("DroppedMoney");
            // The note's object is on MoneyLayer, so the player's sphere cast finds its 0.3-radius
            // sphere collider.
            money.layer = MoneyLayer;
            DroppedMoneyScript script = money.AddComponent<DroppedMoneyScript>();
            script.sphereCollider = money.AddComponent<SphereCollider>();
            script.sphereCollider.radius = 0.3f;
            return money;
        }

        /// <summary>
        /// T is only constrained to MonoBehaviour; the queue's prefab and container are set by
        /// reflection in RecycleQueueFields.
        /// </summary>
        static T Queue<T>(GameObject parent, string name, string prefabPath) where T : MonoBehaviour {
            GameObject go = Child(parent, name);
            T queue = go.AddComponent<T>();
            RecycleQueueFields(queue, Prefab(prefabPath), go);
            return queue;
        }

        /// <summary>
        /// Fields are found by name, so any queue type with public instance fields spawnPrefab and
        /// gameObjectContainer works. If either field is missing, GetField returns null and the
        /// SetValue call throws a NullReferenceException at run time.
        /// </summary>
        static void RecycleQueueFields(object queue, GameObject prefab, GameObject container) {
            Type type = queue.GetType();
            type.GetField("spawnPrefab").SetValue(queue, prefab);
            type.GetField("gameObjectContainer").SetValue(queue, container);
        }

        /// <summary>The sky, the sun and moon, the clouds and stars, the car, and the ground of each world.</summary>
        static void BuildScenery() {
            // The scenery is another top-level object; only the objects stored in fields below are
            // reachable from code.
            GameObject scenery = new GameObject("Scenery");
            SkyController sky = Child(scenery, "Sky").AddComponent<SkyController>();
            sky.CloudList = new tk2dSprite[3];
            // Each of the three clouds is both an entry of the sky's CloudList and the owner of a
            // CloudScript that points back at the same sky.
            for (int i = 0; i < sky.CloudList.Length; i++) {
                GameObject cloud = Child(scenery, "Cloud" + i);
                sky.CloudList[i] = cloud.AddComponent<tk2dSprite>();
                cloud.AddComponent<CloudScript>().skyController = sky;
            }
            GameObject sunRays = Child(scenery, "SunRays");
            sunRays.AddComponent<ParticleSystem>();
            sunRays.AddComponent<SunScript>();
            for (int i = 0; i < 3; i++) Child(scenery, "Star" + i).AddComponent<StarScript>();
            GameObject car = Child(scenery, "Car");
            CarScript carScript = car.AddComponent<CarScript>();
            carScript.Car = Child(car, "CarObject");
            carScript.CarBody = Child(carScript.Car, "CarBody");
            carScript.CarBody.AddComponent<tk2dSprite>();
            GameObject rocketBoy = Child(scenery, "RocketBoy");
            // The rocket boy gets a box collider, like the tap area, to carry its TouchableButton,
            // which the FairyController singleton receives.
            rocketBoy.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1f);
            S<FairyController>().rocketBoy = rocketBoy.AddComponent<TouchableButton>();
            WorldCustomizerScript customizer = Child(scenery, "WorldCustomizer").AddComponent<WorldCustomizerScript>();
            customizer.SkyOverlay = Child(scenery, "SkyOverlay");
            customizer.SkyOverlay.AddComponent<tk2dSprite>();
        }

        static void BuildHud() {
            GameObject hud = new GameObject("HUD", typeof(RectTransform));
            ((RectTransform)hud.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            HUD hudScript = hud.AddComponent<HUD>();
            Camera hudCamera = Child(hud, "HudCamera").AddComponent<Camera>();
            // An orthographic size of half the screen height, centred at half the width and
            // height, maps one world unit to one pixel with the origin at the bottom-left corner.
            // For a 1080 by 1920 screen, the camera sits at (540, 960) and shows y 0 to 1920.
            hudCamera.orthographicSize = Screen.height / 2f;
            hudCamera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10f);
            hudScript.camera = hudCamera;
            hudScript.investmentGameButton = UI(hud, "investmentGameButton");
            hudScript.investmentGameButton.AddComponent<Button>();

            PlayerListItem playerItem = UI(hud, "PlayerListItem").AddComponent<PlayerListItem>();
            GameObject upgradeText = UI(playerItem.gameObject, "upgradeText");
            upgradeText.AddComponent<Text>();
            playerItem.upgradeLocalizedText = upgradeText.AddComponent<LocalizedText>();
            BuyMultiplierButton multiplier = UI(hud, "BuyMultiplierButton").AddComponent<BuyMultiplierButton>();
            // The four toggles share one ToggleGroup, so at most one multiplier is on at a time.
            ToggleGroup group = multiplier.gameObject.AddComponent<ToggleGroup>();
            Func<string, Toggle> inGroup = name => { Toggle toggle = UI(multiplier.gameObject, name).AddComponent<Toggle>(); toggle.group = group; return toggle; };
            multiplier.x1Toggle = inGroup("x1Toggle");
            multiplier.x10Toggle = inGroup("x10Toggle");
            multiplier.x100Toggle = inGroup("x100Toggle");
            multiplier.maxToggle = inGroup("maxToggle");
            UI(hud, "UpgradeToggleButton").AddComponent<UpgradeToggleButton>();
            UI(hud, "CurrentPPS").AddComponent<CurrentPPSUI>();
            UI(hud, "CurrentPPT").AddComponent<CurrentPPTUI>();
            UI(hud, "DiamondUI").AddComponent<DiamondUI>();

            GameObject unlockables = UI(hud, "Unlockables");
            // The array length comes from UnlockablesModel's constant, so the HUD has exactly one
            // list item per unlockable slot shown.
            hudScript.unlockableListItems = new UnlockableListItem[UnlockablesModel.UNLOCKABLES_SHOW_COUNT];
            for (int i = 0; i < hudScript.unlockableListItems.Length; i++) {
                hudScript.unlockableListItems[i] = UI(unlockables, "Unlockable" + i).AddComponent<UnlockableListItem>();
            }
            UI(unlockables, "BuyAllUnlockablesButton").AddComponent<BuyAllUnlockablesButton>();
            UI(unlockables, "UnlockablesCount").AddComponent<UnlockablesCountTextScript>();

            GameObject networth = UI(hud, "NetworthTitle");
            NetworthTitle title = networth.AddComponent<NetworthTitle>();
            title.playerLWF = Child(networth, "PlayerLWF").AddComponent<NetworthPlayerLWFSprite>();
            title.effectLWF = Child(networth, "EffectLWF").AddComponent<NetworthEffectLWFSprite>();

            // Movable adds UILocationInfo before these scripts, so the GetComponent calls below
            // find it; the button and the panel then hold references to each other.
            WorldButtonScript worldButton = Movable(hud, "WorldButton").AddComponent<WorldButtonScript>();
            WorldSwitchButtonsScript worldSwitch = Movable(hud, "WorldSwitchButtons").AddComponent<WorldSwitchButtonsScript>();
            worldButton.worldSwitchPanel = worldSwitch;
            worldButton.locationInfo = worldButton.GetComponent<UILocationInfo>();
            worldSwitch.worldButtonScript = worldButton;
            worldSwitch.locationInfo = worldSwitch.GetComponent<UILocationInfo>();
            GameObject mask = UI(hud, "WorldSwitchMask");
            mask.AddComponent<Mask>();
            mask.AddComponent<WorldSwitchMaskScript>();

            GameObject clan = UI(hud, "ClanOpenButton");
            ClanOpenButton clanButton = clan.AddComponent<ClanOpenButton>();
            clanButton.buttonPulsator = UI(clan, "buttonPulsator").AddComponent<Pulsator>();

            BuildMenuBar(hud, hudScript);

            GameObject away = Movable(hud, "InactiveMoneyDisplay");
            // The away display's out position is one screen height below, for example (0, -1920,
            // 0) on a 1920-pixel-tall screen.
            away.GetComponent<UILocationInfo>().Pos_OUT = new Vector3(0f, -Screen.height, 0f);
            away.AddComponent<InactiveMoneyDisplay>();
            UI(hud, "ScreenBlocker").AddComponent<ScreenBlocker>();
            UI(hud, "FatCat").AddComponent<FatCatController>();
            GameObject skills = UI(hud, "SkillButtons");
            // One button per listed skill, named after its SkillID. Its name label uses the key
            // SKILL_NAME_ plus the ID, for example SKILL_NAME_AutoTap, and its status label starts
            // with an empty key.
            foreach (SkillID skillID in new[] { SkillID.BusinessDuration, SkillID.BurstCash, SkillID.AutoTap, SkillID.SuperTap, SkillID.CritChance }) {
                GameObject go = UI(skills, skillID.ToString());
                SkillButton skill = go.AddComponent<SkillButton>();
                skill.skillID = skillID;
                skill.button = go.AddComponent<Button>();
                Label(go, "nameText", "SKILL_NAME_" + skillID);
                skill.statusText = Label(go, "statusText", "").GetComponent<LocalizedText>();
                // The ring comes from the registered prefab through GetComponent, once for each
                // skill button.
                skill.cooldownRingPrefab = Prefab("Prefabs/SkillCooldownRing").GetComponent<CircleSkillFiller>();
            }
            BuildLanguagePanel(hud);
        }

        /// <summary>The menu bar: the Perks tab with the diamond perks, the Techs tab with the card collection.</summary>
        static void BuildMenuBar(GameObject hud, HUD hudScript) {
            GameObject bar = UI(hud, "MenuBar");
            MenuBar menuBar = bar.AddComponent<MenuBar>();
            hudScript.menuBar = menuBar;
            // Each tab button's click listener is bound to the MenuBar method that switches to
            // that tab.
            menuBar.perksButton = MenuBarButton(bar, "PerksButton", "PERKS", menuBar.PerksButtonPressed);
            menuBar.techsButton = MenuBarButton(bar, "TechsButton", "TECHS", menuBar.TechsButtonPressed);

            menuBar.perksPanel = UI(bar, "PerksPanel");
            Perk<MakeItRainPerkListItem>(menuBar.perksPanel, SkillID.MakeItRain);
            Perk<DoubleProfitPerkListItem>(menuBar.perksPanel, SkillID.DoubleProfitDiamond);
            Perk<ResetSkillCooldownPerkListItem>(menuBar.perksPanel, SkillID.ResetSkillCooldown);
            // The two social media perks differ only in their bonus type and target page.
            SocialMediaPerkListItem facebook = Perk<SocialMediaPerkListItem>(menuBar.perksPanel, SkillID.FacebookLike);
            facebook.currBonusType = SocialMediaBonusType.Facebook;
            facebook.url = "https://www.facebook.com/";
            SocialMediaPerkListItem twitter = Perk<SocialMediaPerkListItem>(menuBar.perksPanel, SkillID.TwitterLike);
            twitter.currBonusType = SocialMediaBonusType.Twitter;
            twitter.url = "https://twitter.com/";
            menuBar.iapList = UI(menuBar.perksPanel, "IAPList").transform;

            menuBar.techsPanel = UI(bar, "TechsPanel");
        }

        /// <summary>
        /// The button gets its own UILocationInfo, and its highlight, through Movable, gets a
        /// separate one, so each can be moved on its own.
        /// </summary>
        static MenuBarButton MenuBarButton(GameObject bar, string name, string labelKey, UnityEngine.Events.UnityAction pressed) {
            GameObject go = UI(bar, name);
            go.AddComponent<Button>().onClick.AddListener(pressed);
            Label(go, "Label", labelKey);
            MenuBarButton button = go.AddComponent<MenuBarButton>();
            button.uiLoc = go.AddComponent<UILocationInfo>();
            button.bgHighlightSprite = Movable(go, "bgHighlightSprite");
            return button;
        }

        static T Perk<T>(GameObject panel, SkillID skillID) where T : PerkListItem {
            // The perk's object is named after its SkillID, and the same SkillID is stored on the
            // perk.
            T perk = UI(panel, skillID.ToString()).AddComponent<T>();
            perk.skillID = skillID;
            return perk;
        }

        /// <summary>The language choice: a panel with a button per language.</summary>
        static void BuildLanguagePanel(GameObject hud) {
            GameObject panel = UI(hud, "LanguagePanel");
            panel.AddComponent<PanelScript>();
            GameObject buttons = UI(panel, "Buttons");
            // A language added to the enum gets its button here without further code; the button's
            // object is named after the value.
            foreach (Language language in Enum.GetValues(typeof(Language))) {
                GameObject go = UI(buttons, language.ToString());
                LanguageChangeButton change = go.AddComponent<LanguageChangeButton>();
                change.button = go.AddComponent<Button>();
                change.language = language;
            }
        }

        static AudioMixer Mixer(string name) {
            return new AudioMixer(Enum.GetNames(typeof(SoundLevel))) { name = name };
        }

        /// <summary>
        /// The sprites have no image, only names numbered from zero, such as UnlockableIcon0.
        /// </summary>
        static Sprite[] Sprites(string name, int count) {
            Sprite[] sprites = new Sprite[count];
            for (int i = 0; i < count; i++) sprites[i] = new Sprite { name = name + i };
            return sprites;
        }

        /// <summary>
        /// The cast throws if the loaded asset is not a GameObject; a null result stays null.
        /// </summary>
        public static GameObject Prefab(string path) { return (GameObject)Resources.Load(path); }

        public static GameObject Child(GameObject parent, string name) {
            GameObject go = new GameObject(name);
            // Passing false keeps the new object's local values, so it starts exactly at its
            // parent's position; callers that set transform.position afterwards place it in world
            // space.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        public static GameObject UI(GameObject parent, string name) {
            // The RectTransform is given at creation, so the object never holds a plain Transform.
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A UI object that slides in and out (TeltaRel.MoveIn/MoveOut need its UILocationInfo).</summary>
        public static GameObject Movable(GameObject parent, string name) {
            GameObject go = UI(parent, name);
            go.AddComponent<UILocationInfo>();
            return go;
        }

        /// <summary>A text that shows a string of the strings doc.</summary>
        public static Text Label(GameObject parent, string name, string stringID) {
            // The LocalizedText is linked to its Text; callers that need the LocalizedText get it
            // back from the returned Text with GetComponent.
            GameObject go = UI(parent, name);
            Text text = go.AddComponent<Text>();
            LocalizedText localized = go.AddComponent<LocalizedText>();
            localized.targetText = text;
            localized.stringID = stringID;
            return text;
        }
    }
}
