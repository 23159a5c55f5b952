// Stand-in for NGUI's UICamera: the camera that sends the UI's input events. Here the events
// come from the start: UICamera.Tap(target) is a finger pressing and lifting on the object,
// which gets OnPress(true), becomes the selected object, then gets OnPress(false) and OnClick,
// as NGUI sends them (any script on the object may take them; a UIButton runs its onClick);
// UICamera.Drag(target, delta) is a finger put on it, moved and lifted, which sends OnDrag in place
// of the click. An object that is inactive, or whose collider is off, can't be touched.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ControlScheme
    {
        Touch,
        Controller,
    }

    public static ControlScheme currentScheme = ControlScheme.Touch;

    // The camera of the UICamera that sent the last event, or was enabled last since.
    public static Camera currentCamera;

    private static GameObject s_Selected;

    // Selecting an object tells the one selected before, then the new one, with OnSelect.
    public static GameObject selectedObject
    {
        get { return s_Selected; }
        set
        {
            if (s_Selected == value)
                return;
            GameObject before = s_Selected;
            s_Selected = value;
            if (before != null)
                before.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            if (value != null)
                value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnEnable()
    {
        currentCamera = GetComponent<Camera>();
    }

    // A tap on the object; false when it can't be touched.
    public static bool Tap(GameObject target)
    {
        if (!Touch(target))
            return false;
        target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        selectedObject = target;
        if (target != null)
            target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        if (target != null)
            target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        return true;
    }

    // A finger put on the object, moved by delta (in the UI's units) and lifted; false when it
    // can't be touched.
    public static bool Drag(GameObject target, Vector2 delta)
    {
        if (!Touch(target))
            return false;
        target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        selectedObject = target;
        if (target != null)
            target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
        if (target != null)
            target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    // Whether a finger can touch the object; if so, the UI camera that sees it is the current one.
    private static bool Touch(GameObject target)
    {
        if (target == null || !target.activeInHierarchy)
            return false;
        Collider c = target.GetComponent<Collider>();
        Collider2D c2 = target.GetComponent<Collider2D>();
        if ((c != null && !c.enabled) || (c2 != null && !c2.enabled))
            return false;
        currentScheme = ControlScheme.Touch;
        // The UI camera that sees the object's layer sends the events.
        foreach (UICamera ui in FindObjectsOfType(typeof(UICamera)))
        {
            if (!ui.enabled)
                continue;
            Camera cam = ui.GetComponent<Camera>();
            if (cam != null && (cam.cullingMask & (1 << target.layer)) != 0)
            {
                currentCamera = cam;
                break;
            }
        }
        return true;
    }
}
