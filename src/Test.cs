using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Test for making a polygon fill coloring mechanism
/// </summary>
public class Test : MonoBehaviour {

    public SpriteRenderer spriteRenderer;

    Queue<TwoDPoint> mFloodFillQueue = new Queue<TwoDPoint>();

    List<ColorField> mColorFields = new List<ColorField>();

    //Controls which pixels have already been iterated
    bool[,] mProcessedPixel;

    // Textures
    Texture2D mOriginalLogo;
    Texture2D mSimplifiedLogo;

    // Color array for simplified texture
    Color32[,] mSimplifiedTexturePixels;

    // Color to fill to
    Color32 mColorToReplace;

    // Use this for initialization
    void Start() {
        MessageKit.addObserver((int)Events.ButtonEvents.NewGame, OnNewGame);
        MessageKit.addObserver((int)Events.ButtonEvents.FloodFill, OnFloodFill);
    }

    void OnDestroy()
    {
        MessageKit.removeObserver((int)Events.ButtonEvents.NewGame, OnNewGame);
        MessageKit.removeObserver((int)Events.ButtonEvents.FloodFill, OnFloodFill);
    }

    // Update is called once per frame
    void Update() {

        if(Input.GetKeyUp(KeyCode.A))
        {
            OnNewGame();
        }

        if(Input.GetKeyUp(KeyCode.S))
        {
            FloodFill();
        }
    }

    void OnFloodFill()
    {
        FloodFill();
    }

    void OnNewGame()
    {
        // Get the logo original
        mOriginalLogo = Resources.Load("shellsimple") as Texture2D;
        // Get dimensions
        int texWidth = mOriginalLogo.width;
        int texHeight = mOriginalLogo.height;

        mProcessedPixel = new bool [texWidth, texHeight];

        // The last new game's texture and sprite are let go of before new ones are made.
        if (mSimplifiedLogo != null)
        {
            Destroy(spriteRenderer.sprite);
            Destroy(mSimplifiedLogo);
        }

        // Set up a new logo texture
        mSimplifiedLogo = new Texture2D(texWidth, texHeight);
        // Get the original texture's pixels
        Color32[] originalTexPixels = mOriginalLogo.GetPixels32();

        // The array of all the simplified colors
        Color32[,] processedpixels = new Color32[texWidth, texHeight];

        // Copy all pixels into the two-dimensional array
        for (int y = 0; y < texHeight; y++)
        {
            for (int x = 0; x < texWidth; x++)
            {
                // Indexed [x, y], as the array is sized and as GetConnectedPixels reads it.
                processedpixels[x, y] = originalTexPixels[y * texWidth + x];
            }
        }

        mSimplifiedTexturePixels = processedpixels;

        // Rebuilds the flat row-major array from the 2D copy; index % texWidth gives the column and
        // index / texWidth gives the row.
        for (int index = 0; index < texWidth * texHeight; index++)
        {
            originalTexPixels[index] = processedpixels[index % texWidth, index / texWidth];
        }

        mSimplifiedLogo.SetPixels32(originalTexPixels);
        // Point filtering keeps the flat colour regions sharp when the sprite is scaled.
        mSimplifiedLogo.filterMode = FilterMode.Point;
        mSimplifiedLogo.Apply();

        // The pivot at 0.5, 0.5 centres the sprite on its transform.
        spriteRenderer.sprite = Sprite.Create(mSimplifiedLogo, new Rect(0.0f, 0.0f, texWidth, texHeight), new Vector2(0.5f, 0.5f));
    }

    void FloodFill()
    {
        // Nothing to fill before OnNewGame has loaded the logo and its pixel arrays.
        if (mOriginalLogo == null)
            return;
        int texWidth = mOriginalLogo.width;
        int texHeight = mOriginalLogo.height;

        Color32[] updated_texturedata = new Color32[texWidth * texHeight];

        // The seed is fixed at 256, 256, so the texture must be larger than 256 in both dimensions
        // or the seed is out of range.
        List<TwoDPoint> filling_pixels = GetConnectedPixels(256, 256);
        for(int i = 0; i < filling_pixels.Count; i++)
        {
            mSimplifiedTexturePixels[filling_pixels[i].x, filling_pixels[i].y] = Color.black;
        }

        // Flattens back in the same row order OnNewGame used, so SetPixels32 receives a
        // width*height array.
        for (int i = 0; i < texWidth * texHeight; i++)
        {
            updated_texturedata[i] = mSimplifiedTexturePixels[i % texWidth, i / texWidth];
        }

        mSimplifiedLogo.SetPixels32(updated_texturedata);
        mSimplifiedLogo.Apply();
    }

    /// <summary>
    /// Gets every pixel connected to the pixel at x, y
    /// This method does not account for out of bounds x and y
    /// </summary>
    List<TwoDPoint> GetConnectedPixels(int x, int y)
    {
        List<TwoDPoint> connectedPixels = new List<TwoDPoint>();

        Color32 colorOfPixel = mSimplifiedTexturePixels[x, y];

        int texWidth = mOriginalLogo.width;
        int texHeight = mOriginalLogo.height;

        // The processed flags are cleared for every call, so each fill starts fresh. This is
        // O(width*height) even for small regions.
        for (int _x = 0; _x < texWidth; _x++)
        {
            for (int _y = 0; _y < texHeight; _y++)
            {
                mProcessedPixel[_x, _y] = false;
            }
        }
        mFloodFillQueue.Clear();
        mFloodFillQueue.Enqueue(new TwoDPoint(x, y));
        // A pixel is marked when it is queued, not when it is dequeued, so no pixel is enqueued
        // twice.
        mProcessedPixel[x, y] = true;

        while (mFloodFillQueue.Count > 0)
        {
            TwoDPoint fillPixelPoint = mFloodFillQueue.Dequeue();

            // Neighbours of a different colour are dequeued but neither added nor expanded, so
            // they form the region's border.
            if(GameUtils.IsSameColor(mSimplifiedTexturePixels[fillPixelPoint.x, fillPixelPoint.y], colorOfPixel))
            {
                connectedPixels.Add(fillPixelPoint);
                if (fillPixelPoint.x > 0 && !mProcessedPixel[fillPixelPoint.x - 1, fillPixelPoint.y])
                {
                    mProcessedPixel[fillPixelPoint.x - 1, fillPixelPoint.y] = true;
                    mFloodFillQueue.Enqueue(new TwoDPoint(fillPixelPoint.x - 1, fillPixelPoint.y));
                }
                // GetUpperBound gives the last valid index, width-1, so x+1 stays in range.
                if (fillPixelPoint.x < mSimplifiedTexturePixels.GetUpperBound(0) && !mProcessedPixel[fillPixelPoint.x + 1, fillPixelPoint.y])
                {
                    mProcessedPixel[fillPixelPoint.x + 1, fillPixelPoint.y] = true;
                    mFloodFillQueue.Enqueue(new TwoDPoint(fillPixelPoint.x + 1, fillPixelPoint.y));
                }
                if (fillPixelPoint.y > 0 && !mProcessedPixel[fillPixelPoint.x, fillPixelPoint.y - 1])
                {
                    mProcessedPixel[fillPixelPoint.x, fillPixelPoint.y - 1] = true;
                    mFloodFillQueue.Enqueue(new TwoDPoint(fillPixelPoint.x, fillPixelPoint.y - 1));
                }
                if (fillPixelPoint.y < mSimplifiedTexturePixels.GetUpperBound(1) && !mProcessedPixel[fillPixelPoint.x, fillPixelPoint.y + 1])
                {
                    mProcessedPixel[fillPixelPoint.x, fillPixelPoint.y + 1] = true;
                    mFloodFillQueue.Enqueue(new TwoDPoint(fillPixelPoint.x, fillPixelPoint.y + 1));
                }
            }

        }

        return connectedPixels;
    }

    private void FindColorFields()
    {
        mColorFields.Clear();
    }


    public class ColorField
    {
        Color32 color;

        List<TwoDPoint> listOfPixels;
    }

    void OnPlayClicked()
    {
    }
}
