/*
 * Filters UI raycasts so that clicks register only on opaque pixels of the Image's sprite. The
 * canvas raycaster calls IsRaycastLocationValid for each candidate point. The method converts the
 * screen point to coordinates measured from the rect's bottom-left corner, maps them to a texture
 * pixel according to the Image type, and tests that pixel's alpha. Start caches the Image, so
 * queries depend on Start having run first.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (RectTransform))]
[RequireComponent (typeof (Image))]
public class CustomShapeButton : MonoBehaviour, ICanvasRaycastFilter
{
    private Image _image;
    private Sprite _sprite;

    void Start()
    {
        _image = GetComponent<Image>();
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        _sprite = _image.sprite;

        var r = (RectTransform)transform;
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(r, sp, eventCamera, out localPos);
        // ScreenPointToLocalPointInRectangle returns coordinates relative to the pivot. Adding
        // pivot times size moves the origin to the bottom-left corner: with width 200 and pivot
        // 0.5, a local x of -100 becomes p.x 0.
        Vector2 p = new Vector2(localPos.x + (r.pivot.x * r.rect.width), localPos.y + (r.pivot.y * r.rect.height));

        Rect spriteRect = _sprite.textureRect;
        Rect rect = r.rect;

        int tx = 0, ty = 0;
        switch (_image.type)
        {
            case Image.Type.Sliced:

                Vector4 border = _sprite.border;

                // Border zones map one to one onto sprite pixels, and the middle zone is
                // stretched. For a rect width of 300, borders of 20, a sprite width of 100 and p.x
                // 160, the result is 20 + 140/260*60 ≈ 52.3, floored to 52 past spriteRect.x.
                if (p.x < border.x)
                {
                    tx = Mathf.FloorToInt(spriteRect.x + p.x);
                }
                else if (p.x > rect.width - border.z)
                {
                    tx = Mathf.FloorToInt(spriteRect.x + spriteRect.width - (rect.width - p.x));
                }
                else
                {
                    tx = Mathf.FloorToInt(spriteRect.x + border.x + ((p.x - border.x) / (rect.width - border.x - border.z) * (spriteRect.width - border.x - border.z)));
                }

                if (p.y < border.y)
                {
                    ty = Mathf.FloorToInt(spriteRect.y + p.y);
                }
                else if (p.y > rect.height - border.w)
                {
                    ty = Mathf.FloorToInt(spriteRect.y + spriteRect.height - (rect.height - p.y));
                }
                else
                {
                    ty = Mathf.FloorToInt(spriteRect.y + border.y + ((p.y - border.y) / (rect.height - border.y - border.w) * (spriteRect.height - border.y - border.w)));
                }

                break;

            case Image.Type.Simple:
            default:
                // Simple and every other type scale linearly across the whole sprite: p.x 50 in a
                // 200-wide rect over a 64-wide sprite gives pixel 16 past spriteRect.x.
                tx = Mathf.FloorToInt(spriteRect.x + (spriteRect.width * p.x) / rect.width);
                ty = Mathf.FloorToInt(spriteRect.y + (spriteRect.height * p.y) / rect.height);

                break;
        }

        try
        {
            // GetPixel throws UnityException when the texture is not readable. The catch logs the
            // error, rejects the hit and destroys this component, so this filter no longer runs.
            Color color = _sprite.texture.GetPixel(tx, ty);
            return color.a > 0;
        }
        catch (UnityException)
        {
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
            Destroy(this);
            return false;
        }
    }
}
