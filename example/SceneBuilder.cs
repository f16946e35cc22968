/*
 * Rebuilds the game scene in code. Build lays out a tree of objects, each with a RectTransform,
 * under one root that stays inactive. It uses reflection to put every component into the private
 * field that refers to it. Create, Field and FieldObject make the objects and Set writes the
 * fields, while the per-panel Build methods fill UIManager's panels in turn. Objects that already
 * exist when a field needs them are wired later with Set alone. Find searches the finished tree by
 * these generated names, and that is how ScenePlayer reaches buttons, sliders and toggles.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Galgame.Audio;
using Galgame.Core;
using Galgame.Dialogue;
using Galgame.SaveSystem;
using Galgame.Story;
using Galgame.UI;

namespace Galgame.Example
{
    /// <summary>
    /// Builds in code the scene that the game's serialized fields describe, as a scene load would:
    /// everything under an inactive root, the fields set, then the root activated so that every
    /// Awake runs. Each object is named Class.field after the field that holds it.
    /// </summary>
    public static class SceneBuilder
    {
        public static GameObject Build()
        {
            FrameLoop.Reset();
            GameObject root = new GameObject("Scene");
            // Kept inactive until every field is filled, so no Awake runs against a field that is
            // still null; every child made below is inactive in the hierarchy along with it.
            root.SetActive(false);

            // Managers first, so their Awake has run when the panels' Awake reads their settings.
            GameManager game = Create("GameManager", root).AddComponent<GameManager>();
            // Field names each object after its owner's class and field, so this one is
            // GameManager.storyManager, and it is placed under the root beside GameManager rather
            // than inside it.
            StoryManager story = Field<StoryManager>(game, "storyManager", root);
            DialogueManager dialogue = Field<DialogueManager>(game, "dialogueManager", root);
            Field<SaveManager>(game, "saveManager", root);
            AudioManager audio = Field<AudioManager>(game, "audioManager", root);
            // The four sources become children of the audio manager's own object, for example
            // AudioManager.sfxSource.
            foreach (string source in new[] { "bgmSourceA", "bgmSourceB", "ambienceSource", "sfxSource" })
            {
                Field<AudioSource>(audio, source, audio.gameObject);
            }

            GameObject canvas = Create("Canvas", root);
            canvas.AddComponent<Canvas>();
            UIManager ui = canvas.AddComponent<UIManager>();
            Set(game, "uiManager", ui);

            // The stage: background, portraits and rain, shaken together.
            GameObject stage = Create("TransitionFader.shakeTarget", canvas);
            Field<Image>(dialogue, "backgroundImage", stage);
            BuildPresenter(Field<CharacterPresenter>(dialogue, "characterPresenter", stage));
            RainEffectUI rain = Field<RainEffectUI>(dialogue, "rainEffect", stage);
            Field<RectTransform>(rain, "container", rain.gameObject);

            // The panels go under the canvas in this order, after the stage and before the fader;
            // BuildDialogue and BuildBacklog also set the DialogueManager fields that point at
            // their panels.
            BuildDialogue(Field<DialogueUI>(ui, "dialogueUI", canvas), dialogue);
            ChoiceUI choice = BuildChoices(Field<ChoiceUI>(ui, "choiceUI", canvas));
            BuildMainMenu(Field<MainMenuUI>(ui, "mainMenuUI", canvas));
            BuildBacklog(Field<BacklogUI>(ui, "backlogUI", canvas), dialogue);
            BuildSaveLoad(Field<SaveLoadUI>(ui, "saveLoadUI", canvas));
            BuildSettings(Field<SettingsUI>(ui, "settingsUI", canvas));

            // The fader's overlay lies over everything else.
            TransitionFader fader = Field<TransitionFader>(ui, "transitionFader", canvas);
            CanvasGroup overlay = Field<CanvasGroup>(fader, "overlayGroup", fader.gameObject);
            Field<Image>(fader, "overlayImage", overlay.gameObject);
            // The stage was named TransitionFader.shakeTarget when made, because the fader did not
            // exist yet; the RectTransform that Create gave it becomes the fader's shake target
            // here.
            Set(fader, "shakeTarget", stage.GetComponent<RectTransform>());

            // These references link managers and panels that already exist, so Field cannot make
            // them, and they must be set before the root is activated.
            Set(story, "choiceUI", choice);
            Set(story, "transitionFader", fader);
            Set(dialogue, "transitionFader", fader);

            root.SetActive(true);
            return root;
        }

        private static void BuildPresenter(CharacterPresenter presenter)
        {
            string[] slots = { "leftSlot", "centerSlot", "rightSlot" };
            for (int i = 0; i < slots.Length; i++)
            {
                // Containers are spread along x by (i - 1) * 480: leftSlot at -480, centerSlot at
                // 0, rightSlot at 480. Each slot's image is a child of its container.
                RectTransform container = Create($"CharacterPresenter.{slots[i]}.Container", presenter.gameObject).GetComponent<RectTransform>();
                container.anchoredPosition = new Vector2((i - 1) * 480f, 0f);
                var slot = new CharacterPresenter.CharacterSlot
                {
                    Container = container,
                    ImageComponent = Create($"CharacterPresenter.{slots[i]}.ImageComponent", container.gameObject).AddComponent<Image>()
                };
                Set(presenter, slots[i], slot);
            }
        }

        private static void BuildDialogue(DialogueUI view, DialogueManager dialogue)
        {
            // The box holds the speaker box, the text, the indicator and all seven buttons, so
            // DialogueManager.ToggleHideUI, which deactivates this box, hides all of them, the
            // hide button included.
            GameObject box = Create("DialogueManager.dialogueBox", view.gameObject);
            Set(dialogue, "dialogueUI", view);
            Set(dialogue, "dialogueBox", box);

            GameObject speakerBox = FieldObject(view, "speakerBox", box);
            Field<TextMeshProUGUI>(view, "speakerNameText", speakerBox);
            Field<TextMeshProUGUI>(view, "dialogueText", box);
            FieldObject(view, "nextIndicator", box);
            foreach (string button in new[] { "autoButton", "skipButton", "logButton", "saveButton", "loadButton", "settingsButton", "hideButton" })
            {
                Field<Button>(view, button, box);
            }
            // Each highlight becomes a child of its button, found by the name Field gave that
            // button, so this must come after the loop that makes the buttons.
            Field<Image>(view, "autoButtonHighlight", Find(box, "DialogueUI.autoButton"));
            Field<Image>(view, "skipButtonHighlight", Find(box, "DialogueUI.skipButton"));
        }

        private static ChoiceUI BuildChoices(ChoiceUI choice)
        {
            GameObject container = FieldObject(choice, "choiceContainer", choice.gameObject);
            var buttons = new Button[3];
            var texts = new TextMeshProUGUI[3];
            for (int i = 0; i < buttons.Length; i++)
            {
                // Each button is named with its array index, such as ChoiceUI.choiceButtons[1],
                // and holds its text as a child; the arrays are written into the fields only after
                // all three exist.
                buttons[i] = Create($"ChoiceUI.choiceButtons[{i}]", container).AddComponent<Button>();
                texts[i] = Create($"ChoiceUI.choiceTexts[{i}]", buttons[i].gameObject).AddComponent<TextMeshProUGUI>();
            }
            Set(choice, "choiceButtons", buttons);
            Set(choice, "choiceTexts", texts);
            return choice;
        }

        private static void BuildMainMenu(MainMenuUI menu)
        {
            GameObject menuRoot = FieldObject(menu, "menuRoot", menu.gameObject);
            foreach (string button in new[] { "startButton", "continueButton", "loadButton", "settingsButton", "quitButton" })
            {
                Field<Button>(menu, button, menuRoot);
            }
        }

        private static void BuildBacklog(BacklogUI backlog, DialogueManager dialogue)
        {
            // Wired first so DialogueManager.OpenBacklog has a panel to open; the log text sits
            // inside the scroll rect's object.
            Set(dialogue, "backlogUI", backlog);
            GameObject panel = FieldObject(backlog, "panelRoot", backlog.gameObject);
            ScrollRect scroll = Field<ScrollRect>(backlog, "scrollRect", panel);
            Field<TextMeshProUGUI>(backlog, "logContentText", scroll.gameObject);
            Field<Button>(backlog, "closeButton", panel);
        }

        private static void BuildSaveLoad(SaveLoadUI saveLoad)
        {
            GameObject modal = FieldObject(saveLoad, "modalRoot", saveLoad.gameObject);
            Field<TextMeshProUGUI>(saveLoad, "modalTitleText", modal);
            foreach (string button in new[] { "closeButton", "saveTabButton", "loadTabButton" })
            {
                Field<Button>(saveLoad, button, modal);
            }

            // The array position is the slot index: autoSaveSlot gets 0, matching SaveManager's
            // autosave slot, and slot1 to slot3 get 1 to 3, the files save_slot1.json to
            // save_slot3.json.
            string[] slots = { "autoSaveSlot", "slot1", "slot2", "slot3" };
            for (int i = 0; i < slots.Length; i++)
            {
                Button button = Create($"SaveLoadUI.{slots[i]}.SlotButton", modal).AddComponent<Button>();
                var slot = new SaveLoadUI.SlotItemUI
                {
                    SlotIndex = i,
                    SlotButton = button,
                    SlotTitleText = Create($"SaveLoadUI.{slots[i]}.SlotTitleText", button.gameObject).AddComponent<TextMeshProUGUI>(),
                    TimestampText = Create($"SaveLoadUI.{slots[i]}.TimestampText", button.gameObject).AddComponent<TextMeshProUGUI>(),
                    PreviewText = Create($"SaveLoadUI.{slots[i]}.PreviewText", button.gameObject).AddComponent<TextMeshProUGUI>()
                };
                Set(saveLoad, slots[i], slot);
            }
        }

        private static void BuildSettings(SettingsUI settings)
        {
            GameObject modal = FieldObject(settings, "modalRoot", settings.gameObject);
            Field<Button>(settings, "closeButton", modal);
            foreach (string slider in new[] { "masterVolumeSlider", "bgmVolumeSlider", "sfxVolumeSlider" })
            {
                Field<Slider>(settings, slider, modal);
            }

            // These ranges take in DialogueManager's defaults: 0.035 seconds per character lies
            // within 0.01 to 0.1, and an auto delay of 1.8 seconds within 0.5 to 5. The volume
            // sliders keep the slider's own range.
            Slider textSpeed = Field<Slider>(settings, "textSpeedSlider", modal);
            textSpeed.minValue = 0.01f;
            textSpeed.maxValue = 0.1f;
            Slider autoDelay = Field<Slider>(settings, "autoDelaySlider", modal);
            autoDelay.minValue = 0.5f;
            autoDelay.maxValue = 5f;
            Field<Toggle>(settings, "fullscreenToggle", modal);
        }

        /// <summary>
        /// A new object under the parent, with a RectTransform as every object here has.
        /// </summary>
        private static GameObject Create(string name, GameObject parent)
        {
            GameObject go = new GameObject(name);
            // Passing false keeps the new object's local position, rotation and scale at their
            // defaults instead of adjusting them to hold a world position.
            go.transform.SetParent(parent.transform, false);
            go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>
        /// A new object named owner's class.field holding a T, set into that field.
        /// </summary>
        private static T Field<T>(Component owner, string field, GameObject parent) where T : Component, new()
        {
            T value = Create($"{owner.GetType().Name}.{field}", parent).AddComponent<T>();
            Set(owner, field, value);
            return value;
        }

        private static GameObject FieldObject(Component owner, string field, GameObject parent)
        {
            GameObject value = Create($"{owner.GetType().Name}.{field}", parent);
            Set(owner, field, value);
            return value;
        }

        private static void Set(object target, string field, object value)
        {
            // Looks the field up on the target's runtime type, public or not. A misspelt name
            // makes GetField return null and this line throw, and a value of the wrong type makes
            // SetValue throw.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// The first object of that name at or below the given one, active or not.
        /// </summary>
        public static GameObject Find(GameObject from, string name)
        {
            // Searches depth first, a parent before its children and the children in order, so of
            // two objects with the same name the earlier one in the tree wins; returns null when
            // nothing matches.
            if (from.name == name) return from;
            for (int i = 0; i < from.transform.childCount; i++)
            {
                GameObject found = Find(from.transform.GetChild(i).gameObject, name);
                if (found != null) return found;
            }
            return null;
        }
    }
}
