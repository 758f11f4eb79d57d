using UnityEngine;

/// <summary>
/// Hue-shifts sprites from a cached copy of their first textures, so repeated calls don't build on
/// each other's shifts.
/// </summary>
public class ColorShiftScript : MonoBehaviour
{
    [SerializeField] private SpriteRenderer[] _sprites = null;

    private Texture2D[] _textures;
    private Sprite[] _shiftedSprites;

    private void Init()
    {
        if (_sprites != null && _sprites.Length > 0)
        {
            _textures = new Texture2D[_sprites.Length];
            _shiftedSprites = new Sprite[_sprites.Length];
            for (int i = 0; i < _sprites.Length; i++)
            {
                // The source texture must be readable, or GetPixels throws.
                Texture2D tex = _sprites[i].sprite.texture;
                _textures[i] = new Texture2D(tex.width, tex.height);
                _textures[i].SetPixels( tex.GetPixels() );
            }
        }
    }

    public void SetHueRot( float value )
    {
        if( _textures == null )
        {
            Init();
        }

        // Calling this with no sprites throws, because Init leaves _textures null.
        int nSprites = _sprites.Length;
        for( int i = 0; i < nSprites; ++i )
        {
            HueRot( i, value );
        }
    }

    private void HueRot( int index, float value )
    {
        Color[] colors = _textures[index].GetPixels();
        for (int i = 0; i < colors.Length; i++)
        {
            float h; // hue
            float s; // saturation
            float v; // value

            Color.RGBToHSV(colors[i], out h, out s, out v);

            // The offset is in hue units of 0..1 and wraps around; for example 0.5 turns red into
            // cyan and magenta into green.
            h = Mathf.Repeat(h + value, 1f);

            Color convertedColor = Color.HSVToRGB(h, s, v);
            convertedColor.a = colors[i].a;
            colors[i] = convertedColor;
        }

        Texture2D tex = _sprites[index].sprite.texture;
        Texture2D newTex = new Texture2D(tex.width, tex.height);
        newTex.SetPixels(colors);
        // Every call makes a new texture and sprite from the cached pixels, and destroys the ones
        // the previous call made.
        newTex.Apply();

        // We need to create a new sprite because the existing sprite may not reflect the texture we've just changed
        Sprite shifted = Sprite.Create(newTex, new Rect( 0, 0, tex.width, tex.height ), Vector2.one * 0.5f );
        if (_shiftedSprites[index] != null)
        {
            Destroy(_shiftedSprites[index].texture);
            Destroy(_shiftedSprites[index]);
        }
        _sprites[index].sprite = _shiftedSprites[index] = shifted;
    }
}
