// The core scene's sound events (SoundManager's music cues) and the menus' texts in the chosen language.
using System.Reflection;
using Alvitec;
using Alvitec.FarLoneSails;
using UnityEngine;
using UnityEngine.UI;
using static FarLoneSails.Host.SceneKit;

namespace FarLoneSails.Host
{
    public static partial class Scenes
    {
        /// <summary>The languages of lang.csv's columns, as the settings row steps through them.</summary>
        static readonly SystemLanguage[] LocLanguages =
        {
            SystemLanguage.English, SystemLanguage.German, SystemLanguage.French, SystemLanguage.Italian,
            SystemLanguage.Spanish, SystemLanguage.Portuguese, SystemLanguage.Russian, SystemLanguage.Polish,
            SystemLanguage.Japanese, SystemLanguage.Korean, SystemLanguage.ChineseSimplified, SystemLanguage.ChineseTraditional
        };

        /// <summary>
        /// Finds its objects by the child names Core gives them and reads panel fields that Menus
        /// sets, so it must run after Menus and before AutoFill.
        /// </summary>
        static partial void SoundAndTexts(GameObject core)
        {
            Transform c = core.transform;
            Set(c.Find("LocalizationManager").GetComponent<LocalizationManager>(), "langMatrix", LocLanguages);
            // Each FmodEvent field of the SoundManager becomes a child event under Music: a field
            // named musicCalm would get event:/Music/Calm.
            FmodParts(c.Find("SoundManager").GetComponent<SoundManager>(), "Music");

            Transform ui = c.Find("UI");
            var intro = ui.Find("Intro").GetComponent<UIScreenIntro>();
            // The CanvasGroup goes on the Text's own object and is what the screen is given, so it
            // controls the text through the group.
            Set(intro, "textPressAnyKey", LocText(LocPart(intro, "panel"), "TextPressAnyKey", "{0}").gameObject.AddComponent<CanvasGroup>());
            var over = ui.Find("GameOver").GetComponent<UIScreenGameOver>();
            Set(over, "textGameOver", LocText(over.transform, "TextGameOver", "{39}").gameObject.AddComponent<CanvasGroup>());
            // Searched in all depths and among inactive objects, because the end screen is not
            // looked up by a fixed child name here.
            var end = ui.GetComponentInChildren<UIScreenEnd>(true);
            // The C# literal "\\n" puts a backslash and an n, two characters, between the two ids
            // in the format.
            Set(end, "endText", LocText(LocPart(end, "panel"), "TextEnd", "{40}\\n{41}").gameObject.AddComponent<CanvasGroup>());
            var pause = ui.Find("Pause").GetComponent<UIScreenPause>();
            Transform pp = LocPart(pause, "panelPause");
            LocText(pp, "Title", "{1}");
            // Each entry is a path below the pause panel and a text id joined by a colon.
            foreach (string label in new[] { "Navigation/Resume:2", "Navigation/Load:3", "Navigation/Settings:4", "Navigation/Controls:5",
                "Navigation/Restart:6", "Navigation/Exit:7", "Navigation/DevSettings:8", "Settings/Volume:11", "Settings/Brightness:12",
                "Settings/Resolution:13", "Settings/Quality:14", "Settings/Fullscreen:15", "Settings/Vsync:16", "Settings/Vibration:17",
                "Settings/Language:18", "Settings/Default:19", "Settings/Back:10" })
            {
                string[] l = label.Split(':');
                // For "Navigation/Resume:2" this finds panelNavigation, then its child Resume, and
                // gives it a Label with format {2}; if the path is not found, Find returns null
                // and Obj creates the Label at the scene root.
                LocText(pp.Find("panel" + l[0]), "Label", "{" + l[1] + "}");
            }
            // The cast needs the field to hold an array; the slot count comes from the settings
            // screen, not from LocLanguages.
            var slots = (CanvasGroup[])Get(ui.GetComponentInChildren<UIScreenSettings>(true), "languageSlots");
            // Slot i gets id 52 + i, so slot 0 shows {52} and slot 11 shows {63}.
            for (int i = 0; i < slots.Length; i++) LocText(slots[i].transform, "Name", "{" + (52 + i) + "}");
        }

        /// <summary>The panel (a GameObject field set in host/Menus.cs) the screen's text goes on.</summary>
        static Transform LocPart(Component owner, string field) => ((GameObject)Get(owner, field)).transform;

        /// <summary>A Text filled by a LocalizationText from its format's {id} fields.</summary>
        static Text LocText(Transform parent, string name, string format)
        {
            GameObject go = Obj(name, parent);
            Text text = Add<Text>(go);
            // The LocalizationText writes into the Text it is given through textField, which is
            // why the Text is added first.
            Add<LocalizationText>(go, "textField", text, "format", format);
            return text;
        }

        /// <summary>
        /// Gives every FmodEvent field of m an event "event:/folder/Name" and every FmodEventParameter field a parameter
        /// of the event field declared before it (or of one event "event:/folder" when none is), named without its prefix.
        /// </summary>
        static void FmodParts(Component m, string folder)
        {
            // Parameters are paired with the latest event field met so far in the order GetFields
            // returns the fields.
            FmodEvent current = null;
            foreach (FieldInfo f in m.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (f.FieldType == typeof(FmodEvent))
                {
                    // The event's child object is named after the field; musicIntro would become
                    // Intro, giving event:/Music/Intro.
                    current = FmodEventAt(m.transform, f.Name, "event:/" + folder + "/" + FmodName(f.Name, "music"));
                    f.SetValue(m, current);
                }
                else if (f.FieldType == typeof(FmodEventParameter))
                {
                    // With no event field met yet, one shared child named Event is made with the
                    // folder itself as its path and reused by the later parameters.
                    if (current == null) current = FmodEventAt(m.transform, "Event", "event:/" + folder);
                    var p = current.gameObject.AddComponent<FmodEventParameter>();
                    // The parameter lives on its event's object; "param" is tried before "par", so
                    // paramSurface gives Surface, not amSurface.
                    f.SetValue(m, Set(p, "source", current, "parameterName", FmodName(f.Name, "param", "par")));
                }
            }
        }

        static FmodEvent FmodEventAt(Transform parent, string name, string path) => Add<FmodEvent>(Obj(name, parent), "eventPath", path);

        static string FmodName(string name, params string[] prefixes)
        {
            foreach (string p in prefixes)
            {
                // The prefix is cut only when an upper-case letter follows it: "parking" keeps its
                // prefix, and a name equal to a prefix, such as music, is not cut.
                if (name.StartsWith(p) && name.Length > p.Length && char.IsUpper(name[p.Length])) return name.Substring(p.Length);
            }
            // Otherwise the whole name is used with its first letter raised, so music becomes
            // Music.
            return char.ToUpperInvariant(name[0]) + name.Substring(1);
        }
    }
}
