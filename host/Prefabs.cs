// The prefab builders: what the game's prefabs under Resources/Prefabs hold, built in code. A builder makes
// the template once (Resources.Load gives it, the game Instantiates copies of it). It sets what the code
// needs beyond blank parts: references of game types, arrays read by fixed slots, nested prefabs,
// components the code looks up on the object itself, objects that start hidden. Done then makes every
// other empty reference a child named after its field, as the prefab gives it, with a button's label or
// picture on the button (yesButtonText on yesButton).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Prefabs
    {
        public static void Register() {
            // The panels PanelModel and AccountModel open.
            P("AlertPanel", AlertPanel);
            P("ConfirmationPanel", ConfirmationPanel);
            P("TextInputPanel", TextInputPanel);
            P("StatsPanel", StatsPanel);
            P("SkillsInfoPanel", SkillsInfoPanel);
            P("SuperRewardPanel", () => Texts(Panel<SuperRewardPanel>("SuperRewardPanel"), "SUPER_REWARD_TITLE", "SUPER_REWARD_DESC"));
            P("RequestSupportPanel", RequestSupportPanel);
            P("TechCardHelpPanel", TechCardHelpPanel);
            P("PrestigePanel", () => Done(Panel<PrestigePanelScript>("PrestigePanel")));
            P("PrestigeConfirmationPanel", () => Done(Panel<PrestigeConfirmationPanelScript>("PrestigeConfirmationPanel")));
            P("ActivateWarPanel", ActivateWarPanel);
            P("WarResultsPanel", WarResultsPanel);
            P("GlobalLeaderboardPanel", GlobalLeaderboardPanel);
            P("ClanMemberListPanel", ClanMemberListPanel);
            P("ClanSearchPanel", ClanSearchPanel);
            P("ClanCreatePanel", ClanCreatePanel);
            P("ClanJoinPanel", ClanJoinPanel);
            P("ClanForumPanel", ClanForumPanel);
            P("ClanMemberInfoPanel", () => Done(Panel<ClanMemberInfoPanelScript>("ClanMemberInfoPanel")));
            P("ClanFundraisingPanel", ClanFundraisingPanel);
            P("ClanSalePanel", () => Done(Panel<ClanSalePanelScript>("ClanSalePanel")));
            P("InvestmentGamePanel", InvestmentGamePanel);
            P("GHAccountCreatePanel", () => Done(Panel<GHAccountCreatePanelScript>("GHAccountCreatePanel")));
            P("GHAccountVerifyPanel", () => Done(Panel<GHAccountVerifyPanelScript>("GHAccountVerifyPanel")));
            P("GHAccountLoginPanel", () => Done(Panel<GHAccountLoginPanelScript>("GHAccountLoginPanel")));
            P("GHAccountImportPanel", () => Done(Panel<GHAccountImportPanelScript>("GHAccountImportPanel")));

            // Loaded by other code.
            P("FundingPanel", () => Done(Panel<FundingPanel>("FundingPanel")));
            P("TechCardPanelAll", () => {
                TechCardPanelAllScript cards = Panel<TechCardPanelAllScript>("TechCardPanelAll");
                cards.techCardItemForAllTechPanelPrefab = Load("TechCardItemForAllTechPanel");
                return Done(cards);
            });
            P("NewTechnologyPanel", NewTechnologyPanel);
            P("DiamondDisplay", () => Done(Root<DiamondUI>("DiamondDisplay")));
            P("Notification", () => Done(Root<Notification>("Notification")));
            P("WarLWFPrefab", WarLWFPrefab);
            P("WarFlagPrefab", WarFlagPrefab);
            P("WarSoldierPrefab", () => Done(new GameObject("WarSoldierPrefab").AddComponent<WarSoldierLWFSprite>()));
            P("FundraisingGamePanelNonHud", FundraisingGamePanelNonHud);

            // The panels of the HUD, for the scene to place.
            P("AchievementPanel", AchievementPanel);
            P("DailyRewardPanel", DailyRewardPanel);
            P("MarketplacePanel", MarketplacePanel);
            P("RateGamePanel", RateGamePanel);
            P("CountryPanel", CountryPanel);
            P("HelpPanel", HelpPanel);
            P("SupportPanel", () => Texts(Panel<SupportPanelScript>("SupportPanel"), "SUPPORT_TITLE", "SUPPORT_DESC"));
            P("PrivacyPanel", () => Texts(Panel<PrivacyPanelScript>("PrivacyPanel"), "PRIVACY_TITLE", "PRIVACY_DESC"));

            // List items and other parts the panels copy.
            P("StatsListItem", () => Done(Root<StatsPanelStatScript>("StatsListItem")));
            P("StatsHeadingListItem", () => Done(Root<StatsPanelStatScript>("StatsHeadingListItem")));
            P("SkillItem", () => Done(Root<SkillItemScript>("SkillItem")));
            P("GlobalLeaderboardListItem", () => Done(Root<GlobalLeaderboardListItem>("GlobalLeaderboardListItem")));
            P("ClanLeaderboardListItem", () => Done(ClanLeaderboardItem(UI(null, "ClanLeaderboardListItem"))));
            P("ClanMemberListItem", () => Done(Root<ClanMemberListItemScript>("ClanMemberListItem")));
            P("ClanSearchListItem", ClanSearchListItem);
            P("ClanForumListItem", ClanForumListItem);
            P("ClanForumNewMessage", ClanForumNewMessage);
            P("ClanFundraisingListItem", () => Done(Root<ClanFundraisingListItem>("ClanFundraisingListItem")));
            P("InvestmentGameRewardScreen", InvestmentGameRewardScreen);
            P("InvestmentGameChest", () => Done(Root<InvestmentGameChest>("InvestmentGameChest")));
            P("AchievementListItem", AchievementListItem);
            P("TechCardItemForAllTechPanel", () => Done(Root<TechCardItemForAllTechPanel>("TechCardItemForAllTechPanel")));
            P("DailyRewardSlot", DailyRewardSlot);
            P("DailyRewardChest", () => Done(Root<DailyRewardChest>("DailyRewardChest")));
            P("GoldChunk", () => GoldChunk("GoldChunk"));
            P("SmallGoldChunk", () => GoldChunk("SmallGoldChunk"));
            P("GoldCollectPS", GoldCollectPS);
            P("IAPListItem", () => Done(Root<IAPListItem>("IAPListItem")));
            P("FairyChest", () => Done(new GameObject("FairyChest").AddComponent<FairyChest>()));
            P("SkillCooldownRing", () => {
                CircleSkillFiller ring = Root<CircleSkillFiller>("SkillCooldownRing");
                Field(ring, "blockerSemiCircle").SetActive(false);
                return Done(ring);
            });
        }

        static void P(string name, Func<GameObject> builder) { Engine.RegisterPrefab("Prefabs/" + name, builder); }

        // ---- dialogs ----

        static GameObject AlertPanel() {
            PanelScript panel = Panel<PanelScript>("AlertPanel");
            Field(panel, "noButton").SetActive(false);
            Label(Field(panel, "yesButtonText"), "OKAY");
            return Done(panel);
        }

        static GameObject ConfirmationPanel() {
            PanelScript panel = Panel<PanelScript>("ConfirmationPanel");
            Label(Field(panel, "yesButtonText"), "OKAY");
            Label(Field(panel, "noButtonText"), "CANCEL");
            return Done(panel);
        }

        static GameObject TextInputPanel() {
            TextInputPanelScript panel = Panel<TextInputPanelScript>("TextInputPanel");
            Field(panel, "placeHolderText", Field(panel, "inputField"));
            Label(Field(panel, "yesButtonText"), "OKAY");
            Label(Field(panel, "noButtonText"), "CANCEL");
            return Done(panel);
        }

        static GameObject RequestSupportPanel() {
            RequestSupportPanelScript panel = Panel<RequestSupportPanelScript>("RequestSupportPanel");
            Label(Field(panel, "yesButtonText"), "SUBMIT");
            Label(Field(panel, "noButtonText"), "CANCEL");
            return Done(panel);
        }

        static GameObject NewTechnologyPanel() {
            NewTechnologyPanelScript panel = Panel<NewTechnologyPanelScript>("NewTechnologyPanel");
            Label(Make(Field(panel, "collectButton"), "Label"), "COLLECT");
            return Done(panel);
        }

        // ---- lists of stats, skills, tech ----

        static GameObject StatsPanel() {
            StatsPanelScript panel = Panel<StatsPanelScript>("StatsPanel");
            panel.listItemPrefab = Load("StatsListItem");
            panel.headingListItemPrefab = Load("StatsHeadingListItem");
            Field(panel, "panelScrollRect", Field(panel, "statsRect"));
            return Done(panel);
        }

        static GameObject SkillsInfoPanel() {
            SkillsInfoPanelScript panel = Panel<SkillsInfoPanelScript>("SkillsInfoPanel");
            panel.skillItemPrefab = Load("SkillItem");
            return Done(panel);
        }

        /// <summary>An icon and a text a row; the texts are the strings TECH_CARD_HELP_2 and on.</summary>
        static GameObject TechCardHelpPanel() {
            TechCardHelpPanelScript panel = Panel<TechCardHelpPanelScript>("TechCardHelpPanel");
            GameObject area = Field(panel, "area");
            panel.icons = Many<Image>(area, "icon", 4);
            panel.descs = Many<Text>(area, "desc", 4);
            panel.locDesc = "TECH_CARD_HELP_";
            return Done(panel);
        }

        // ---- war ----

        static GameObject ActivateWarPanel() {
            ActivateWarPanel panel = Panel<ActivateWarPanel>("ActivateWarPanel");
            Make(panel.gameObject, "Light").AddComponent<ActivateWar_LightScript>();
            Make(panel.gameObject, "Static").AddComponent<ActivateWar_ScreenScript>();
            return Done(panel);
        }

        static GameObject WarResultsPanel() {
            WarResultsPanelScript panel = Panel<WarResultsPanelScript>("WarResultsPanel");
            foreach (string medal in new[] { "goldMedalImage", "silverMedalImage", "bronzeMedalImage" }) Field(panel, medal).SetActive(false);
            return Done(panel);
        }

        /// <summary>The news broadcast over the HUD, then the war screen where the soldiers charge.</summary>
        static GameObject WarLWFPrefab() {
            GameObject root = UI(null, "WarLWFPrefab");
            WarResultsManager war = Make(root, "WarResultsManager").AddComponent<WarResultsManager>();
            war.soldierStartX = 6f;
            war.soldierEndX = 1.5f;
            war.attackMoveTimeMin = 1f;
            war.attackMoveTimeMaxDiff = 3f;
            Field(war, "blocker").SetActive(false);
            GameObject screen = Field(war, "warScreen");
            screen.SetActive(false);
            Field(war, "soldierPosition", screen);
            war.parallaxObjects = new List<WarScreenParallaxObject>();
            for (int i = 0; i < 2; i++) {
                WarScreenParallaxObject layer = Make(screen, "Parallax" + i).AddComponent<WarScreenParallaxObject>();
                layer.parallaxFactor = 0.5f * (i + 1);
                layer.parallaxWidth = 20f;
                Field(layer, "parralaxSide").SetActive(false);
                war.parallaxObjects.Add(layer);
            }
            Field(war, "backText", Field(war, "backButton"));
            return Done(root);
        }

        static GameObject WarFlagPrefab() {
            GameObject root = new GameObject("WarFlagPrefab");
            WarFlagScript flag = root.AddComponent<WarFlagScript>();
            flag.flagRenderer = root.AddComponent<SpriteRenderer>();
            return Done(flag);
        }

        // ---- leaderboards ----

        /// <summary>Three tabs: the countries, the country reward table (5 rows), the clans.</summary>
        static GameObject GlobalLeaderboardPanel() {
            GlobalLeaderboardPanelScript panel = Panel<GlobalLeaderboardPanelScript>("GlobalLeaderboardPanel");
            panel.listItemPrefab = Load("GlobalLeaderboardListItem");
            panel.clanListItemPrefab = Load("ClanLeaderboardListItem");
            panel.selectedColor = Color.white;
            panel.unselectedColor = new Color(0.6f, 0.6f, 0.6f, 1f);

            GameObject global = Field(panel, "globalLeaderboardParent");
            Under(panel, global, "panelScrollRect", "rankText", "countryText", "multiplierText", "countryBonusText",
                "goldMedalText", "silverMedalText", "bronzeMedalText", "goldMedalGrey", "silverMedalGrey", "bronzeMedalGrey");

            GameObject country = Field(panel, "countryRankingParent");
            Under(panel, country, "armyRankTitleText", "countryFlag", "countryTableRankTitleText", "countryTableArmyTitleText",
                "countryTableRewardsTitleText", "countryTableSelector", "countryBottomText");
            const int rows = 5;
            panel.countryTableRankTexts = Many<Text>(country, "countryTableRankText", rows);
            panel.countryTableArmyTexts = Many<Text>(country, "countryTableArmyText", rows);
            panel.countryTableDiamondTexts = Many<Text>(country, "countryTableDiamondText", rows);
            panel.countryTableTechCardTexts = Many<Text>(country, "countryTableTechCardText", rows);
            panel.countryTableGoldTechCardTexts = Many<Text>(country, "countryTableGoldTechCardText", rows);
            panel.countryTableDiamondIcons = Objects(country, "countryTableDiamondIcon", rows);
            panel.countryTableTechCardIcons = Objects(country, "countryTableTechCardIcon", rows);
            panel.countryTableTechCardGoldIcons = Objects(country, "countryTableTechCardGoldIcon", rows);

            GameObject clan = Field(panel, "clanLeaderboardParent");
            Field(panel, "panelClanScrollRect", Field(panel, "panelClanSrollSize", clan));
            GameObject bottom = Field(panel, "clanBottom", clan);
            panel.bottomListItem1 = ClanLeaderboardItem(Make(bottom, "bottomListItem1"));
            panel.bottomListItem2 = ClanLeaderboardItem(Make(bottom, "bottomListItem2"));
            panel.bottomListItem3 = ClanLeaderboardItem(Make(bottom, "bottomListItem3"));
            return Done(panel);
        }

        /// <summary>A clan's row; its own-clan background is only ever switched on.</summary>
        static ClanLeaderboardListItem ClanLeaderboardItem(GameObject go) {
            ClanLeaderboardListItem item = go.AddComponent<ClanLeaderboardListItem>();
            Field(item, "selfBG").SetActive(false);
            return item;
        }

        // ---- clans ----

        static GameObject ClanMemberListPanel() {
            ClanMemberListPanelScript panel = Panel<ClanMemberListPanelScript>("ClanMemberListPanel");
            panel.listItemPrefab = Load("ClanMemberListItem");
            return Done(panel);
        }

        static GameObject ClanSearchPanel() {
            ClanSearchPanel panel = Panel<ClanSearchPanel>("ClanSearchPanel");
            panel.clanListItemPrefab = Load("ClanSearchListItem");
            Field(panel, "clanScrollList", Field(panel, "clanScrollRect"));
            return Done(panel);
        }

        static GameObject ClanSearchListItem() {
            ClanSearchPanelListItem item = Root<ClanSearchPanelListItem>("ClanSearchListItem");
            item.bgColors = new[] { Color.white, new Color(0.9f, 0.9f, 0.9f, 1f) };
            return Done(item);
        }

        /// <summary>
        /// Creating or editing a clan: the required net worth is picked from titles whose number in
        /// brackets is the exponent sent to the server; privacy is private (0) or public (1), visibility
        /// country (0) or global (1).
        /// </summary>
        static GameObject ClanCreatePanel() {
            ClanCreatePanel panel = Panel<ClanCreatePanel>("ClanCreatePanel");
            int[] exponents = { 0, 6, 9, 12, 15, 18, 21, 24, 27, 30, 33 };
            panel.titles = exponents.Select(e => "1e" + e + " (" + e + ")").ToArray();
            panel.locTitles = exponents.Select(e => "REQUIRED_NETWORTH_LABEL").ToArray();
            panel.privacyToggle = Toggles(panel.gameObject, "privacyToggle", "privateToggle", "publicToggle");
            panel.visibilityToggle = Toggles(panel.gameObject, "visibilityToggle", "countryToggle", "globalToggle");
            Under(panel, Field(panel, "codes"), "joinCodeText", "clanCodeText", "refreshJoinCodeButton");
            Field(panel, "createCostText", Field(panel, "createButton"));
            Under(panel, Field(panel, "createSaleButton"), "createCostTextSale", "createCostTextNonSale");
            return Done(panel);
        }

        static ToggleSelection Toggles(GameObject parent, string name, params string[] toggleNames) {
            GameObject go = Make(parent, name);
            ToggleSelection selection = go.AddComponent<ToggleSelection>();
            selection.toggles = toggleNames.Select(n => (Toggle)Add(Make(go, n), typeof(Toggle))).ToArray();
            return selection;
        }

        static GameObject ClanJoinPanel() {
            ClanJoinPanel panel = Panel<ClanJoinPanel>("ClanJoinPanel");
            panel.cannotJoinTextGO = Field(panel, "cannotJointText");
            return Done(panel);
        }

        /// <summary>
        /// The forum is hidden, not destroyed, when closed: everything it shows sits in its container.
        /// The rumor window holds the day's rumor with its building (one icon per business).
        /// </summary>
        static GameObject ClanForumPanel() {
            ClanForumPanelScript panel = Panel<ClanForumPanelScript>("ClanForumPanel");
            panel.forumListItemPrefab = Load("ClanForumListItem");
            panel.forumNewMessagePrefab = Load("ClanForumNewMessage");
            panel.buildingIcons = Sprites("BuildingIcon", 10);
            GameObject container = Field(panel, "container");
            Under(panel, Field(panel, "rumorWindowObject", container),
                "rumorText", "buildingIcon", "shareRumorButton", "rumorHelpButton", "rumorCloseButtonBlocker", "rumorTimer");
            Field(panel, "scrollListContent", Field(panel, "scrollRect", container));
            Fill(panel, container);
            return Done(panel);
        }

        /// <summary>A message: the header row (name, role, time) that a fundraising banner replaces.</summary>
        static GameObject ClanForumListItem() {
            ClanForumListItemScript item = Root<ClanForumListItemScript>("ClanForumListItem");
            item.buildingIcons = Sprites("BuildingIcon", 10);
            GameObject header = Make(item.gameObject, "Header");
            Under(item, Field(item, "topHeader", header), "nameText", "roleText", "timestampText");
            GameObject banner = Field(item, "fundraisingCompletedMessage");
            Field(item, "fundraisingCompletedText", banner);
            banner.SetActive(false);
            Field(item, "playerStatsButton", Field(item, "playerStatsObject"));
            return Done(item);
        }

        static GameObject ClanForumNewMessage() {
            GameObject root = UI(null, "ClanForumNewMessage");
            Label(Make(root, "Label"), "NEW");
            return Done(root);
        }

        static GameObject ClanFundraisingPanel() {
            ClanFundraisingPanelScript panel = Panel<ClanFundraisingPanelScript>("ClanFundraisingPanel");
            panel.clanListItemPrefab = Load("ClanFundraisingListItem");
            panel.fundraisingGamePrefab = Load("FundraisingGamePanelNonHud");
            Field(panel, "innerBar", Field(panel, "outterBar"));
            return Done(panel);
        }

        /// <summary>
        /// The mining game, in the world in front of the stage: three sets of miners walking from their
        /// start to their final point as the goal fills, a gold pile, a player of its own who picks up
        /// the big gold pieces, and pools of gold pieces and sparkles.
        /// </summary>
        static GameObject FundraisingGamePanelNonHud() {
            GameObject root = new GameObject("FundraisingGamePanelNonHud");
            FundraisingGamePanelScript game = root.AddComponent<FundraisingGamePanelScript>();
            game.goldChunkPrefab = Load("GoldChunk");
            game.smallGoldChunkPrefab = Load("SmallGoldChunk");
            game.collectPS = Load("GoldCollectPS");
            game.minerSet1 = Miners(root, 1);
            game.minerSet2 = Miners(root, 2);
            game.minerSet3 = Miners(root, 3);
            game.animStateMachine = PlayerRig(root);
            Field(game, "flashScreen").AddComponent<SpriteRenderer>();
            Field(game, "redBorder").AddComponent<IconPulsing>();
            Field(game, "spinningBG").SetActive(false);
            GameObject stopwatch = Field(game, "stopwatchTimerObject");
            Field(game, "stopwatchTimerCounter", stopwatch);
            stopwatch.SetActive(false);
            game.iPadMoveDownStuff = UI(root, "iPadMoveDownStuff");
            return Done(game);
        }

        static LWFSprite[] Miners(GameObject root, int set) {
            GameObject group = Make(root, "Miners" + set);
            LWFSprite[] miners = new LWFSprite[2];
            for (int i = 0; i < miners.Length; i++) {
                float x = (set - 2) * 3f + (i - 0.5f) * 1.2f;
                GameObject holder = Make(group, "MinerHolder" + i);
                holder.transform.localPosition = new Vector3(x, -3f, 0f);
                GameObject miner = Make(holder, "Miner");
                miners[i] = miner.AddComponent<LWFSprite>();
                MinerScript script = miner.AddComponent<MinerScript>();
                script.finalPoint = Make(group, "FinalPoint" + i);
                script.finalPoint.transform.localPosition = new Vector3(x, 0.5f, 0f);
                script.cheeringPoint = Make(group, "CheeringPoint" + i);
                script.cheeringPoint.transform.localPosition = new Vector3(x, -1f, 0f);
            }
            return miners;
        }

        /// <summary>
        /// A player character with its zones: one box per PlayerAnimationStateMachine.States value from
        /// Top, in the enum's order (x, y, width, height), where a piece lies deciding how it is grabbed.
        /// </summary>
        static PlayerAnimationStateMachine PlayerRig(GameObject parent) {
            GameObject character = Make(parent, "animStateMachine");
            PlayerAnimationStateMachine rig = character.AddComponent<PlayerAnimationStateMachine>();
            rig.playerSpriteContainer = Make(character, "playerSpriteContainer");
            rig.playerSpriteContainer.transform.localPosition = new Vector3(0f, -3.6f, 0f);
            rig.playerSprite = Make(rig.playerSpriteContainer, "playerSprite").AddComponent<PlayerLWFSprite>();
            rig.playerSpriteBack = Make(rig.playerSpriteContainer, "playerSpriteBack").AddComponent<PlayerLWFSprite>();
            rig.moneySpritesContainer = Make(rig.playerSpriteContainer, "moneySpritesContainer");
            rig.playerMoneySprites = Many<PlayerLWFSprite>(rig.moneySpritesContainer, "moneySprite", 3);
            rig.playerMoneyCutoffs = new[] { 1, 10, 100 };
            float[,] boxes = {
                { 0f, 3.6f, 2f, 4.8f }, { 0f, -1.2f, 2f, 4.8f },
                { -1.6f, 3.6f, 1.2f, 4.8f }, { 1.6f, 3.6f, 1.2f, 4.8f }, { -1.6f, -1.2f, 1.2f, 4.8f }, { 1.6f, -1.2f, 1.2f, 4.8f },
                { -2.8f, -2.4f, 1.2f, 2.4f }, { 2.8f, -2.4f, 1.2f, 2.4f }, { -2.8f, 0f, 1.2f, 2.4f }, { 2.8f, 0f, 1.2f, 2.4f },
                { -2.8f, 3.6f, 1.2f, 4.8f }, { 2.8f, 3.6f, 1.2f, 4.8f },
                { -4.4f, -2.4f, 2f, 2.4f }, { 4.4f, -2.4f, 2f, 2.4f }, { -4.4f, 0f, 2f, 2.4f }, { 4.4f, 0f, 2f, 2.4f },
                { -4.4f, 3.6f, 2f, 4.8f }, { 4.4f, 3.6f, 2f, 4.8f },
                { 0f, -4.2f, 2f, 1.2f }, { -2.2f, -4.2f, 2.4f, 1.2f }, { 2.2f, -4.2f, 2.4f, 1.2f }, { -4.4f, -4.2f, 2f, 1.2f }, { 4.4f, -4.2f, 2f, 1.2f },
            };
            GameObject zones = Make(character, "sectionBoxes");
            rig.sectionBoxes = new BoxCollider[boxes.GetLength(0)];
            for (int i = 0; i < rig.sectionBoxes.Length; i++) {
                GameObject box = Make(zones, ((PlayerAnimationStateMachine.States)i).ToString());
                box.transform.localPosition = new Vector3(boxes[i, 0], boxes[i, 1], 0f);
                rig.sectionBoxes[i] = box.AddComponent<BoxCollider>();
                rig.sectionBoxes[i].size = new Vector3(boxes[i, 2], boxes[i, 3], 1f);
            }
            return rig;
        }

        /// <summary>A gold piece of the pool: hidden until dropped, it falls by its rigidbody.</summary>
        static GameObject GoldChunk(string name) {
            GameObject root = new GameObject(name);
            root.AddComponent<Rigidbody>();
            root.AddComponent<tk2dSprite>();
            root.AddComponent<GoldBarScript>();
            root.SetActive(false);
            return Done(root);
        }

        static GameObject GoldCollectPS() {
            GameObject root = new GameObject("GoldCollectPS");
            root.AddComponent<ParticleSystem>();
            root.SetActive(false);
            return root;
        }

        // ---- investment game ----

        /// <summary>
        /// Five businesses to invest in (buttons named ...0 to ...4, read as the slot), a pie slice each,
        /// the arm pointing at the pick and its five poses, the banker's four faces; all of it in the
        /// container shown once the day's rumor has come.
        /// </summary>
        static GameObject InvestmentGamePanel() {
            InvestmentGamePanelScript panel = Panel<InvestmentGamePanelScript>("InvestmentGamePanel");
            panel.investmentRewardPanel = Load("InvestmentGameRewardScreen");
            panel.businessImages = Sprites("BusinessImage", 10);
            panel.businessBuildingIcons = Sprites("BusinessBuildingIcon", 10);
            panel.headImages = Sprites("HeadImage", 4);
            Fill(panel, panel.gameObject, typeof(PanelScript));
            GameObject game = Field(panel, "panelContainer");
            panel.investmentButtons = Many<Button>(game, "investmentButton", 5);
            panel.sliceImages = Many<Image>(game, "slice", 5);
            panel.armGOs = Objects(game, "arm", 5, false);
            GameObject victory = Make(game, "victorySliceParent");
            Field(panel, "victorySlice", victory);
            victory.SetActive(false);
            Field(panel, "cashPile", game).SetActive(false);
            Fill(panel, game);
            return Done(panel);
        }

        static GameObject InvestmentGameRewardScreen() {
            InvestmentGameRewardScreenScript screen = Root<InvestmentGameRewardScreenScript>("InvestmentGameRewardScreen");
            screen.chestPrefab = Load("InvestmentGameChest");
            return Done(screen);
        }

        // ---- HUD panels ----

        static GameObject AchievementPanel() {
            AchievementPanel panel = Panel<AchievementPanel>("AchievementPanel");
            panel.achievementListItemPrefab = Load("AchievementListItem");
            return Done(panel);
        }

        static GameObject AchievementListItem() {
            AchievementListItem item = Root<AchievementListItem>("AchievementListItem");
            item.stars = Many<Image>(Make(item.gameObject, "Stars"), "star", 3);
            return Done(item);
        }

        /// <summary>
        /// The 14 days of the calendar, a cursor on the selected day, and the collect button, which is
        /// the panel's yes button and keeps the panel open.
        /// </summary>
        static GameObject DailyRewardPanel() {
            DailyRewardPanelScript panel = Panel<DailyRewardPanelScript>("DailyRewardPanel");
            panel.pressButtonDestroyPanel = false;
            panel.chestPrefab = Load("DailyRewardChest");
            panel.dailyRewardSlotPrefab = Load("DailyRewardSlot");
            GameObject calendar = Make(panel.gameObject, "Calendar");
            panel.DailyRewardSlots = Many<RectTransform>(calendar, "Day", 14);
            for (int i = 0; i < panel.DailyRewardSlots.Length; i++) {
                panel.DailyRewardSlots[i].localPosition = new Vector3((i % 7 - 3) * 140f, i / 7 * -170f, 0f);
            }
            panel.cursor = Make(calendar, "cursor").AddComponent<DailyRewardCursorScript>();
            panel.cursor.moveTime = 0.2f;
            panel.collectButton = (Button)Add(Make(panel.gameObject, "collectButton"), typeof(Button));
            panel.yesButton = panel.collectButton;
            return Done(panel);
        }

        /// <summary>
        /// A day of the calendar: its reward is a serialized class, so a blank one until the slot's Start
        /// reads the day's; its button selects the day (a listener set in the editor).
        /// </summary>
        static GameObject DailyRewardSlot() {
            DailyRewardSlot slot = Root<DailyRewardSlot>("DailyRewardSlot");
            slot.info = new DailyRewardInfo();
            Field(slot, "rewardSlotPanelButton");
            EditorClickListener.Add(slot.rewardSlotPanelButton, slot, "onButtonClick");
            return Done(slot);
        }

        /// <summary>The three daily deals, the new card and the booster pack, each in its section.</summary>
        static GameObject MarketplacePanel() {
            MarketplacePanelScript panel = Panel<MarketplacePanelScript>("MarketplacePanel");
            Under(panel, Field(panel, "dailyDealsContainer"), "dailyDealsTitle", "card1", "card2", "card3", "dailyDealNextTime");
            Under(panel, Field(panel, "newCardContainer"),
                "newCardTitle", "newCardDescritpion", "newCardTimer", "newCardDiamondIcon", "newCardLockIcon", "newCard");
            Under(panel, Field(panel, "boosterContainer"), "boosterButton", "boosterTitleText", "boosterDescriptionText");
            Done(panel.newCardLockIcon.AddComponent<TechCardLockedScript>());
            return Done(panel);
        }

        static GameObject RateGamePanel() {
            RateGamePanelScript panel = Panel<RateGamePanelScript>("RateGamePanel");
            panel.starButtons = Many<Button>(Make(panel.gameObject, "Stars"), "star", 5);
            return Done(panel);
        }

        /// <summary>The player's country; the box of its world standing is hidden before the first prestige.</summary>
        static GameObject CountryPanel() {
            CountryPanelScript panel = Panel<CountryPanelScript>("CountryPanel");
            Under(panel, Field(panel, "topBox"), "percentileText", "sendMoreArmyText", "dateText");
            return Done(panel);
        }

        /// <summary>The help text, headings and paragraphs, in a scrolling list.</summary>
        static GameObject HelpPanel() {
            HelpPanelScript panel = Panel<HelpPanelScript>("HelpPanel");
            Fill(panel, Field(panel, "scrollRect"), typeof(HelpPanelScript));
            return Done(panel);
        }

        // ---- helpers ----

        static GameObject Load(string name) { return (GameObject)Resources.Load("Prefabs/" + name); }

        static GameObject UI(GameObject parent, string name) {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A child: a UI object under a UI parent, a plain one under a plain parent.</summary>
        static GameObject Make(GameObject parent, string name) {
            if (parent.transform is RectTransform) return UI(parent, name);
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        static T Root<T>(string name) where T : Component { return UI(null, name).AddComponent<T>(); }

        /// <summary>A panel: its script on a UI root, which is the panel's own rectTransform.</summary>
        static T Panel<T>(string name) where T : PanelScript {
            T panel = Root<T>(name);
            panel.rectTransform = (RectTransform)panel.transform;
            return panel;
        }

        /// <summary>A component the code adds or finds; a button or toggle has its picture, as the editor makes one.</summary>
        static Component Add(GameObject go, Type type) {
            Component c = go.AddComponent(type);
            if (c is Selectable && go.GetComponent<Image>() == null) go.AddComponent<Image>();
            if (c is MonoBehaviour mb) Fill(mb, go);
            return c;
        }

        static T[] Many<T>(GameObject parent, string prefix, int count) where T : Component {
            T[] items = new T[count];
            for (int i = 0; i < count; i++) {
                GameObject go = Make(parent, prefix + i);
                items[i] = typeof(Transform).IsAssignableFrom(typeof(T)) ? (T)(Component)go.transform : (T)Add(go, typeof(T));
            }
            return items;
        }

        static GameObject[] Objects(GameObject parent, string prefix, int count, bool active = true) {
            GameObject[] items = new GameObject[count];
            for (int i = 0; i < count; i++) {
                items[i] = Make(parent, prefix + i);
                items[i].SetActive(active);
            }
            return items;
        }

        /// <summary>Blank sprites for the slots the code reads by index (there is no art).</summary>
        static Sprite[] Sprites(string name, int count) {
            Sprite[] sprites = new Sprite[count];
            for (int i = 0; i < count; i++) sprites[i] = new Sprite { name = name + i };
            return sprites;
        }

        /// <summary>A text that shows a string of the strings doc.</summary>
        static Text Label(GameObject go, string stringID) {
            Text text = go.GetComponent<Text>() ?? go.AddComponent<Text>();
            LocalizedText localized = go.AddComponent<LocalizedText>();
            localized.targetText = text;
            localized.stringID = stringID;
            return text;
        }

        /// <summary>Finishes a template: the empty references of every script in it; returns the root.</summary>
        static GameObject Done(GameObject root) {
            foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true)) Fill(script, script.gameObject);
            return root;
        }

        static GameObject Done(Component root) { return Done(root.gameObject); }

        /// <summary>A panel whose title and description are the prefab's own strings.</summary>
        static GameObject Texts(PanelScript panel, string titleKey, string descriptionKey) {
            GameObject root = Done(panel);
            Localized(panel.title, titleKey);
            Localized(panel.description, descriptionKey);
            return root;
        }

        static void Localized(Text text, string key) {
            LocalizedText localized = text.gameObject.AddComponent<LocalizedText>();
            localized.targetText = text;
            localized.stringID = key;
        }

        static void Under(Component script, GameObject parent, params string[] fields) {
            foreach (string field in fields) Field(script, field, parent);
        }

        /// <summary>
        /// Makes each empty reference of the script (those declared by declaringType, if given) a child of
        /// parent named after its field.
        /// </summary>
        static void Fill(MonoBehaviour script, GameObject parent, Type declaringType = null) {
            if (script.GetType().Assembly == typeof(GameObject).Assembly) return;
            foreach (FieldInfo f in ObjectFields(script.GetType())) {
                if (declaringType == null || f.DeclaringType == declaringType) Field(script, f.Name, parent);
            }
        }

        /// <summary>
        /// The object a serialized field of the script refers to; when the field is empty, a new child
        /// named after it holding the field's component. It goes under parent (by default the script's
        /// object, or the button or object whose field name starts its own, as yesButton for yesButtonText).
        /// </summary>
        static GameObject Field(Component script, string name, GameObject parent = null) {
            FieldInfo f = ObjectFields(script.GetType()).First(x => x.Name == name);
            object value = f.GetValue(script);
            if (value != null) return value as GameObject ?? ((Component)value).gameObject;

            FieldInfo owner = ObjectFields(script.GetType())
                .Where(o => o.Name != name && name.StartsWith(o.Name) && (o.FieldType == typeof(Button) || o.FieldType == typeof(GameObject)))
                .OrderByDescending(o => o.Name.Length).FirstOrDefault();
            GameObject under = owner != null ? Field(script, owner.Name, parent) : parent ?? script.gameObject;

            Type type = f.FieldType;
            GameObject go = type == typeof(RectTransform) ? UI(under, name) : Make(under, name);
            if (type == typeof(GameObject)) f.SetValue(script, go);
            else if (typeof(Transform).IsAssignableFrom(type)) f.SetValue(script, go.transform);
            else f.SetValue(script, Add(go, type));
            return go;
        }

        /// <summary>The serialized fields holding an object or a component (of the engine or the game).</summary>
        static IEnumerable<FieldInfo> ObjectFields(Type type) {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    Type ft = f.FieldType;
                    if (ft.IsAbstract || !(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))) continue;
                    yield return f;
                }
            }
        }
    }

    /// <summary>
    /// A listener set in the editor on a button's On Click list: the named method of a script, added to
    /// the copy's button when the copy wakes.
    /// </summary>
    public class EditorClickListener : MonoBehaviour
    {
        public Button button;
        public MonoBehaviour target;
        public string method;

        public static void Add(Button button, MonoBehaviour target, string method) {
            EditorClickListener listener = button.gameObject.AddComponent<EditorClickListener>();
            listener.button = button;
            listener.target = target;
            listener.method = method;
        }

        void Awake() {
            MethodInfo m = target.GetType().GetMethod(method);
            button.onClick.AddListener(() => m.Invoke(target, null));
        }
    }
}
