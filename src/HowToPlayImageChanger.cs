/*
 * Passes next and previous image requests on to the HowToPlayImageHandler of the assigned object.
 * The handler is found once in Start, and calls do nothing if the object or the handler is
 * missing.
 */
using UnityEngine;

public class HowToPlayImageChanger : MonoBehaviour
{
    public GameObject HowToPlayObject = null;

    private HowToPlayImageHandler ImageHandler = null;

    void Start()
    {
        if (HowToPlayObject != null)
        {
            ImageHandler = HowToPlayObject.GetComponent<HowToPlayImageHandler>();
        }

    }

    public void NextImage()
    {
        if (ImageHandler != null)
        {
            ImageHandler.NextImage();
        }
    }

    public void PreviousImage()
    {
        if (ImageHandler != null)
        {
            ImageHandler.PreviousImage();
        }
    }
}
