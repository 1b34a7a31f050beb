/*
 * Wraps ImGuiNET calls in static methods for the debug UI, adding null-to-empty string handling,
 * window sizing as a fraction of the screen, and docking to screen corners. BeginWindow and
 * EndWindow share the static currentWindow, so only one window opened through them can be open at
 * a time. BeginWindow also reseeds the static controlID from the window's ImGui ID. The field
 * methods push controlID and post-increment it, so unlabeled widgets get distinct IDs. The
 * NativeText overload of TextField lets ImGui edit the NativeText's memory in place and then
 * recomputes its length from the bytes.
 */
using UnityEngine;
using ImGuiNET;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using System.Text;
using System;
using UnityEngine.InputSystem;

namespace SysaNex
{
    /// <summary>
    /// Static wrapper over ImGuiNET
    /// </summary>
    public class DIGUI : MonoBehaviour
    {
        /// <summary>
        /// Read by OnApplicationQuit to tear down the UImGui object.
        /// </summary>
        UImGui.UImGui imgui;
        bool showDemoWindow;

        //Flags for overlay windows that should not take input or focus
        public const ImGuiWindowFlags OverlayFlags =
                  ImGuiWindowFlags.NoDecoration
                | ImGuiWindowFlags.AlwaysAutoResize
                | ImGuiWindowFlags.NoResize
                | ImGuiWindowFlags.NoSavedSettings
                | ImGuiWindowFlags.NoFocusOnAppearing
                | ImGuiWindowFlags.NoNav;

        /// <summary>
        /// Input-text flags that make ImGui invoke a callback. TextField uses this mask to decide
        /// whether a placeholder callback must be supplied; CallbackCompletion is not part of it.
        /// </summary>
        const ImGuiInputTextFlags textCallbacks =
                  ImGuiInputTextFlags.CallbackHistory
                | ImGuiInputTextFlags.CallbackAlways
                | ImGuiInputTextFlags.CallbackCharFilter
                | ImGuiInputTextFlags.CallbackResize
                | ImGuiInputTextFlags.CallbackEdit;

        /// <summary>
        /// Destroys the UImGui object right away when the game shuts down.
        /// </summary>
        void OnApplicationQuit()
        {
            // UnityEngine.Object's bool conversion is false both for an unset reference and for an
            // already destroyed object, so neither case reaches DestroyImmediate.
            if (imgui)
            {
                DestroyImmediate(imgui.gameObject);
            }
        }

        /// <summary>
        /// Running ID that PushControlID post-increments for each field. BeginWindow reseeds it, so
        /// the first field in a window pushes the window's hash, the next field that hash plus one,
        /// and so on.
        /// </summary>
        static int controlID = 0;

        /// <summary>
        /// Name of the window opened by BeginWindow, or null when none is open; BeginWindow uses it
        /// to reject a second window before EndWindow.
        /// </summary>
        static string currentWindow;

        /// <summary>
        /// ImGui derives widget IDs from labels, so several fields with an empty label would share
        /// one ID; pushing a fresh integer makes each one unique. Each call is matched by
        /// ImGui.PopID in the field methods.
        /// </summary>
        static void PushControlID()
        {
            ImGui.PushID(controlID++);
        }

        public static ImGuiStylePtr GetStyle()
        {
            return ImGui.GetStyle();
        }

        public static float GetFrameHeightWithSpacing()
        {
            return ImGui.GetFrameHeightWithSpacing();
        }

        /// <summary>
        /// Sets next window size.
        /// </summary>
        /// <param name="size">Normalized size to resize to</param>
        public static void SetNextWindowSize(Vector2 size, ImGuiCond cond = ImGuiCond.Once)
        {
            //We have to use absolute size because of UImGUi, but we
            //might use normalized for the future
            size *= new Vector2(Screen.width, Screen.height);
            // Example: (0.35, 0.4) on a 1920x1080 screen becomes 672x432 pixels. With the default
            // ImGuiCond.Once the size is applied only the first time, so later resizing by the
            // user is kept.
            ImGui.SetNextWindowSize(size, cond);
        }

        public static void SetNextWindowPosition(Vector2 size, ImGuiCond cond = ImGuiCond.Always)
        {
            ImGui.SetNextWindowSize(size, cond);
        }

        public static void SetNextWindowPosition(Vector2 position, Vector2 anchor, ImGuiCond cond = ImGuiCond.Always)
        {
            // The anchor is the pivot as a fraction of the window's own size. (0,0) puts the
            // window's top-left corner at position; (0,1) puts its bottom-left corner there, so
            // the window sits above the point.
            ImGui.SetNextWindowPos(position, cond, anchor);
        }
        
        /// <summary>
        /// The values act as two bits: bit 0 selects the right edge and bit 1 the bottom edge, so
        /// BottomRight (3) sets both.
        /// </summary>
        public enum WindowDock { TopLeft = 0, TopRight = 1, BottomLeft = 2, BottomRight = 3 }
        
        public static void SetNextWindowPosition(WindowDock dock, Vector2 offset = default, ImGuiCond cond = ImGuiCond.Always)
        {
            // Corners are measured inside the main viewport's work area, in pixels.
            ImGuiViewportPtr main = ImGui.GetMainViewport();
            Vector2 workPos = main.WorkPos;
            Vector2 workSize = main.WorkSize;

            //Allow for offset
            Vector2 windowPos = new Vector2(
                (dock & WindowDock.TopRight) != 0 ? workPos.x + workSize.x * 1f - 5f : workPos.x + 5f, //X
                (dock & WindowDock.BottomLeft) != 0 ? workPos.y + workSize.y * 1f - 5f : workPos.y + 5f //Y
                );

            //align each corner to relevant
            Vector2 windowPosAlign = new Vector2(
                (dock & WindowDock.TopRight) != 0 ? 1f : 0f, //X
                (dock & WindowDock.BottomLeft) != 0 ? 1f : 0f //Y
                );

            // Example: BottomRight on an 800x600 work area at the origin gives position (795, 595)
            // with pivot (1,1), so the window's bottom-right corner sits 5 pixels in from the
            // corner. The offset is added in pixels without mirroring, so a positive x moves a
            // window right whatever its corner.
            windowPos += offset;
            
            //Set position
            ImGui.SetNextWindowPos(windowPos, cond, windowPosAlign);
        }

        /// <summary>
        /// Creates window and start writing inside it
        /// </summary>
        /// <param name="windowName">Name of window</param>
        /// <param name="flags">Window flags</param>
        public static bool Begin(string windowName, ImGuiWindowFlags flags, float backgroundAlpha)
        {
            // SetNextWindowBgAlpha affects only the next Begin call, so it has to come right
            // before it.
            ImGui.SetNextWindowBgAlpha(backgroundAlpha);
            return ImGui.Begin(NotNull(windowName), flags);
        }
        public static bool Begin(string windowName, float backgroundAlpha)
        {
            ImGui.SetNextWindowBgAlpha(backgroundAlpha);
            return ImGui.Begin(NotNull(windowName));
        }

        public static bool BeginChild(string windowName, Vector2 size = default, bool border = false, ImGuiWindowFlags flags = ImGuiWindowFlags.None)
        {
            return ImGui.BeginChild(windowName, size, border, flags);
        }

        public static void EndChild()
        {
            ImGui.EndChild();
        }

        /// <summary>
        /// Strings are never aligned by default, use this to align next element you created to a baseline
        /// </summary>
        public static void AlignTextToFramePadding()
        {
            ImGui.AlignTextToFramePadding();
        }

        /// <summary>
        /// All elements after begin group are going to be treated as one element (for rect and focus usage)
        /// </summary>
        public static void BeginGroup()
        {
            ImGui.BeginGroup();
        }

        /// <summary>
        /// This ends BeginGroup scope
        /// </summary>
        public static void EndGroup()
        {
            ImGui.EndGroup();
        }

        public static void Separator()
        {
            ImGui.Separator();
        }

        public static void SetFocusToNextElement(int offset = 0)
        {
            ImGui.SetKeyboardFocusHere(offset);
        }

        public static Rect LastItemRect()
        {
            // The Rect is built from the last widget's top-left corner and its size, in ImGui
            // screen pixels.
            Vector2 position = ImGui.GetItemRectMin();
            Vector2 size = ImGui.GetItemRectSize();

            return new Rect(position, size);
        }

        public static bool IsPreviousFocused()
        {
            // Refers to the widget drawn just before this call; the console reads it right after
            // drawing its input field.
            return ImGui.IsItemFocused();
        }

        /// <summary>
        /// Creates "system" window that has no input
        /// </summary>
        /// <param name="windowName">Name of window</param>
        public static bool BeginWindow(string windowName)
        {
            // Only BeginWindow sets currentWindow, so a window opened with Begin does not trip
            // this check.
            if (currentWindow != null)
            {
                Debug.LogError("Window '" + currentWindow + "' was not closed but you are pushing new one. Use EndWindow before starting new window");
                return false;
            }

            currentWindow = windowName;
            // The window's ImGui ID, cast to int, becomes the starting point for PushControlID, so
            // field IDs restart at the same value each time this window is begun.
            controlID = (int)ImGui.GetID(windowName);

            return ImGui.Begin(NotNull(windowName));
        }

        public static bool BeginWindow(string windowName, ImGuiWindowFlags flags)
        {
            if (currentWindow != null)
            {
                Debug.LogError("Window '" + currentWindow + "' was not closed but you are pushing new one. Use EndWindow before starting new window");
                return false;
            }

            currentWindow = windowName;
            controlID = (int)ImGui.GetID(windowName);

            return ImGui.Begin(NotNull(windowName), flags);
        }

        /// <summary>
        /// Must be called after BeginWindow or Begin or it won't end window or crash
        /// </summary>
        public static void EndWindow()
        {
            ImGui.End();
            // Clearing the name lets the next BeginWindow pass its guard. Begin never sets it, so
            // after a Begin this leaves it null.
            currentWindow = null;
        }

        public static bool BeginPopup(string name)
        {
            return ImGui.BeginPopup(NotNull(name));
        }

        public static void EndPopup()
        {
            ImGui.EndPopup();
        }

        public static void ShowPopup(string name)
        {
            ImGui.OpenPopup(NotNull(name));
        }

        public static void SameLine(float offset = 0f, float spacing = -1f)
        {
            ImGui.SameLine(offset, spacing);
        }

        public static void SetScroll(float position)
        {
            ImGui.SetScrollHereY(position);
        }

        public static void NewLine()
        {
            ImGui.NewLine();
        }

        public static void SetStyleColor(ImGuiCol type, int color)
        {
            // The int overload goes through ColorUtils.FromHEX, while the uint overload hands the
            // value to ImGui unchanged. Each push stays on ImGui's color stack until
            // ClearStyleColor pops it.
            ImGui.PushStyleColor(type, ColorUtils.FromHEX(color));
        }

        public static void SetStyleColor(ImGuiCol type, uint color)
        {
            ImGui.PushStyleColor(type, color);
        }

        public static void ClearStyleColor()
        {
            ImGui.PopStyleColor();
        }

        /// <summary>
        /// Pushes onto ImGui's item-width stack; the width applies to the widgets that follow until
        /// ImGui.PopItemWidth is called.
        /// </summary>
        public static void NextWidth(float width)
        {
            ImGui.PushItemWidth(width);
        }

        public static void Label(string text)
        {
            ImGui.Text(NotNull(text));
        }

        public static unsafe void Label(NativeText text)
        {
            // An unallocated NativeText has no buffer to pass, so nothing is drawn.
            if (!text.IsCreated)
            {
                return;
            }

            // Hands the NativeText's bytes straight to ImGui without building a managed string.
            ImGuiNative.igText(text.GetUnsafePtr());
        }

        public static void LabelSelectable(string text)
        {
            // Shows the text as a read-only multiline input so it can be selected and copied, and
            // a transparent frame background makes it look like plain text. The box is the text
            // size plus 10 pixels each way, and the three pushes are popped in reverse order.
            ImGui.PushID(controlID++);
            ImGui.PushItemWidth(ImGui.GetWindowSize().x);
            ImGui.PushStyleColor(ImGuiCol.FrameBg, 0);
            ImGui.InputTextMultiline("", ref text, (uint)text.Length, ImGui.CalcTextSize(text) + new Vector2(10, 10), ImGuiInputTextFlags.ReadOnly);
            ImGui.PopStyleColor();
            ImGui.PopItemWidth();
            ImGui.PopID();
        }

        public static void LabelNoFormat(string text)
        {
            ImGui.TextUnformatted(NotNull(text));
        }

        public static void Label(string text, Color color)
        {
            ImGui.TextColored(color, NotNull(text));
        }

        public static void Label(string text, int color)
        {
            ImGui.TextColored(ColorUtils.FromHEX(color), NotNull(text));
        }

        public static void Label(string text, uint color, float width = float.NegativeInfinity)
        {
            // Negative infinity marks that no width was given. Only when a width is given is it
            // pushed before the text and popped after it.
            if (width != float.NegativeInfinity)
            {
                ImGui.PushItemWidth(width);
            }

            ImGui.TextColored(ColorUtils.FromHEX(color), NotNull(text));

            if (width != float.NegativeInfinity)
            {
                ImGui.PopItemWidth();
            }
        }

        public static float FloatField(float value)
        {
            // A null label becomes empty through NotNull, and the pushed control ID tells the
            // field apart from others.
            return FloatField(null, value);
        }

        public static float FloatField(string label, float value)
        {
            // The drag widget edits the local copy through ref, and the new value comes back only
            // as the return value, so callers must assign it.
            PushControlID();
            ImGui.DragFloat(NotNull(label), ref value);
            ImGui.PopID();
            return value;
        }

        public static float IntField(int value)
        {
            return IntField(null, value);
        }

        public static float IntField(string label, int value)
        {
            PushControlID();
            ImGui.DragInt(NotNull(label), ref value);
            ImGui.PopID();
            return value;
        }

        public static string TextField(string label, string value, int maxLength = 256)
        {
            value = NotNull(value);
            // maxLength is the buffer size ImGui may fill. The edited string comes back through
            // ref and is returned.
            ImGui.InputText(NotNull(label), ref value, (uint)maxLength);
            return value;
        }

        /// <summary>
        /// Placeholder callback that does nothing and returns 0; with CallbackCharFilter, a 0
        /// result keeps the typed character.
        /// </summary>
        static unsafe ImGuiInputTextCallback Dummy = (ImGuiInputTextCallbackData* ptr) => 0;

        /// <summary>
        /// .ClearOut if focus not captured
        /// </summary>
        public static unsafe bool TextField(string label, ref NativeText value, int maxLength = 255, ImGuiInputTextFlags flags = ImGuiInputTextFlags.None, string hint = null, ImGuiInputTextCallback callback = null)
        {
            // Example: flags containing CallbackHistory with no callback get Dummy, while flags
            // with only CallbackCompletion fall outside the mask and keep a null callback.
            if ((flags & textCallbacks) != 0 && callback == null)
            {
                callback = Dummy; //must not be null, when flags input text callback is set
            }

            // ImGui writes into the NativeText's memory directly, so this capacity is the byte
            // limit it is given. The console passes the current capacity, which leaves it
            // unchanged.
            value.Capacity = maxLength;

            label = NotNull(label);

            // ImGui hashes the label into the widget ID, so an empty label alone would collide
            // with other unlabeled fields. The pushed control ID, popped at the end under the same
            // condition, keeps them apart.
            if (label == "")
            {
                //Allocate some session just so it won't bug out
                ImGuiNative.igPushID_Int(controlID++);
            }

            // Encodes the label as a null-terminated UTF-8 string on the stack. The buffer holds
            // the UTF-8 byte count plus the terminator.
            int labelByteCount = System.Text.Encoding.UTF8.GetByteCount(label);
            byte* labelBytes = stackalloc byte[labelByteCount + 1];
            bool updated;
            int encodedLabelSize = System.Text.Encoding.UTF8.GetBytes(label, new System.Span<byte>(labelBytes, labelByteCount));
            labelBytes[encodedLabelSize] = (byte)'\0';

            // The hint is encoded the same way, and its stack buffer exists only inside this
            // branch, where igInputTextWithHint uses it.
            if (hint != null)
            {
                int hintByteCount = System.Text.Encoding.UTF8.GetByteCount(hint);
                byte* hintBytes = stackalloc byte[hintByteCount + 1];
                int encodedHintSize = System.Text.Encoding.UTF8.GetBytes(hint, new System.Span<byte>(hintBytes, hintByteCount));
                hintBytes[encodedHintSize] = (byte)'\0';

                updated = ImGuiNative.igInputTextWithHint(labelBytes, hintBytes, (byte*)value.GetUnsafePtr(), (uint)value.Capacity, flags, callback, null) != 0;
            }
            else
            {
                updated = ImGuiNative.igInputText(labelBytes, (byte*)value.GetUnsafePtr(), (uint)value.Capacity, flags, callback, null) != 0;
            }

            // ImGui changes the bytes but not the NativeText's length, so after an edit the length
            // becomes the index of the first zero byte. Example: the bytes h, i, 0 give a length
            // of 2.
            if (updated)
            {
                value.Length = value.IndexOf(0);
            }

            if (label == "")
            {
                ImGui.PopID();
            }

            return updated;
        }

        public static bool Button(string title)
        {
            return ImGui.Button(title);
        }

        static string NotNull(string s)
        {
            // ImGui is given an empty string in place of a null one.
            return s ?? "";
        }
    }
}
