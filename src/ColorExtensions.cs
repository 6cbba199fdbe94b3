/*
 * Builds Color values from 0–255 integer channels, from hue/saturation/value, or at random. The
 * Color being extended is ignored, so each call matters only for its return value.
 */
using UnityEngine;

public static class ColorExtensions
{
    public static Color ColorFromRGB(this Color color, int r, int g, int b, int a)
    {
        float _r = 0f;
        float _g = 0f;
        float _b = 0f;
        float _a = 0f;

        // Dividing by 255 maps 0–255 onto Unity's 0–1 range, and values outside 0–255 are not
        // clamped here.
        _r = ((float)r) / 255;
        _g = ((float)g) / 255;
        _b = ((float)b) / 255;
        _a = ((float)a) / 255;

        return new Color(_r, _g, _b, _a);
    }

    public static Color ColorFromHSV(this Color color, int h, float s, float v)
    {
        // s and v inputs must be normalized in a range of 0.0 ~ 1.0f
        // h input is normal in range of 0 ~ 360

        if (s < 0) s = 0;
        // Only s and v are clamped into 0–1, while h is used as given.
        if (v < 0) v = 0;
        if (s > 1f) s = 1f;
        if (v > 1f) v = 1f;

        float saturation = s;
        float bright = v;
        float hue = h;
        float hh, p, q, t, ff;
        long i;

        float _r, _g, _b;

        // The hue is reduced mod 360 and split into six 60-degree sectors, where i is the sector
        // and ff the position inside it. For h = 150, hh = 2.5, so i = 2 and ff = 0.5, and the
        // switch gives red p, green bright and blue t.
        hh = hue % 360;
        hh /= 60f;
        i = (long)hh;
        ff = hh - i;

        // p is the lowest channel level, q falls across the sector and t rises across it. The
        // switch decides which channel receives each one.
        p = bright * (1f - saturation);
        q = bright * (1f - (saturation * ff));
        t = bright * (1f - (saturation * (1f - ff)));

        switch (i)
        {
            case 0:
                _r = bright;
                _g = t;
                _b = p;
                break;
            case 1:
                _r = q;
                _g = bright;
                _b = p;
                break;
            case 2:
                _r = p;
                _g = bright;
                _b = t;
                break;
            case 3:
                _r = p;
                _g = q;
                _b = bright;
                break;
            case 4:
                _r = t;
                _g = p;
                _b = bright;
                break;
            default:		// case 5:
                _r = bright;
                _g = p;
                _b = q;
                break;
        }

        return new Color(_r, _g, _b, 1);
    }

    public static Color RandomColor(this Color color)
    {
        float _r = 0f;
        float _g = 0f;
        float _b = 0f;
        float _a = 0f;

        // Because 256 is excluded, each channel, alpha included, takes one of 256 evenly spaced
        // values from 0 to 1.
        _r = Random.Range(0, 256) / 255f;
        _g = Random.Range(0, 256) / 255f;
        _b = Random.Range(0, 256) / 255f;
        _a = Random.Range(0, 256) / 255f;

        return new Color(_r, _g, _b, _a);
    }
}
