// The start: builds one scene, plays one match with the input a player gives, and prints what the screen shows as it changes.
//   dotnet run --project example -- solo|battle|traceline|paintshape [painted 1P] [painted 2P] [ink] [repaint] [collision]
//   dotnet run --project example -- words
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Example
{
    /// <summary>
    /// Pure entry point; static Main parses arguments, drives one match and returns the exit code.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The first argument picks the mode; with no arguments a solo match is played.
            string mode = args.Length > 0 ? args[0] : "solo";
            // Every later argument that parses as an invariant-culture float counts as a number,
            // kept in order.
            var numbers = args.Skip(1).Where(a => float.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out _)).ToArray();
            // Except also yields distinct words, so an option given twice counts once.
            var words = args.Skip(1).Except(numbers).ToArray();   // the room's options, as the lobby (or, solo, the option screen) sets them
            // Defaults are 42 for 1P and 31 for 2P; a single number sets only 1P.
            float first = numbers.Length > 0 ? float.Parse(numbers[0], CultureInfo.InvariantCulture) : 42f;
            float second = numbers.Length > 1 ? float.Parse(numbers[1], CultureInfo.InvariantCulture) : 31f;
            bool ink = words.Contains("ink"), repaint = words.Contains("repaint"), collision = words.Contains("collision");
            Stage s;
            // Network modes build their scene as master with the three options; "words" runs the
            // name screen and returns its code; any other mode prints the usage and exits with 2.
            switch (mode)
            {
                case "solo": s = Scenes.Solo(); break;
                case "battle": s = Scenes.Battle(Role.Master, ink, repaint, collision); break;
                case "traceline": s = Scenes.TraceLine(Role.Master, ink, repaint, collision); break;
                case "paintshape": s = Scenes.PaintShape(Role.Master, ink, repaint, collision); break;
                case "words": return Words();
                default: Console.Error.WriteLine("usage: solo | battle | traceline | paintshape [painted 1P] [painted 2P] [ink] [repaint] [collision] | words"); return 2;
            }
            Console.WriteLine($"== {mode}: scene {s.BuildIndex}; the canvas counts {first} for 1P and {second} for 2P; options: {(words.Length > 0 ? string.Join(" ", words) : "none")}");
            var screen = new Screen();
            // Network modes get their options from the room, so their option screen only needs OK;
            // solo still has to press the option buttons once.
            bool optionsChosen = mode != "solo";
            s.Frame();
            if (mode != "solo") { Say("a guest joins the room"); s.GuestJoins(); s.Frame(); }
            screen.Show();
            Say("stand-by OK");
            s.Click("StandByOKBtn");
            // In network modes the other side answers stand-by OK as well, by the RPC of that
            // name.
            if (mode != "solo") s.FromOther("RPC_StandByOK_S_bool");

            // done tells whether the title or retry button showed before the 900 s limit; the
            // callback below runs with each step until then.
            bool done = s.RunUntil(() => s.Get<GameObject>("titleBtn").activeSelf || s.Get<GameObject>("retryBtn").activeSelf, 900f, () =>
            {
                // Handled whenever the option canvas is on and 1P's setting is not yet enabled.
                if (s.Get<Canvas>("optionCanvas").enabled && !VariableScripts.PlayerSettingEnabled_1P)
                {
                    if (!optionsChosen)   // solo: the player presses the options' buttons, once
                        foreach (var (word, button) in new[] { ("ink", "inkLimitedBtn_Image"), ("repaint", "repaintItemBtn_Image"), ("collision", "playerCollisionBtn_Image") })
                            if (words.Contains(word)) { Say("option screen: " + word + " on"); s.Click(button); }
                    optionsChosen = true;
                    Say("option screen: setting OK");
                    s.Click("OKBtn");
                    // In network modes the other player's setting arrives too, under that RPC
                    // name.
                    if (mode != "solo") s.FromOther("RPC_SetPlayer_StatesSecond", true);
                }
                float paintTime = mode == "traceline" ? 40f : 60f;   // Trace Line: both reach the goal after 40 s
                // GameTime counts down from 60, so in Trace Line at GameTime 40 progress is (60 -
                // 40) / 40 = 0.5, and 1P's 42 becomes 21; the clamp holds it at 1 from 20 s left,
                // after the finish it is 1, and before the start 0.
                float progress = VariableScripts.GameStart ? Math.Min(1f, (60f - VariableScripts.GameTime) / paintTime) : VariableScripts.GameFinish ? 1f : 0f;
                Paint(mode, first * progress, second * progress);
                Input.mousePosition = new Vector3(480f + 200f * Mathf.Sin(Time.time), 270f, 0f);   // where the player looks
                // Checked on each step; it stops once 1P's goal flag is set, so the cubes are
                // moved to the goal only until then.
                if (mode == "traceline" && VariableScripts.GameStart && VariableScripts.GameTime <= 20f && !VariableScripts.PlayerGoal_1P)
                {
                    Say("both players reach the goal");
                    Stage.CubeOf(1).EndPosMove();
                    Stage.CubeOf(2).EndPosMove();
                }
                screen.Show();
            });
            // Half a second more lets the final texts settle before the last prints.
            s.Run(0.5f);
            screen.Show();
            // all: true lists every non-empty text once, ignoring the change filter.
            screen.Show(all: true);
            Console.WriteLine(done ? "== finished: title, retry and exit buttons shown" : "== did not finish");
            // Exit code 0 when the match finished, 1 otherwise.
            return done ? 0 : 1;
        }

        /// <summary>Sets what the scratch canvas counts, as it would while the players paint.</summary>
        static void Paint(string mode, float first, float second)
        {
            // Each mode fills the counters its scoring reads, scaled from the painted amounts.
            switch (mode)
            {
                case "traceline":   // points: (black - white) / (black pixels * debuff of brush 1.0)
                    VariableScripts.BlackPixelCount = 10000;
                    // With 1P at 42 this gives (int)(42 * 73) = 3066 black pixels of 10000.
                    VariableScripts.BlackCounter_1P = (int)(first * 73f);
                    VariableScripts.BlackCounter_2P = (int)(second * 73f);
                    break;
                case "paintshape":  // points: (white - other) / half of the pixels
                    VariableScripts.MaxPixel = 10000;
                    // With 1P at 42 this gives (int)(42 * 50) = 2100 white pixels of 10000.
                    VariableScripts.WhiteCounter_1P = (int)(first * 50f);
                    VariableScripts.WhiteCounter_2P = (int)(second * 50f);
                    break;
                default:
                    Stage.Painted(first, second);
                    break;
            }
        }

        /// <summary>The name screen's parts: the gaze enters and leaves the word panels, one panel's words are swapped,
        /// a password button is enlarged and its panel closed; prints the name list and the button's scale as they change.</summary>
        static int Words()
        {
            var s = Scenes.Words();
            var screen = new Screen();
            var button = s.Get<RectTransform>("PasswordBtn_1");
            // The last line printed, so Show prints only when the list or the scale changes.
            string shown = "";
            void Show()
            {
                screen.Show();
                string now = $"name list: [{string.Join(", ", PlayerNameManager.NameList)}]; password button scale {button.localScale.x:F1}";
                if (now != shown) Console.WriteLine($"[{Time.time,6:F1}s] {now}");
                shown = now;
            }
            // Enters the panel, runs 2.5 s printing changes as they happen, then leaves it.
            void Gaze(int panel)
            {
                var controller = s.Get<WordPanelController>("WordPanel_" + panel);
                Say($"the gaze enters word panel {panel} ({controller.thisFirstWord} / {controller.thisSecondWord}) for 2.5 s");
                controller.OnPointerEnter(new PointerEventData());
                s.Run(2.5f, Show);
                controller.OnPointerExit(new PointerEventData());
                Say("the gaze leaves it");
            }
            Console.WriteLine("== words: the name screen's word panels and password panel");
            s.Frame();
            Show();
            Gaze(1);
            Gaze(2);
            Say("word panel 1's words are swapped");
            s.Get<WordPanelController>("WordPanel_1").ConvertWord();
            Show();
            Gaze(1);
            Say("the gaze enlarges a password button");
            // Set directly, the scale is reported at one decimal as 1.2.
            button.localScale = new Vector3(1.2f, 1.2f, 1f);
            Show();
            Say("the password panel closes");
            s.Get<GameObject>("PasswordPanel").SetActive(false);
            Show();
            return 0;
        }

        /// <summary>
        /// Every action line carries the game time, as the screen lines do.
        /// </summary>
        static void Say(string what) => Console.WriteLine($"[{Time.time,6:F1}s] > {what}");

        /// <summary>Prints each text on the screen when it changes; running numbers at most every 5 seconds.</summary>
        class Screen
        {
            /// <summary>
            /// The text last printed for each text object and the time it was printed.
            /// </summary>
            readonly Dictionary<TMP_Text, (string text, float at)> shown = new Dictionary<TMP_Text, (string, float)>();
            /// <summary>
            /// Rich-text tags are stripped before comparing, so a tag-only change prints nothing.
            /// </summary>
            static readonly Regex Tags = new Regex("<[^>]*>");
            /// <summary>
            /// Matches number-like texts such as "12", "x 3", "-1.5", "45.0s", "80%" or "2P", which
            /// change often.
            /// </summary>
            static readonly Regex Running = new Regex(@"^x?\s?-?\d+(\.\d+)?(s|%|P)?$");

            /// <summary>
            /// The number of repaint items seen at the last Show.
            /// </summary>
            int items;

            public void Show(bool all = false)
            {
                int now = UnityEngine.Object.FindObjectsOfType<RePaintObjectController>().Length;
                // More items than before is reported as one appearing, fewer as removed.
                if (now != items) Console.WriteLine($"[{Time.time,6:F1}s] repaint items: {(now > items ? "one appears" : "removed")}, {now} on the field");
                items = now;
                if (all) Console.WriteLine("-- the screen now:");
                foreach (var t in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
                {
                    // A null text counts as empty; newlines become " / " so each text prints on
                    // one line.
                    string text = Tags.Replace(t.text ?? "", "").Replace("\n", " / ");
                    if (all) { if (text != "") Console.WriteLine($"   {t.name}: {text}"); continue; }
                    // A text seen for the first time yields the default pair: null text and time
                    // 0.
                    shown.TryGetValue(t, out var last);
                    if (text == (last.text ?? "")) continue;
                    // A first-seen text is tested against "x", which has no digit and does not
                    // match, so it always prints; "0.0s" and the countdown always print as well.
                    bool running = Running.IsMatch(text) && Running.IsMatch(last.text ?? "x") && text != "0.0s" && t.name != "countdownText";
                    // A skipped text keeps its old entry, so with a timer printed at 12.3 s the
                    // next change prints no earlier than 17.3 s.
                    if (running && Time.time - last.at < 5f) continue;
                    shown[t] = (text, Time.time);
                    Console.WriteLine($"[{Time.time,6:F1}s] {t.name}: {(text == "" ? "(cleared)" : text)}");
                }
            }
        }
    }
}
