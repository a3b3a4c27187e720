// The start: does Unity's part as host of the game's scripts (scenes, frame loop, input device).
using System;
using System.Globalization;
using System.Linq;
using Alvitec.FarLoneSails;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FarLoneSails.Host
{
    public static class Program
    {
        /// <summary>
        /// Loads build index 0 only after the scenes are registered, then runs one command per
        /// input line until input ends or the game asks to quit, printing a status line after each
        /// command. It returns 0 in every case.
        /// </summary>
        public static int Main(string[] args)
        {
            // Registration has to come first so that LoadScene(0) finds the build method for index
            // 0.
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("host: scene " + scene.buildIndex + " " + scene.name + " loaded");
            UnityEngine.SceneManagement.SceneManager.sceneUnloaded += scene => Console.WriteLine("host: scene " + scene.buildIndex + " " + scene.name + " unloaded");
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            string line;
            // The quit flag is checked before each read, so a quit raised during a command ends
            // the loop without reading another line.
            while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // Blank lines and lines whose first non-space character is # run no frames and
                // print no status.
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                Run(line);
                Console.WriteLine(Status());
            }
            return 0;
        }

        /// <summary>Holds one control ("&lt;control&gt; [frames]") on the stand-in device for that many frames.</summary>
        public static void Run(string line)
        {
            // Main has already skipped blank lines, so parts always has at least one entry here.
            string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // "right 30" gives frames 30, and a bare "jump" gives 1. A count that is not an
            // integer makes int.Parse throw.
            int frames = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 1;
            // A count of 0 or less runs no frame, but the control is still released afterwards.
            for (int i = 0; i < frames && !EngineLoop.QuitRequested; i++)
            {
                // The control is set again before every frame, so the game reads it as held for
                // the whole command.
                Hold(parts[0], true);
                EngineLoop.RunFrame();
            }
            // Releasing the control here means the next command starts with nothing held.
            Hold(parts[0], false);
        }

        static void Hold(string controls, bool down)
        {
            // "left+jump" holds both controls in the same frames.
            foreach (string c in controls.Split('+')) HoldOne(c, down);
        }

        static void HoldOne(string control, bool down)
        {
            InputDevice d = InputManager.StandInDevice;
            float v = down ? 1f : 0f;
            // JoystickButton0 is pressed for every control name except "none", including unknown
            // and key: names.
            Input.SetKeyStandIn(KeyCode.JoystickButton0, down && control != "none");
            switch (control)
            {
                // The stick axis takes -1 and the D-pad button takes 1. On release both go back to
                // 0.
                case "left": d.LeftStickX.SetStandIn(-v); d.DPadLeft.SetStandIn(v); Navigate(down, MoveDirection.Left); break;
                case "right": d.LeftStickX.SetStandIn(v); d.DPadRight.SetStandIn(v); Navigate(down, MoveDirection.Right); break;
                case "up": d.LeftStickY.SetStandIn(v); d.DPadUp.SetStandIn(v); Navigate(down, MoveDirection.Up); break;
                case "down": d.LeftStickY.SetStandIn(-v); d.DPadDown.SetStandIn(v); Navigate(down, MoveDirection.Down); break;
                case "jump": d.Action1.SetStandIn(v); break;
                case "take": d.Action3.SetStandIn(v); break;
                case "pause": d.Command.SetStandIn(v); break;
                // The UI cancel is sent only on the press, not on each release.
                case "cancel": d.Action2.SetStandIn(v); if (down && EventSystem.current != null) EventSystem.current.CancelStandIn(); break;
                case "zoomin": d.RightBumper.SetStandIn(v); break;
                case "zoomout": d.LeftBumper.SetStandIn(v); break;
                // This presses the same button as jump and also submits the selected UI element.
                case "submit": d.Action1.SetStandIn(v); if (down && EventSystem.current != null) EventSystem.current.SubmitStandIn(); break;
                case "none": break;
                default:
                    // "key:Space" parses to KeyCode.Space. A name that fails to parse only prints
                    // a message.
                    if (control.StartsWith("key:") && Enum.TryParse(control.Substring(4), out KeyCode key)) Input.SetKeyStandIn(key, down);
                    else Console.WriteLine("host: unknown control " + control);
                    break;
            }
        }

        static void Navigate(bool down, MoveDirection dir)
        {
            // Directions move the UI selection only while the pause screen is up, so walking never
            // changes the menu focus.
            if (down && EventSystem.current != null && API.UIManager != null && API.UIManager.GetPauseScreen().IsPaused())
            {
                EventSystem.current.MoveStandIn(dir);
            }
        }

        /// <summary>One line read from the game through API.</summary>
        public static string Status()
        {
            // Each section is appended only when its API object exists, and each starts with " |
            // ".
            var s = new System.Text.StringBuilder("frame " + Time.frameCount);
            if (API.UIManager != null)
            {
                s.Append(API.UIManager.GetPauseScreen().IsPaused() ? " | paused" : "");
                s.Append(Scenes.MenuStatus());
            }
            Character c = API.Character;
            if (c != null)
            {
                Vector3 p = c.transform.position;
                Item held = c.GetHoldingItem();
                // The invariant culture keeps '.' as the decimal mark, so a position of (3.456,
                // 1.2) prints as "3.46,1.20".
                s.AppendFormat(CultureInfo.InvariantCulture, " | character {0:F2},{1:F2} {2}{3}", p.x, p.y,
                    c.GetComponent<Alvitec.SideScrollerCharacterController.CharacterMotor>().GetState(), held != null ? " holding " + held.name : "");
            }
            Vehicle v = API.Vehicle;
            // The whole vehicle section, modules included, is skipped when the motor module is
            // missing.
            if (v != null && v.modules.motor != null)
            {
                VehicleMotor m = v.modules.motor;
                s.AppendFormat(CultureInfo.InvariantCulture, " | vehicle {0:F2} speed {1:F2} energy {2:F1} steam {3:F1}",
                    v.GetFront().transform.position.x, m.GetSpeed(), m.GetEnergy().GetValue(), m.GetSteam().GetValue());
                if (v.modules.sail != null) s.Append(" sail " + SceneKit.Get(v.modules.sail, "state"));
                s.Append(" | modules");
                // Null controls are skipped. Each remaining module prints as name:health/fire,
                // rounded to whole numbers.
                foreach (VehicleModule mod in v.GetAllControls().Where(x => x != null))
                {
                    s.AppendFormat(CultureInfo.InvariantCulture, " {0}:{1:F0}/{2:F0}", mod.name, mod.GetHealth().GetValue(), mod.GetFire().GetValue());
                }
                s.Append(Scenes.ConstructionStatus());
            }
            if (API.WeatherSystem != null)
            {
                Weather w = API.WeatherSystem.GetCurrentWeahter();
                s.AppendFormat(CultureInfo.InvariantCulture, " | weather {0} wind {1:F2}", w != null ? w.name : "-", API.WeatherSystem.GetWindSpeed());
                // The background engine is searched for on every call.
                WeatherBackgroundEngine bg = UnityEngine.Object.FindObjectOfType<WeatherBackgroundEngine>();
                if (bg != null && bg.GetBackgroundSprite() != null) s.Append(" background " + bg.GetBackgroundSprite().name);
            }
            if (API.CameraEngine != null)
            {
                Vector3 cam = API.CameraEngine.GetTransform().position;
                s.AppendFormat(CultureInfo.InvariantCulture, " | camera {0:F1},{1:F1},{2:F1}", cam.x, cam.y, cam.z);
            }
            return s.ToString();
        }
    }
}
