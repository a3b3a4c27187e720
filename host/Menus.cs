// The menus: pause (load, settings, controls, dev settings, new game, quit), automatic settings, UX help, end and credits.
using System;
using System.IO;
using System.Linq;
using Alvitec.FarLoneSails;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static FarLoneSails.Host.SceneKit;
using Button = UnityEngine.UI.Button;

namespace FarLoneSails.Host
{
    /// <summary>A menu row: tells its screen when it is (de)selected, gives its value to the status line, handles cancel.</summary>
    public sealed class MenuRow : MonoBehaviour, ISelectHandler, IDeselectHandler, ICancelHandler
    {
        /// <summary>
        /// Row sets this from its select argument; the keyboard layout row gets its handler
        /// afterwards, because its screen is created after the row. It is called with true on
        /// select and false on deselect.
        /// </summary>
        public Action<bool> onSelect;
        /// <summary>
        /// MenuStatus reads this only for the selected row; when it is null the row shows just its
        /// name.
        /// </summary>
        public Func<string> value;
        /// <summary>
        /// Menus gives this only to the navigation panel's rows, where cancel resumes the game; on
        /// other rows it stays null and cancel does nothing here.
        /// </summary>
        public Action onCancel;
        /// <summary>
        /// The event system calls these on the row's own object; the null-conditional calls skip
        /// handlers that were never set.
        /// </summary>
        public void OnSelect(BaseEventData e) => onSelect?.Invoke(true);
        public void OnDeselect(BaseEventData e) => onSelect?.Invoke(false);
        public void OnCancel(BaseEventData e) => onCancel?.Invoke();
    }

    /// <summary>Closes the end screens when the game scene is loaded again (restart).</summary>
    public sealed class MenuWorldStart : MonoBehaviour
    {
        /// <summary>
        /// Menus fills this with the credits panel and the end panel.
        /// </summary>
        public GameObject[] hideOnLoad;
        /// <summary>
        /// Handle of the watched scene from its last load. A different handle means the scene was
        /// loaded again, so the panels are hidden once per load.
        /// </summary>
        int handle;

        /// <summary>
        /// Polls every frame the scene at build index 2, taken here as the game scene.
        /// </summary>
        void Update()
        {
            var world = UnityEngine.SceneManagement.SceneManager.GetSceneByBuildIndex(2);
            // Nothing happens while that scene is unloaded or still the same load as before.
            if (!world.isLoaded || world.handle == handle) return;
            handle = world.handle;
            foreach (GameObject go in hideOnLoad) go.SetActive(false);
        }
    }

    public static partial class Scenes
    {
        /// <summary>
        /// Name and panel pairs, empty until Menus fills them. Their order is the order in which
        /// MenuStatus lists open screens.
        /// </summary>
        static (string name, GameObject go)[] shown = new (string, GameObject)[0];
        /// <summary>
        /// Set by Menus. MenuStatus appends its sprite's name while the help panel is shown.
        /// </summary>
        static Image helpImage;

        /// <summary>The open screen (the help with its sprite) and the selected row with its value, for the status line.</summary>
        public static string MenuStatus()
        {
            // Builds a status string, for example " | settings [Quality: Medium]" when the
            // settings panel is open with the Quality row selected.
            var s = new System.Text.StringBuilder();
            // activeInHierarchy also needs the panel's parents to be active, so a pause panel
            // counts only while panelPause is shown too.
            foreach (var (name, go) in shown) if (go != null && go.activeInHierarchy) s.Append(" | " + name + (name == "help" ? " " + helpImage.sprite.name : ""));
            // Without an event system or a selection, no row part is added.
            GameObject sel = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            MenuRow row = sel != null ? sel.GetComponent<MenuRow>() : null;
            if (row != null) s.Append(" [" + sel.name + (row.value != null ? ": " + row.value() : "") + "]");
            return s.ToString();
        }

        /// <summary>
        /// Panels start inactive; the screens and the open action switch them on.
        /// </summary>
        static GameObject Panel(string name, Transform parent)
        {
            GameObject go = Obj(name, parent);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Every row gets a MenuRow. The click handler is attached only when the row is a Button;
        /// for other selectables it is ignored.
        /// </summary>
        static T Row<T>(string name, Transform parent, Action click = null, Func<string> value = null, Action<bool> select = null) where T : Selectable
        {
            T s = Obj(name, parent).AddComponent<T>();
            if (click != null && s is Button b) b.onClick.AddListener(() => click());
            MenuRow row = s.gameObject.AddComponent<MenuRow>();
            (row.value, row.onSelect) = (value, select);
            return s;
        }

        /// <summary>Rows one under the other with vertical navigation (hidden rows are skipped).</summary>
        static void Chain(params Selectable[] rows)
        {
            // Row i goes to local y -i, so Chain(a, b, c) places them at 0, -1 and -2. Vertical
            // automatic navigation then finds neighbours by these positions.
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i].transform.localPosition = new Vector3(0, -i, 0);
                rows[i].navigation = new Navigation { mode = Navigation.Mode.Vertical };
            }
        }

        /// <summary>Value slots (inactive, not chosen) of a settings row; the screen shows the chosen one with alpha 1.</summary>
        static CanvasGroup[] Slots(Transform row, params string[] names)
        {
            // Each name becomes an inactive child whose Text is the name itself. That text is what
            // Chosen reports later.
            return names.Select(n =>
            {
                GameObject go = Obj(n, row);
                go.AddComponent<Text>().text = n;
                go.SetActive(false);
                CanvasGroup g = go.AddComponent<CanvasGroup>();
                g.alpha = 0.25f;
                return g;
            }).ToArray();
        }

        /// <summary>
        /// Reads the slots array by field name on every call, so it sees whatever array the screen
        /// holds at that time.
        /// </summary>
        static Func<string> Chosen(Component screen, string slots) => () =>
        {
            // Takes the first slot that is active itself with alpha exactly 1. With Low, Medium
            // and High where only Medium is shown at alpha 1, it returns "Medium"; with none it
            // returns "-".
            CanvasGroup g = ((CanvasGroup[])Get(screen, slots)).FirstOrDefault(c => c != null && c.alpha == 1f && c.gameObject.activeSelf);
            return g != null ? g.GetComponent<Text>().text : "-";
        };

        /// <summary>
        /// Builds the pause menu's panels under one inactive panelPause and hands them and their
        /// rows to the existing screens through named fields. It then wires the automatic settings,
        /// help overlay, intro, credits, end and game over screens.
        /// </summary>
        static partial void Menus(GameObject ui)
        {
            var pause = ui.transform.Find("Pause").GetComponent<UIScreenPause>();
            GameObject panelPause = Panel("panelPause", pause.transform);
            Transform pp = panelPause.transform;
            GameObject nav = Panel("panelNavigation", pp), load = Panel("panelLoad", pp), settings = Panel("panelSettings", pp),
                dev = Panel("panelDevSettings", pp), controls = Panel("panelControls", pp), newGame = Panel("panelNewGame", pp), quit = Panel("panelQuit", pp);
            // The selection when a panel was opened. back reselects it, so closing a panel returns
            // to the button that opened it.
            GameObject last = null;
            Action back = () => { pause.HideAllPanels(); pause.ShowNavigationPanel(true); pause.SelectObject(last); };
            // Makes a click action for a panel. first runs at click time; when it returns null, as
            // for Controls, nothing is selected.
            Func<GameObject, Func<Selectable>, Action> open = (panel, first) => () =>
            {
                // Recorded before the panels are hidden, while the opening button is still the
                // selection.
                last = EventSystem.current.currentSelectedGameObject;
                pause.SetLastActiveNavButton(last);
                pause.HideAllPanels();
                panel.SetActive(true);
                Selectable f = first();
                if (f != null) pause.SelectObject(f.gameObject);
            };

            // Load: the save slots of UISaveGame
            Text date = Obj("date", load.transform).AddComponent<Text>();
            // Three inactive save slots. A default Navigation has mode None, so the slots are
            // never reached by navigation.
            var slots = Enumerable.Range(0, 3).Select(i =>
            {
                GameObject go = Panel("slot" + i, load.transform);
                go.AddComponent<Selectable>().navigation = default;
                return Add<UISaveGameSlot>(go);
            }).ToArray();
            var saveGame = Add<UISaveGame>(load, "dateField", date, "slots", slots);
            // Click loads, the status shows the date field's text, and selecting or deselecting
            // the row calls SelectionScreenSelected with true or false.
            var loadSlot = Row<Button>("Slot", load.transform, saveGame.Load, () => date.text, saveGame.SelectionScreenSelected);
            Chain(loadSlot, Row<Button>("Back", load.transform, back));

            // Controls: layout per controller, the French keyboard layout row
            var layout = Row<Selectable>("Layout", controls.transform);
            var controlsBack = Row<Button>("Back", controls.transform, back);
            Chain(layout, controlsBack);
            var screenControls = Add<UIScreenControls>(controls, "keyboardLayoutPanel", layout, "backButton", controlsBack.gameObject.AddComponent<CanvasGroup>(),
                "keyboardLayoutSlots", Slots(layout.transform, "AZERTY", "QWERTY"));
            layout.GetComponent<MenuRow>().onSelect = screenControls.SelectKeyboardLayoutField;
            layout.GetComponent<MenuRow>().value = Chosen(screenControls, "keyboardLayoutSlots");

            // Settings: one row each, changed with left/right
            var st = settings.AddComponent<UIScreenSettings>();
            Transform t = settings.transform;
            Text volumeValue = Obj("volumeValue", t).AddComponent<Text>(), brightnessValue = Obj("brightnessValue", t).AddComponent<Text>();
            // The status shows the value text fields, not the sliders' numbers.
            var volume = Row<Slider>("Volume", t, value: () => volumeValue.text);
            var brightness = Row<Slider>("Brightness", t, value: () => brightnessValue.text);
            volume.onValueChanged.AddListener(st.SetVolume);
            brightness.onValueChanged.AddListener(st.SetBrightness);
            // The slot field's name comes from the lowercased row name: "Quality" gives
            // "qualitySlots" and "Vsync" gives "vsyncSlots". Chosen is created before SetField,
            // which works because it reads the field only when called.
            Selectable Field(string n, Action<bool> select, params string[] values)
            {
                var r = Row<Selectable>(n, t, null, Chosen(st, n.ToLower() + "Slots"), select);
                SetField(st, n.ToLower() + "Slots", Slots(r.transform, values));
                return r;
            }
            var quality = Field("Quality", st.SelectQualityField, "Low", "Medium", "High");
            Selectable fullscreen = Field("Fullscreen", st.SelectFullscreenField, "On", "Off"), vibration = Field("Vibration", st.SelectVibrationField, "On", "Off");
            var language = Field("Language", st.SelectLanguageField, "English", "German", "French", "Italian", "Spanish", "Portuguese",
                "Russian", "Polish", "Japanese", "Korean", "ChineseSimplified", "ChineseTraditional");
            Chain(volume, brightness, Field("Resolution", st.SelectResolutionField, "r0", "r1", "r2", "r3"), quality, fullscreen,
                Field("Vsync", st.SelectVsyncField, "Off", "60 FPS", "30 FPS"), vibration, language, Row<Button>("Default", t, st.ResetToDefault), Row<Button>("Back", t, back));
            Set(st, "volumeValue", volumeValue, "volumeSlider", volume, "brightnessValue", brightnessValue, "brightnessSlider", brightness,
                "fullscreenPanel", fullscreen, "vibrationPanel", vibration, "languagePanel", language, "screenControls", screenControls);

            // Dev settings
            t = dev.transform;
            var ds = dev.AddComponent<UIScreenDevSettings>();
            Toggle Check(string name, UnityAction<bool> set)
            {
                Toggle tg = Row<Toggle>(name, t);
                // Shows the toggle's current state as On or Off.
                tg.GetComponent<MenuRow>().value = () => tg.isOn ? "On" : "Off";
                tg.onValueChanged.AddListener(set);
                return tg;
            }
            Dropdown List(string name, UnityAction<int> set, params string[] options)
            {
                Dropdown d = Row<Dropdown>(name, t);
                d.AddOptions(options.ToList());
                // Shows the text of the option selected in the dropdown.
                d.GetComponent<MenuRow>().value = () => d.options[d.value].text;
                d.onValueChanged.AddListener(set);
                return d;
            }
            Toggle restart = Check("AutomaticRestart", ds.SetAutomaticRestart), music = Check("Music", ds.SetMusicOn),
                icon = Check("SaveIcon", ds.SetShowSaveGameIcon), debugger = Check("Debugger", ds.SetDebuggerOn);
            Dropdown frameRate = List("FrameRate", ds.SetFramerate, "Off", "30", "60"), fixedDelta = List("FixedDeltaTime", ds.SetFixedDeltaTime, "1/60", "1/50", "1/30");
            // DemoMode's value reads the demo config whenever the status is built.
            Chain(restart, music, icon, debugger, frameRate, fixedDelta, Row<Button>("DemoMode", t, pause.ToggleDemoMode, () => API.Settings.GetDemoConfig().GetEnabled() ? "On" : "Off"),
                Row<Button>("Sync", t, ds.SyncFromWeb), Row<Button>("DeleteSavePoints", t, ds.DeleteAllSavePoints), Row<Button>("Back", t, back));
            // A file URI under persistentDataPath pointing at sync/SavePoints.zip, passed to the
            // dev screen together with its fields.
            Set(ds, "webSavePoints", new Uri(Path.Combine(Application.persistentDataPath, "sync", "SavePoints.zip")).AbsoluteUri,
                "fieldMusicOn", music, "fieldSaveGameIconOn", icon, "fieldDebuggerOn", debugger, "fieldAutomaticRestart", restart,
                "fieldFrameRate", frameRate, "fieldFixedDeltaTime", fixedDelta, "uiSaveGame", saveGame);

            // New game and quit confirmations
            Selectable newYes = Row<Button>("Yes", newGame.transform, pause.Restart), quitYes = Row<Button>("Yes", quit.transform, pause.Exit);
            // Each confirmation puts Yes first, so it is the row the open action selects.
            Chain(newYes, Row<Button>("No", newGame.transform, back));
            Chain(quitYes, Row<Button>("No", quit.transform, back));

            // Navigation: Resume, Load, Settings, Controls, Restart, Exit (dev settings under Exit, shown by LShift+RShift)
            t = nav.transform;
            Text lastSave = Obj("lastSave", t).AddComponent<Text>(), lastSaveQuit = Obj("lastSave", quit.transform).AddComponent<Text>();
            // Each button opens its panel and selects that panel's first row. Load's status value
            // is the last save text.
            Button resume = Row<Button>("Resume", t, pause.Resume), loadButton = Row<Button>("Load", t, open(load, () => loadSlot), () => lastSave.text),
                settingsButton = Row<Button>("Settings", t, open(settings, () => volume)), controlsButton = Row<Button>("Controls", t, open(controls, () => null)),
                restartButton = Row<Button>("Restart", t, open(newGame, () => newYes)), exit = Row<Button>("Exit", t, open(quit, () => quitYes)),
                devButton = Row<Button>("DevSettings", t, open(dev, () => restart));
            devButton.gameObject.SetActive(false);
            Chain(resume, loadButton, settingsButton, controlsButton, restartButton, exit, devButton);
            // The true argument includes inactive rows, so the hidden dev settings button also
            // resumes on cancel.
            foreach (MenuRow r in nav.GetComponentsInChildren<MenuRow>(true)) r.onCancel = pause.Resume;
            Set(pause, "panelPause", panelPause, "panelNavigation", nav, "panelLoad", load, "panelSettings", settings,
                "panelDevSettings", dev, "panelControls", controls, "panelNewGame", newGame, "panelQuit", quit,
                "buttonResume", resume, "buttonLoad", loadButton, "buttonSettings", settingsButton, "buttonDevSettings", devButton,
                "lastSaveGameText", lastSave, "lastSaveGameQuitText", lastSaveQuit);

            // Automatic settings measure with an FPS counter (switched on while sampling)
            Transform auto = ui.transform.Find("AutomaticSettings");
            FPSCounter fps = Obj("fpsCounter", auto).AddComponent<FPSCounter>();
            // Disabled here; it is switched on only while sampling.
            fps.enabled = false;
            Set(auto.GetComponent<UIAutomaticSettings>(), "fpsCounter", fps);

            // UX: the help overlay's panel with its image (a sprite per help and platform) and the saving image while saving
            UIScreenUX ux = ui.transform.Find("UX").GetComponent<UIScreenUX>();
            GameObject uxPanel = Panel("panel", ux.transform), saving = Panel("saving", ux.transform);
            helpImage = Obj("controlImage", uxPanel.transform).AddComponent<Image>();
            Set(ux, "panel", uxPanel, "controlImage", helpImage);
            // Three platforms times five helps gives fifteen fields, each platform getting the
            // same sprite per help.
            foreach (string platform in new[] { "spritesKeyboard", "spritesXbox", "spritesPlaystation" })
                foreach (string h in new[] { "walk", "jump", "interact", "zoomIn", "zoomOut" }) SetField(ux, platform + "." + h, WeatherSprite(h));
            // The saving image is shown from the save start event until the save end event.
            On(ux, "onSaveStart", () => saving.SetActive(true));
            On(ux, "onSaveEnd", () => saving.SetActive(false));

            // Intro (the world's start trigger calls it), then the walk help; credits' sub-screens, then the end fade and restart
            UIControl help = Add<UIControl>(Obj("Control", ui.transform));
            UIScreenIntro intro = ui.transform.Find("Intro").GetComponent<UIScreenIntro>();
            GameObject introPanel = Panel("panel", intro.transform);
            Set(intro, "panel", introPanel);
            // Once the intro fades out, the walk help is shown.
            intro.AddOnFadeOutListener(() => help.ShowHelpWalk(true));
            UIScreenEnd end = Add<UIScreenEnd>(Obj("End", ui.transform), "panel", Panel("panel", ui.transform.Find("End")));
            UIScreenHandler credits = ui.transform.Find("Credits").GetComponent<UIScreenHandler>();
            GameObject creditsPanel = Panel("panel", credits.transform);
            // Two sub-screens, each lasting 1 + 3 + 1 = 5 seconds.
            Set(credits, "panel", creditsPanel, "subScreens", new[] { "Thanks", "Credits" }.Select(s =>
                Add<UIScreenElement>(Panel(s, creditsPanel.transform), "timeFadeIn", 1f, "timeShow", 3f, "timeFadeOut", 1f)).ToArray());
            // When the credits end, the end screen starts.
            On(credits, "onScreenEnd", end.End);
            GameObject endPanel = (GameObject)Get(end, "panel");
            // On a reload of the game scene, the credits and end panels are hidden again.
            Add<MenuWorldStart>(help.gameObject, "hideOnLoad", new[] { creditsPanel, endPanel });

            Transform over = ui.transform.Find("GameOver");
            GameObject overPanel = Panel("panel", over);
            Set(over.GetComponent<UIScreenGameOver>(), "panel", overPanel);
            // MenuStatus lists open screens in this order.
            shown = new[] { ("intro", introPanel), ("help", uxPanel), ("saving", saving), ("credits", creditsPanel), ("end", endPanel),
                ("navigation", nav), ("load", load), ("settings", settings), ("controls", controls), ("dev settings", dev),
                ("new game", newGame), ("quit", quit), ("game over", overPanel) };
        }
    }
}
