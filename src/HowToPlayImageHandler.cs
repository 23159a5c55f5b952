/*
 * Steps through sprite resource names under HowToPlay/, shows each one on this object's UI2DSprite
 * and unloads the sprite it replaces. Filled and empty pip sprites mark which image is current.
 */
using UnityEngine;

public class HowToPlayImageHandler : MonoBehaviour
{
    public string[] HowToPlayImages = null;
    public Sprite PipFilledImage = null;
    public Sprite PipEmptyImage = null;
    public GameObject[] Pips = null;

    private int currentImage = 0;
    private int previousImage = 0;

    private UI2DSprite spriteComp = null;
    private Sprite currentSprite = null;

    void Start()
    {
        previousImage = currentImage = 0;
        spriteComp = gameObject.GetComponent<UI2DSprite>();
        // The sprite already on the component stands for image 0, and it is the one unloaded on
        // the first change.
        currentSprite = spriteComp.sprite2D;

        if(Pips.Length > 0)
        {
            UI2DSprite pip= Pips[currentImage].GetComponent<UI2DSprite>();
            pip.sprite2D = PipFilledImage;
        }
    }

    public void NextImage()
    {
        currentImage++;

        // Moving past either end clamps the index and returns without reloading.
        if( currentImage >= HowToPlayImages.Length)
        {
            currentImage = HowToPlayImages.Length - 1;
        }
    else
        {
            UpdateImage();
        }
    }

    public void PreviousImage()
    {
        currentImage--;

        if(currentImage < 0)
        {
            currentImage = 0;
        }

        else
        {
            UpdateImage();
        }
    }

    protected void UpdateImage()
    {
        if(HowToPlayImages.Length == 0)
        {
            return;
        }
   
        Sprite s = Resources.Load<Sprite>("HowToPlay/" + HowToPlayImages[currentImage]);
        spriteComp.sprite2D = s;
        Resources.UnloadAsset(currentSprite);
        currentSprite = s;

        // This is skipped when either index has no pip. For example, with 5 images and 3 pips,
        // going from 2 to 3 leaves pip 2 filled, yet previousImage still advances.
        if(currentImage < Pips.Length && previousImage < Pips.Length)
        {
            UI2DSprite oldPip  = Pips[previousImage].GetComponent<UI2DSprite>();
            UI2DSprite currentPip = Pips[currentImage].GetComponent<UI2DSprite>();

            oldPip.sprite2D = PipEmptyImage;
            currentPip.sprite2D = PipFilledImage;
        }

        previousImage = currentImage;
    }
}
