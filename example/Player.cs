/*
 * Drives the running game the way a person would. Each public action feeds in one input (a pointer
 * gesture, a button click, a popup choice, the back key or an app pause) and then steps the host
 * by whole frames, so the game's behaviours react before the next command. Show builds a text
 * report from the live object list, the Scene's screen table and its panel zone. Tap and Show use
 * the same visibility filter and the same path naming, so a path printed under "buttons:" can be
 * passed straight back to Tap.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.dorremex.androidprimitive;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace DorreMex.DontLetItFall.Example
{
    /// <summary>
    /// What a player does to the device: swipes, taps, waits, answers popups, presses back, pauses
    /// the app, and reads the screen. Each action runs the frames it takes.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// One frame at 60 frames per second, about 0.0167 s. Every action steps at least this
        /// much, so the game sees the input before the caller acts again.
        /// </summary>
        private const float c_Frame = 1f / 60f;

        private readonly Scene m_Scene;

        public Player(Scene scene)
        {
            m_Scene = scene;
        }

        public void Swipe(Sides side)
        {
            // The gesture starts at the screen centre and moves 300 pixels sideways, negative for
            // Left and positive otherwise. Press, move and release each get their own frame, so a
            // swipe takes three frames, 0.05 s.
            Vector2 start = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
            Input.StandIn_Press(start);
            Host.Step(c_Frame);
            Input.StandIn_Move(start + new Vector2(side == Sides.Left ? -300 : 300, 0));
            Host.Step(c_Frame);
            Input.StandIn_Release();
            Host.Step(c_Frame);
        }

        public void Wait(float seconds)
        {
            Host.Run(seconds);
        }

        /// <summary>
        /// Presses the active, interactable button whose path ends with the name, e.g. "ShopButton"
        /// or "Square/Unlock". Returns false when there is none.
        /// </summary>
        public bool Tap(string name)
        {
            // The leading slash makes the match cover whole segments: "Unlock" matches
            // "ObjectTile/Unlock" but not "XUnlock". When several buttons share the suffix, the
            // first in Host.AllObjects order wins.
            Button button = VisibleButtons().FirstOrDefault(b => ("/" + Path(b.transform)).EndsWith("/" + name));
            if (button == null)
            {
                return false;
            }
            // Invoking onClick runs the button's listeners directly, without going through pointer
            // input.
            button.onClick.Invoke();
            Host.Step(c_Frame);
            return true;
        }

        public bool Popup(int index)
        {
            bool pressed = AndroidPrimitive.StandIn_PressPopupButton(index);
            // The frame is stepped whether or not a popup button was pressed.
            Host.Step(c_Frame);
            return pressed;
        }

        public void Back()
        {
            Input.StandIn_Back();
            Host.Step(c_Frame);
        }

        public void Pause()
        {
            Host.Pause(true);
            Host.Step(c_Frame);
        }

        /// <summary>
        /// The active screens, every visible text, the balls, the buttons that can be pressed and
        /// the open popup.
        /// </summary>
        public string Show()
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("screens: " + string.Join(", ", m_Scene.Screens.Where(s => s.Value.activeInHierarchy).Select(s => s.Key)));
            foreach (GameObject g in Host.AllObjects)
            {
                Text label = g.GetComponent<Text>();
                if (label != null && Visible(label) && label.text.Length > 0)
                {
                    text.AppendLine("  " + Path(g.transform) + ": " + label.text);
                }
                // Mesh text is listed even when empty, unlike Text, which needs at least one
                // character.
                TMPro.TMP_Text meshLabel = g.GetComponent<TMPro.TMP_Text>();
                if (meshLabel != null && Visible(meshLabel))
                {
                    text.AppendLine("  " + Path(g.transform) + ": " + meshLabel.text);
                }
                FallingObject ball = g.GetComponent<FallingObject>();
                if (ball != null && g.activeInHierarchy)
                {
                    text.AppendLine("  ball " + g.tag + " at " + g.transform.position);
                }
            }
            // Only the sign of the panel zone's vertical offset is checked, so any y above zero
            // reads as raised.
            text.AppendLine(m_Scene.Panels.m_PanelZone.anchoredPosition.y > 0 ? "panels: raised above the banner" : "panels: down");
            if (Time.timeScale < 1f)
            {
                text.AppendLine("slow motion");
            }
            text.AppendLine("buttons: " + string.Join(", ", VisibleButtons().Select(b => Path(b.transform))));
            string[] popup = AndroidPrimitive.OpenPopup;
            if (popup != null)
            {
                // The popup array holds a title, a message and then the buttons, which are
                // numbered from 0. For example, {"Quit", "Sure?", "No", "Yes"} prints "popup:
                // Quit: Sure? [0] No [1] Yes".
                text.AppendLine("popup: " + popup[0] + ": " + popup[1] + " " + string.Join(" ", popup.Skip(2).Select((b, i) => "[" + i + "] " + b)));
            }
            return text.ToString();
        }

        private static IEnumerable<Button> VisibleButtons()
        {
            // The query is lazy, so the filter runs again over the live object list each time it
            // is enumerated.
            return Host.AllObjects.Select(g => g.GetComponent<Button>()).Where(b => b != null && b.interactable && Visible(b));
        }

        /// <summary>
        /// Shown: active, enabled, and no disabled canvas above it.
        /// </summary>
        private static bool Visible(Behaviour behaviour)
        {
            if (!behaviour.isActiveAndEnabled)
            {
                return false;
            }
            // The walk starts at the object itself, so a disabled Canvas on the object or on any
            // ancestor hides it, as the shop tile grids' disabled canvases do.
            for (Transform t = behaviour.transform; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled)
                {
                    return false;
                }
            }
            return true;
        }

        private static string Path(Transform t)
        {
            string path = t.name;
            // The loop stops before the root, which is left out. A ShopButton under
            // UI/Lobby/BottomButtons gives "Lobby/BottomButtons/ShopButton", and a root on its own
            // gives just its own name.
            for (Transform p = t.parent; p != null && p.parent != null; p = p.parent)
            {
                path = p.name + "/" + path;
            }
            return path;
        }
    }
}
