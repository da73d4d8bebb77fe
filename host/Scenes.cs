// The scene and prefab builders: what the Unity scenes and prefabs hold, built in code.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Scenes
    {
        public static void Register() {
            Engine.RegisterScene("LoadingScene", () => { new GameObject("LoadingScene").AddComponent<LoadingScene>(); });
            Engine.RegisterScene("PlayScene", BuildPlayScene);
        }

        /// <summary>The singletons, first of all GameController, whose Start loads the saves before any other Start.</summary>
        static Type[] SingletonTypes() {
            return typeof(GameController).Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && IsSingleton(t) && t != typeof(HUD))
                .OrderBy(t => t == typeof(GameController) ? 0 : 1).ThenBy(t => t.Name).ToArray();
        }

        static bool IsSingleton(Type t) {
            for (Type b = t.BaseType; b != null; b = b.BaseType) {
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Singleton<>)) return true;
            }
            return false;
        }

        static void BuildPlayScene() {
            GameObject root = new GameObject("InstanceController");
            root.AddComponent<InstanceController>();
            foreach (Type type in SingletonTypes()) Child(root, type.Name).AddComponent(type);

            AudioController audio = Child(root, "AudioController").AddComponent<AudioController>();
            audio.masterMixer = Mixer("Master");
            audio.ambientMixer = Mixer("Ambient");
            audio.soundMixer = Mixer("Sound");
            audio.playerMixer = Mixer("Player");
            audio.weaponMixer = Mixer("Weapon");
            audio.uiMixer = Mixer("UI");
            new GameObject("EventSystem").AddComponent<EventSystem>();

            GameObject hud = UI(root, "HUD");
            ((RectTransform)hud.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            hud.AddComponent<HUD>();
            GameObject menuBar = UI(hud, "MenuBar");
            Label(UI(menuBar, "PerksButton"), "Label", "PERKS");
            BuildLanguagePanel(hud);
        }

        /// <summary>The language choice: a panel with a button per language.</summary>
        static void BuildLanguagePanel(GameObject hud) {
            GameObject panel = UI(hud, "LanguagePanel");
            panel.AddComponent<PanelScript>();
            GameObject buttons = UI(panel, "Buttons");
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

        public static GameObject Child(GameObject parent, string name) {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        public static GameObject UI(GameObject parent, string name) {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A text that shows a string of the strings doc.</summary>
        public static Text Label(GameObject parent, string name, string stringID) {
            GameObject go = UI(parent, name);
            Text text = go.AddComponent<Text>();
            LocalizedText localized = go.AddComponent<LocalizedText>();
            localized.targetText = text;
            localized.stringID = stringID;
            return text;
        }
    }
}
