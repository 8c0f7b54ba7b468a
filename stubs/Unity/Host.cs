// Stand-in for the Unity engine's input: the host (a test or the example) delivers a click, a toggle,
// a slider value or typed text to a named object, only when it is active and interactable.
using System;
using System.Linq;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>The last object, active or not, whose path ends with the given "Name" or "Parent/Name".</summary>
        public static GameObject Find(string path)
        {
            return GameObject.AllObjects().LastOrDefault(g => PathOf(g).EndsWith("/" + path));
        }

        public static string PathOf(GameObject go)
        {
            string path = "";
            for (Transform t = go.transform; t != null; t = t.parent) path = "/" + t.name + path;
            return path;
        }

        private static T Target<T>(string path) where T : Selectable
        {
            T target = GameObject.AllObjects().Where(g => g.activeInHierarchy && PathOf(g).EndsWith("/" + path))
                .Select(g => g.GetComponent<T>()).LastOrDefault(c => c != null);
            if (target == null) throw new InvalidOperationException("no active " + typeof(T).Name + " named " + path);
            if (!target.IsInteractable()) throw new InvalidOperationException(path + " is not interactable");
            return target;
        }

        public static void Click(string path)
        {
            Selectable s = Target<Selectable>(path);
            if (s is Button b) b.onClick.Invoke();
            else if (s is Toggle t) t.isOn = !t.isOn;
            else throw new InvalidOperationException(path + " can't be clicked");
        }

        /// <summary>A pointer click on the active object's click handler (a component that is no Selectable).</summary>
        public static void PointerClick(string path)
        {
            GameObject go = GameObject.AllObjects().LastOrDefault(g => g.activeInHierarchy && PathOf(g).EndsWith("/" + path));
            var handler = go?.GetComponent<EventSystems.IPointerClickHandler>();
            if (handler == null) throw new InvalidOperationException("no active click handler named " + path);
            handler.OnPointerClick(new EventSystems.PointerEventData { position = Input.mousePosition });
        }

        public static void SetToggle(string path, bool on) => Target<Toggle>(path).isOn = on;

        public static void SetSlider(string path, float value) => Target<Slider>(path).value = value;

        public static void Type(string path, string text)
        {
            TMP_InputField field = Target<TMP_InputField>(path);
            field.text = text;
            field.onEndEdit.Invoke(field.text);
        }

        public static void Select(string path, int index) => Target<TMP_Dropdown>(path).value = index;

        /// <summary>Presses a mouse button at a screen point; overUI tells whether a UI object is under it.</summary>
        public static void MouseDown(int button, Vector3 screenPos, bool overUI = false)
        {
            MouseMove(screenPos, overUI);
            Input.s_Down[button] = true;
        }

        public static void MouseUp(int button) => Input.s_Up[button] = true;

        public static void MouseMove(Vector3 screenPos, bool overUI = false)
        {
            Input.mousePosition = screenPos;
            Input.s_OverUI = overUI;
        }
    }
}
