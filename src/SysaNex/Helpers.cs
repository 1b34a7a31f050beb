/*
 * Provides helpers for the debug console: JSON wrapping and pretty-printing, an ImGui console
 * behaviour, and NativeText buffer utilities. The console subscribes DrawDIMGUI to
 * UImGui.UImGui.Layout in Awake. In OnDestroy it unsubscribes, disposes its persistent input
 * buffer and saves the command history as JSON in PlayerPrefs, which the next Awake reloads. Each
 * layout pass toggles the console on the backquote key, draws the log and input field, runs an
 * entered command through DevConsole.CallCommand, and lists matching command names above the
 * input. The history and suggestion lists are shared with the input callback, which reads them for
 * arrow-key recall and Tab completion.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.Linq;
using UnityEngine.InputSystem;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using ImGuiNET;
using SysaNex.Debugging;

namespace SysaNex
{
    /// <summary>
    /// Convenient helper class for various function
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// FormatJson appends this once per nesting level.
        /// </summary>
        private const string INDENT_STRING = "    "; 
        
        /// <summary>
        /// Turns array into JSON
        /// </summary>
        public static string ToJson<T>(T array)
        {
            // JsonUtility serializes objects with fields rather than bare arrays or lists, so the
            // value goes into a wrapper's Value field. Example: a list holding "a" becomes
            // {"Value":["a"]}. A call with a single argument binds to this overload, because C#
            // prefers candidates with no omitted optional parameters.
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Value = array;
            return JsonUtility.ToJson(wrapper);
        }

        /// <summary>
        /// Turns object into JSON
        /// </summary>
        public static string ToJson<T>(T thing, bool prettyPrint = false)
        {
            // Same wrapping, with JsonUtility's pretty printing when requested.
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Value = thing;
            return JsonUtility.ToJson(wrapper, prettyPrint);
        }

        /// <summary>
        /// Gets object from json
        /// </summary>
        public static T FromJson<T>(string json)
        {
            // Expects the wrapped shape that ToJson writes and returns only the Value field.
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
            return wrapper.Value;
        }

        /// <summary>
        /// Serializable so that JsonUtility reads and writes its field.
        /// </summary>
        [Serializable]
        struct Wrapper<T>
        {
            public T Value;
        }

        /// <summary>
        /// Formats json into readable format
        /// </summary>
        public static string FormatJson(string str)
        {
            // Pretty-prints in a single pass over the characters, tracking the nesting depth and
            // whether it is inside a string literal. Example: {"a":[1,2]} becomes { then "a": [ on
            // a four-space line, 1, and 2 on eight-space lines, ] on a four-space line, and } on
            // the last line. Whitespace already in the input is copied as well.
            int indent = 0;
            bool string_token = false;
            var sb = new StringBuilder();

            for (int i = 0; i < str.Length; i++)
            {
                var ch = str[i];
                switch (ch)
                {
                    case '{':
                    case '[':
                        sb.Append(ch);
                        // continue skips the layout step, so brackets inside strings are copied
                        // unchanged.
                        if (string_token)
                            continue;
                        sb.AppendLine();
                        // Openers raise the depth before indenting the next line.
                        Enumerable.Range(0, ++indent).ForEach(item => sb.Append(INDENT_STRING));
                        break;
                    case '}':
                    case ']':
                        if (!string_token)
                        {
                            sb.AppendLine();
                            // Closers lower the depth first so they line up with their opener.
                            // Enumerable.Range throws for a negative count, which happens when
                            // closers outnumber openers outside strings.
                            Enumerable.Range(0, --indent).ForEach(item => sb.Append(INDENT_STRING));
                        }
                        sb.Append(ch);
                        break;
                    case '"':
                        sb.Append(ch);
                        bool escaped = false;
                        var index = i;
                        // Counts the backslashes directly before the quote; an odd count means the
                        // quote is escaped. One backslash escapes it, while two escape each other
                        // and the quote toggles the string state.
                        while (index > 0 && str[--index] == '\\')
                            escaped = !escaped;
                        if (!escaped)
                            string_token = !string_token;
                        break;
                    case ',':
                        sb.Append(ch);
                        if (string_token)
                            continue;
                        sb.AppendLine();
                        Enumerable.Range(0, indent).ForEach(item => sb.Append(INDENT_STRING));
                        break;
                    case ':':
                        sb.Append(ch);
                        if (string_token)
                            continue;
                        // A space follows each colon outside strings.
                        sb.Append(" ");
                        break;
                    default:
                        sb.Append(ch);
                        break;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Shorthand for IEnumerator loop
        /// </summary>
        private static void ForEach<T>(this IEnumerable<T> ie, Action<T> action)
        {
            // Private ForEach used by the indent loops above.
            foreach (var i in ie)
            {
                action(i);
            }
        }

    }

    /// <summary>
    /// Simple console that uses UImGUI
    /// </summary>
    public class IMConsole : MonoBehaviour
    {
        void Awake()
        {
            // 64 is only the starting capacity; the persistent allocation lives until OnDestroy
            // disposes it.
            inputText = new NativeText(64, Allocator.Persistent);
            // History is stored as one JSON string under this key; a missing or empty value keeps
            // the empty list.
            string json = PlayerPrefs.GetString("DCONSOLE_LIST", null);

            if (!string.IsNullOrEmpty(json))
            {
                enteredCommands = JsonHelper.FromJson<List<string>>(json);
            }
            // DrawDIMGUI runs on each UImGui layout pass from here until OnDestroy removes it.
            UImGui.UImGui.Layout += DrawDIMGUI;
        }

        void OnDestroy()
        {
            inputText.Dispose();

            // Written back in the same wrapped JSON form that Awake reads.
            PlayerPrefs.SetString("DCONSOLE_LIST", JsonHelper.ToJson(enteredCommands));
            UImGui.UImGui.Layout -= DrawDIMGUI;
        }

        /// <summary>
        /// Newest command first, capped at 64 entries when a command is entered.
        /// </summary>
        List<string> enteredCommands = new List<string>();

        void Update()
        {
            //Activate UImgui when pressing f12
            if (Keyboard.current.f12Key.wasPressedThisFrame)
            {
                UImGui.UImGui imgui = UImGui.UImGui.Instance;
                // The bool check skips a missing or destroyed instance; otherwise F12 flips its
                // enabled state.
                if (imgui)
                {
                    imgui.enabled = !imgui.enabled;
                }
            }
        }

        /// <summary>
        /// Position in the history for the arrow keys. Up reads the entry at this index and then
        /// moves it back by one, capped at the number of entries; Down moves it forward, stopping
        /// at 0, and reads the entry newer than the one shown last.
        /// </summary>
        int commandIndex = 0;

        /// <summary>
        /// display says whether the console is shown; wantFocus and wantScroll are one-shot
        /// requests consumed by the next drawn frame.
        /// </summary>
        bool display;
        bool wantFocus;
        bool wantScroll;

        NativeText inputText;
        /// <summary>
        /// Log lines shown in the scroll region; entries are only ever appended.
        /// </summary>
        List<ConsoleEntry> entries = new List<ConsoleEntry>();

        /// <summary>
        /// Static and rebuilt after the console window each frame, so the Tab callback in the next
        /// frame's input field reads the previous frame's list.
        /// </summary>
        static List<string> suggestionCache = new List<string>();

        /// <summary>
        /// Replaces the text in the ImGui edit buffer with the given text and puts the cursor at
        /// the end, sizing the buffer to the UTF-8 byte count as the label encoding in DIGUI does.
        /// </summary>
        internal static unsafe void SetInputText(ImGuiInputTextCallbackData* ptr, string text)
        {
            //encode text to buffer
            int byteCount = Encoding.UTF8.GetByteCount(text);
            byte* bytes = stackalloc byte[byteCount + 1];
            try
            {
                int encoded = Encoding.UTF8.GetBytes(text, new Span<byte>(bytes, byteCount));
                // The terminator goes right after the encoded bytes and is copied with them.
                bytes[encoded] = 0;

                // Example: "help" encodes to 4 bytes, 5 are copied including the terminator, and
                // BufTextLen and CursorPos become 4.
                UnsafeUtility.MemCpy((void*)ptr->Buf, bytes, encoded + 1);

                // BufDirty tells ImGui the buffer was changed from the callback, so it reloads its
                // own edit state.
                ptr->BufDirty = 1;
                ptr->BufTextLen = encoded;
                ptr->CursorPos = encoded;
            }
            catch (Exception e)
            {
                // Exceptions are logged rather than thrown, so the callback still returns normally
                // to ImGui.
                Debug.LogException(e);
            }
        }

        unsafe void DrawDIMGUI()
        {
            // Runs on every layout pass even while the console is hidden; when shown, it is
            // replaced with None below.
            InputManager.Instance.SetLayout(InputLayoutLayer.Console, PlayerInputLayout.Invalid); //avoid conflicts when console is opened but not focused

            if (Keyboard.current.backquoteKey.wasPressedThisFrame)
            {
                if (!display)
                {
                    // Opening requests focus for the input and a scroll to the newest log line.
                    wantFocus = wantScroll = true;
                }
                display = !display;
            }

            // While hidden, nothing else is drawn and the suggestion cache keeps its last
            // contents.
            if (!display)
            {
                return;
            }

            bool showSuggestions = false;
            Vector2 suggestionPos = default;

            InputManager.Instance.SetLayout(InputLayoutLayer.Console, PlayerInputLayout.None);

            DIGUI.SetNextWindowPosition(DIGUI.WindowDock.TopLeft);
            // 35% by 40% of the screen, applied once so resizing by the user is kept.
            DIGUI.SetNextWindowSize(new Vector2(0.35f, 0.4f));

            if (DIGUI.BeginWindow("Console", ImGuiWindowFlags.NoBringToFrontOnFocus))
            {
                float consoleInputHeight = DIGUI.GetStyle().ItemSpacing.y + DIGUI.GetFrameHeightWithSpacing();
                
                // A negative height makes the child fill the window minus that many pixels,
                // leaving room for the separator and the input row.
                if (DIGUI.BeginChild("Scroll Region", new Vector2(0, -consoleInputHeight), false, ImGuiWindowFlags.HorizontalScrollbar))
                {
                    for (int i = 0; i < entries.Count; i++)
                    {
                        ConsoleEntry entry = entries[i];

                        // Color 0 means the default text color. A pushed color is popped right
                        // after its line so it does not carry over to the next entry.
                        if (entry.Color != 0)
                        {
                            DIGUI.SetStyleColor(ImGuiCol.Text, entry.Color);
                        }
                        
                        DIGUI.LabelNoFormat(entry.Content);
                        
                        if (entry.Color != 0)
                        {
                            DIGUI.ClearStyleColor();
                        }
                    }

                    if (wantScroll)
                    {
                        // SetScrollHereY(1) aligns the current cursor, just past the last entry,
                        // with the bottom of the region, which scrolls to the end.
                        DIGUI.SetScroll(1);
                        wantScroll = false;
                    }
                    
                    DIGUI.EndChild();
                }
                DIGUI.Separator();

                //refocus
                if (wantFocus)
                {
                    // Offset 0 targets the next widget, the input field drawn below.
                    DIGUI.SetFocusToNextElement(0);
                    wantFocus = false;
                }

                //Draw enter and up arrow callback
                DIGUI.TextField("", ref inputText, inputText.Capacity, ImGuiInputTextFlags.CallbackCompletion | ImGuiInputTextFlags.CallbackHistory, "help",  (ImGuiInputTextCallbackData* ptr) =>
                {
                    // ImGui calls this for Tab (completion) and Up/Down (history) while the field
                    // is active; EventKey names the key.
                    ImGuiKey eventKey = ptr->EventKey;

                    if (eventKey == ImGuiKey.UpArrow)
                    {
                        // Example with history c, b, a: from 0, Up shows c and sets the index to
                        // 1, and Up again shows b and sets it to 2.
                        int index = commandIndex;
                        commandIndex = Mathf.Min(enteredCommands.Count, ++commandIndex);

                        if (index >= 0 && index < enteredCommands.Count)
                            SetInputText(ptr, enteredCommands[index]);
                    }
                    else if (eventKey == ImGuiKey.DownArrow)
                    {
                        // After Up the index sits one past the shown entry, so the newer entry is
                        // two back. Continuing the example: at 2, Down shows c and sets 1; another
                        // Down gives index -1, which clears the input and sets 0.
                        int index = commandIndex - 2;
                        commandIndex = Mathf.Max(0, --commandIndex);

                        if (index >= 0 && index < enteredCommands.Count)
                        {
                            SetInputText(ptr, enteredCommands[index]);
                        }
                        else //Clear the input past the newest command
                        {
                            // Zeroes the current text, then marks the buffer dirty with length 0
                            // so ImGui shows an empty field.
                            UnsafeUtility.MemClear(ptr->Buf, ptr->BufTextLen);
                            ptr->BufDirty = 1;
                            ptr->BufTextLen = 0;
                        }
                    }
                    else if (eventKey == ImGuiKey.Tab)
                    {
                        if (suggestionCache.Count > 0)
                        {
                            // Completes to the first cached suggestion, which after the sort below
                            // is the longest match.
                            SetInputText(ptr, suggestionCache[0]);
                        }
                    }

                    return 0;
                });

                // Checks the input field just drawn; suggestions and Enter handling happen only
                // while it has keyboard focus.
                bool refocus = DIGUI.IsPreviousFocused();
                if (refocus && inputText.Length > 0)
                {
                    showSuggestions = true;
                    // Top-left of the input, where the suggestion window is anchored.
                    suggestionPos = DIGUI.LastItemRect().position;
                }

                if (inputText.Length > 0 & refocus && Keyboard.current.enterKey.wasPressedThisFrame)
                {
                    showSuggestions = false;
                    
                    string commandStr = inputText.ToString();

                    // Recall restarts at index 0, which holds this command once it is inserted at
                    // the front.
                    commandIndex = 0;
                    enteredCommands.Insert(0, commandStr);
                    
                    // Past 64 entries the oldest one, at the end of the list, is dropped.
                    if (enteredCommands.Count > 64)
                    {
                        enteredCommands.RemoveAt(enteredCommands.Count - 1);
                    }

                    // The command text goes to DevConsole with a null second argument, and the
                    // returned string is what gets logged.
                    string commandResult = DevConsole.CallCommand(commandStr, null);

                    //add to log
                    entries.Add(new ConsoleEntry
                    {
                        Color = 0xCC9A43, //orange
                        Content = $"/{commandStr} [{DateTime.Now:HH:mm:ss}]"
                    });

                    // Blank or whitespace results add no log line.
                    if (!string.IsNullOrWhiteSpace(commandResult))
                    {
                        entries.Add(new ConsoleEntry
                        {
                            Content = commandResult
                        });
                    }
                    
                    inputText.ClearOut();
                    // On the next frame focus returns to the emptied input and the log scrolls to
                    // the new lines.
                    wantFocus = wantScroll = true;
                }

                DIGUI.SameLine();
                if (DIGUI.Button("Open Player.log"))
                {
                    // Opens the log folder through a file URL built from the company and product
                    // names.
                    Application.OpenURL("file://" + GetPlayerLogLocation());
                }

                DIGUI.EndWindow();
            }

            // showSuggestions is set only when the console window was drawn with a focused,
            // non-empty input; in every other case this returns.
            if (!showSuggestions || inputText.Length == 0)
            {
                return;
            }

            string inputString = inputText.ToString();
            int spaceIndex = inputString.IndexOf(' ');

            // Only the text before the first space is matched against command names. Example:
            // "spawn 3" is matched on "spawn".
            string firstToken = spaceIndex >= 0 ? inputString.Substring(0, spaceIndex) : inputString;

            suggestionCache.Clear();

            foreach (string command in DevConsole.Commands)
            {
                // An exact, case-sensitive match is kept; a same-length match that differs only in
                // case is not.
                if (command.Length == firstToken.Length && command == firstToken)
                {
                    suggestionCache.Add(command);
                    continue;
                }

                // Longer names that start with the token match regardless of case.
                if (command.Length > firstToken.Length && command.StartsWith(firstToken, StringComparison.OrdinalIgnoreCase))
                {
                    suggestionCache.Add(command);
                }
            }

            if (suggestionCache.Count == 0)
            {
                return;
            }

            if (suggestionCache.Count > 6)
            {
                // Keeps the first six in DevConsole.Commands order, before sorting.
                suggestionCache.RemoveRange(6, suggestionCache.Count - 6);
            }

            // Pivot (0,1) places the list's bottom-left corner on the input's top-left, so the
            // list opens upward.
            DIGUI.SetNextWindowPosition(suggestionPos, new Vector2(0, 1));
            // BeginWindow passes its guard because the console window was ended above.
            if (DIGUI.BeginWindow("console_suggestions", DIGUI.OverlayFlags))
            {
                // Sorted longest first; Tab completion takes entry 0.
                suggestionCache.Sort((c0, c1) => -c0.Length.CompareTo(c1.Length));

                for (int i = 0; i < suggestionCache.Count; i++)
                {
                    DIGUI.Label(DevConsole.Explain(suggestionCache[i]));
                }

                DIGUI.EndWindow();
            }
        }

        static string GetPlayerLogLocation()
        {
            // Builds a Windows path under LocalLow, with %USERPROFILE% expanded; the trailing
            // backslash makes it a folder path.
            return Environment.ExpandEnvironmentVariables("%USERPROFILE%\\AppData\\LocalLow\\" + Application.companyName + "\\" + Application.productName + "\\");
        }
        
        struct ConsoleEntry
        {
            /// <summary>
            /// 0 means the default text color; any other value goes to DIGUI.SetStyleColor's int
            /// overload.
            /// </summary>
            public int Color;
            public string Content;
        }
    }

    /// <summary>
    /// Helper functions for Unity's NativeText
    /// </summary>
    public static class NativeTextExt
    {
        /// <summary>
        /// Clears given text buffer
        /// </summary>
        public static unsafe void ClearOut(this ref NativeText text)
        {
            // Zeroes the used bytes so that IndexOf(0) in DIGUI.TextField reads an empty string,
            // then sets the length to 0.
            UnsafeUtility.MemClear(text.GetUnsafePtr(), text.Length);
            text.Length = 0;
        }

        public static unsafe int IndexOf(this NativeText text, byte value)
        {
            byte* ptr = text.GetUnsafePtr();

            // Scans the whole capacity rather than Length, since ImGui may have written past the
            // old length; returns the first match or -1.
            for (int i = 0; i < text.Capacity; i++)
            {
                if (ptr[i] == value)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
