// Issue: virtual guzheng — 21 strings in a key preset, plucks sound, a left-hand press raises, key change relabels.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test drives the guzheng scene in one of two ways: by text commands sent to a separate app
/// run through HostProcess, or in-process through Games.Enter, HostInput and Engine frames.
/// </summary>
public class GuZhengTests
{
    /// <summary>
    /// The string index goes straight after this prefix, so S + "2/LeftString/LeftTouch" is the
    /// left touch area of string 2.
    /// </summary>
    const string S = "Canvas/GuZhengPanel/GuZhengStringParent/GuZhengString";

    [Fact]
    public void Plucks_sound_each_string_a_left_press_raises_it_and_another_key_relabels_and_retunes()
    {
        using var app = new HostProcess("Guzheng");
        // The main UI scene has to be in the tree before the entrance call below can open the
        // guzheng.
        app.Until(@"\[MainUIScene\]", 20, "tree");
        app.Run("call AIGameEntrance.enterGuZheng");
        // Polling stops once the tree shows the last string; there are 21 strings, indexed 0 to
        // 20.
        var tree = app.Until("GuZhengString20", 10, "tree Canvas/GuZhengPanel/GuZhengStringParent");
        // Labels repeat 1 2 3 5 6 around the strings: string i reads "12356"[i % 5], so string 7
        // reads "3". The regex collects every digit label in tree order, and Assert.Equal also
        // needs exactly 21 of them.
        Assert.Equal(Enumerable.Range(0, 21).Select(i => "12356"[i % 5].ToString()),
            Regex.Matches(tree, "NumText \"(\\d)\"").Select(m => m.Groups[1].Value));
        // A click on string 0's right side is a pluck, and the app logs each MIDI note it sounds.
        Assert.Contains("[midi] note on 38 vel 90", app.Run("click " + S + "0/RightString/RightTouch", "wait 0.1"));

        // one pointer: the finger on the right side leaves it (a pluck) in the frame the left side is pressed
        var pressed = app.Run("enter " + S + "2/RightString/RightTouch", "down " + S + "2/LeftString/LeftTouch", "wait 0.1", "tree " + S + "2/NumBG");
        Assert.Contains("[midi] note on 43 vel 90", pressed);         // 42 raised a semitone
        Assert.Contains("NumText \"4\"", pressed);

        // Releasing string 2 comes before the key change, so only the new key can affect the pitch
        // of string 1.
        var g = app.Run("up " + S + "2/LeftString/LeftTouch", "click Canvas/GuZhengPanel/ChangeToneBtn", "wait 0.6",
            "click Canvas/GuZhengPanel/ToneBtnPanel/G", "click " + S + "1/RightString/RightTouch", "wait 0.1", "tree Canvas/GuZhengPanel");
        Assert.Contains("Text \"G调\"", g);
        // In G the first string is degree 5, so the cycle starts at 5 instead of 1.
        Assert.Equal(new[] { "5", "6", "1", "2", "3" }, Regex.Matches(g, "NumText \"(\\d)\"").Take(5).Select(m => m.Groups[1].Value));
        // String 1 is degree 6 in G: (40 - 7) % 12 = 9, which the degree table in the last test
        // maps to 6.
        Assert.Contains("[midi] note on 40 vel 90", g);
    }

    /// <summary>
    /// The pitch is the fourth space-separated field of "[midi] note on 43 vel 90", which is index
    /// 3. The list fills only as frames log notes, so callers read it after running the engine.
    /// </summary>
    static List<int> Notes()
    {
        var notes = new List<int>();
        Engine.LogMessage += (t, l) => { if (l.StartsWith("[midi] note on")) notes.Add(int.Parse(l.Split(' ')[3])); };
        return notes;
    }

    static GameObject At(int i, string part) => InProcess.Find(S + i + "/" + part);

    [Fact]
    public void A_left_press_shows_3_as_4_6_as_7_else_a_sharp_and_raises_only_its_own_string_until_released()
    {
        // Games.Enter loads the scene in this process, so the string objects can be read directly.
        Games.Enter(AIGameEntrance.enterGuZheng, "GuZhengScene", "Guzheng");
        var notes = Notes();
        // A press turns label 3 into 4 and 6 into 7. Other digits stay the same and show the sharp
        // sign in wellText instead.
        foreach (var (i, label) in new[] { (0, "1"), (1, "2"), (2, "4"), (3, "5"), (4, "7") })
        {
            HostInput.Down(At(i, "LeftString/LeftTouch"));
            Assert.Equal(label, At(i, "NumBG/NumText").GetComponent<Text>().text);
            Assert.Equal(label == "4" || label == "7", !At(i, "NumBG/wellText").activeSelf);
            HostInput.Up(At(i, "LeftString/LeftTouch"));
            // Lifting the finger brings back the unpressed label "12356"[i].
            Assert.Equal("12356"[i].ToString(), At(i, "NumBG/NumText").GetComponent<Text>().text);
        }
        // The same pointer enters the right side and then goes down on the left, as in the host
        // test, so the right side registers a pluck while the left is being pressed.
        void PluckPressing(int pluck, int press)                        // the right finger leaves as the left presses
        {
            HostInput.Enter(At(pluck, "RightString/RightTouch"));
            HostInput.Down(At(press, "LeftString/LeftTouch"));
            Engine.RunFor(0.1);
            HostInput.Up(At(press, "LeftString/LeftTouch"));
        }
        PluckPressing(8, 7);                                            // string 8 (57) while 7 is pressed: as tuned
        PluckPressing(7, 7);                                            // string 7 (54) pressed: a semitone up
        HostInput.Click(At(7, "RightString/RightTouch"));               // released
        Engine.RunFor(0.1);
        // The presses in the label loop sound nothing, so the list holds exactly these three
        // plucks, in order.
        Assert.Equal(new[] { 57, 55, 54 }, notes);
    }

    [Fact]
    public void Each_key_labels_every_string_with_its_degree_and_octave_dots_and_tunes_it_in_that_key()
    {
        Games.Enter(AIGameEntrance.enterGuZheng, "GuZhengScene", "Guzheng");
        // The manager's dictionary maps each string's right touch object to its tuned MIDI pitch.
        var manager = GuZhengManager.panelManager;
        // Only the five pentatonic offsets are keys here, so a pitch outside the key throws and
        // fails the test.
        var degree = new Dictionary<int, int> { [0] = 1, [2] = 2, [4] = 3, [7] = 5, [9] = 6 };
        foreach (var (key, tonic) in new[] { ("G", 7), ("C", 0), ("F", 5), ("Bb", 10), ("A", 9), ("E", 4), ("D", 2) })
        {
            HostInput.Click(InProcess.Find("Canvas/GuZhengPanel/ToneBtnPanel/" + key));
            Assert.Equal(key + "调", InProcess.Find("Canvas/GuZhengPanel/ChangeToneBtn/Text").GetComponent<Text>().text);
            // For G, low = 60 + 7 = 67. Since every tonic here is 0 to 11, low stays between 60
            // and 71.
            int low = tonic + 60 - (tonic + 60 > 71 ? 12 : 0), last = 0;   // do of the middle octave
            for (int i = 0; i < 21; i++)
            {
                int pitch = manager.guZhengStringObjDic[At(i, "RightString/RightTouch")];
                // Pitches must rise strictly from string to string and stay within 37 to 86.
                Assert.True(pitch > last && pitch >= 37 && pitch <= 86, key + " string " + i + ": " + pitch);
                last = pitch;
                // Adding 12 before the second % keeps the offset non-negative. For example, pitch
                // 38 in G gives (31 % 12 + 12) % 12 = 7, which is degree 5.
                Assert.Equal(degree[((pitch - tonic) % 12 + 12) % 12].ToString(), At(i, "NumBG/NumText").GetComponent<Text>().text);
                // Floor rounds toward lower octaves. Pitch 38 in G gives floor(-29 / 12.0) = -3,
                // so three dots are expected.
                int octave = (int)Math.Floor((pitch - low) / 12.0);
                // The null check lets a string have fewer than three dot objects.
                var dots = new[] { "Point1", "Point2", "Point3" }.Select(d => At(i, "NumBG/" + d)).Where(d => d != null && d.activeSelf).ToList();
                Assert.Equal(Math.Abs(octave), dots.Count);
                // Dots for higher octaves sit above y = 40, and dots for lower octaves sit at or
                // below it.
                Assert.All(dots, d => Assert.Equal(octave > 0, ((RectTransform)d.transform).anchoredPosition.y > 40));
            }
        }
    }
}
