// Stand-in for Unity's add-ons the scripts use (UI, TextMeshPro, Events, EventSystems, Input System, Rendering, DOTween,
// Cinemachine, StarterAssets): not the real packages. Tweens set their end value at once: there is no renderer.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList()) call();
        }

        // A copy whose listeners on copied objects call the copies, as Instantiate does with a button's wiring.
        internal UnityEvent Copy(System.Func<object, object> remap)
        {
            UnityEvent copy = new UnityEvent();
            foreach (UnityAction call in listeners)
                copy.listeners.Add(call.Target is Object ? (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), remap(call.Target), call.Method) : call);
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class InputField : Selectable
    {
        public string text = "";
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.InputSystem
{
    public class Vector2Control
    {
        internal Vector2 value;
        public Vector2 ReadValue() => value;
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control();
    }

    public class InputValue { }

    // Sends its actions as messages (OnClick, OnMiddleClick, OnCloseApp) to the components of its object.
    public class PlayerInput : MonoBehaviour
    {
        public string currentControlScheme = "KeyboardMouse";
        public void Send(string message)
        {
            foreach (Component c in gameObject.GetComponents<Component>()) StandIn.Call(c, message, new InputValue());
        }
    }
}

namespace UnityEngine.Rendering
{
    // Only so that the scripts' using directive resolves: they call nothing here.
    public enum ShadowCastingMode { Off, On }
}

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static void DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) => target.position = endValue;
        public static void DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) => target.localPosition = endValue;
        public static void DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) => target.sizeDelta = endValue;
        public static void DOPivot(this RectTransform target, Vector2 endValue, float duration) => target.pivot = endValue;
    }
}

namespace Cinemachine
{
    public class CinemachineBrain : Behaviour { }
    public class CinemachineVirtualCamera : Behaviour { }
}

namespace StarterAssets
{
    public class StarterAssetsInputs : MonoBehaviour
    {
        public Vector2 look;
    }
}
