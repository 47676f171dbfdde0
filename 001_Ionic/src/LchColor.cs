/*
 * Holds a color as lightness, chroma and hue in degrees. It converts implicitly from a Unity Color
 * through Lab, and explicitly back to a Color with alpha 1 and no clamping. The hue and chroma
 * math matches ColorLab's ab_to_ch and ch_to_ab. Lerp mixes all three fields linearly.
 */
using UnityEngine;

public struct LchColor
{
    public float L;
    public float c;
    public float h;

    public LchColor(float _L, float _c, float _h)
    {
        L = _L;
        c = _c;
        h = _h;
    }

    public static implicit operator LchColor(Color c)
    {
        // r, g, b -> Remove gamma -> To XYZ -> To Lab
        float r = c.r;
        float g = c.g;
        float b = c.b;
        float rLin = r > 0.04045f ? Mathf.Pow((r + 0.055f) / 1.055f, 2.4f) : r / 12.92f;
        float gLin = g > 0.04045f ? Mathf.Pow((g + 0.055f) / 1.055f, 2.4f) : g / 12.92f;
        float bLin = b > 0.04045f ? Mathf.Pow((b + 0.055f) / 1.055f, 2.4f) : b / 12.92f;
        float xr = (rLin * 41.24f + gLin * 35.76f + bLin * 18.05f) / 95.047f;
        float yr = (rLin * 21.26f + gLin * 71.52f + bLin * 7.22f) / 100.0f;
        float zr = (rLin * 1.93f + gLin * 11.92f + bLin * 95.05f) / 108.883f;
        xr = xr > 0.008856f ? Mathf.Pow(xr, 1.0f / 3.0f) : 7.787f * xr + 0.1379f;
        yr = yr > 0.008856f ? Mathf.Pow(yr, 1.0f / 3.0f) : 7.787f * yr + 0.1379f;
        zr = zr > 0.008856f ? Mathf.Pow(zr, 1.0f / 3.0f) : 7.787f * zr + 0.1379f;
        float L = 116.0f*yr - 16f;
        float a = 500.0f*(xr - yr);
        float _b = 200.0f*(yr - zr);

        // To LCH
        float hr = Mathf.Atan2(_b, a);
        if (hr > 0)
        {
            hr = hr / Mathf.PI * 180f;
        }
        else
        {
            hr = 360f - Mathf.Abs(hr) / Mathf.PI * 180f;
        }
        float C = Mathf.Sqrt(a*a + _b*_b);

        return new LchColor(L, C, hr);
    }

    /// <summary>
    /// Any hue value works, because cos and sin repeat every 360. Output channels are not clamped,
    /// so an LCh value outside the sRGB gamut gives channels beyond 0..1.
    /// </summary>
    public static explicit operator Color(LchColor lch)
    {
        // To Lab -> To XYZ -> Restore gamma
        float a = Mathf.Cos(Mathf.Deg2Rad * lch.h) * lch.c;
        float b = Mathf.Sin(Mathf.Deg2Rad * lch.h) * lch.c;

        // From here on, the steps match LabColor's explicit conversion to Color.
        float cy = (lch.L + 16f) / 116f;
        float cx = a / 500f + cy;
        float cz = cy - b / 200f;
        cx = cx*cx*cx > 0.008856f ? cx*cx*cx : (cx - 0.1379f) / 7.787f;
        cy = cy*cy*cy > 0.008856f ? cy*cy*cy : (cy - 0.1379f) / 7.787f;
        cz = cz*cz*cz > 0.008856f ? cz*cz*cz : (cz - 0.1379f) / 7.787f;
        cx *= 0.95047f;
        cz *= 1.08883f;
        float r = cx*3.2406f + cy*-1.5372f + cz*-0.4986f;
        float g = cx*-0.9689f + cy*1.8758f + cz*0.0415f;
        float b_ = cx*0.0557f + cy*-0.204f + cz*1.057f;
        float rLin = r > 0.0031308f ? 1.055f*Mathf.Pow(r, 0.4166f) - 0.055f : 12.92f * r;
        float gLin = g > 0.0031308f ? 1.055f*Mathf.Pow(g, 0.4166f) - 0.055f : 12.92f * g;
        float bLin = b_ > 0.0031308f ? 1.055f*Mathf.Pow(b_, 0.4166f) - 0.055f : 12.92f * b_;
        return new Color(rLin, gLin, bLin);
    }

    public static LchColor Lerp(LchColor lch1, LchColor lch2, float factor)
    {
        LchColor lch;
        lch.L = (1 - factor) * lch1.L + lch2.L * factor;
        lch.c = (1 - factor) * lch1.c + lch2.c * factor;
        // Hue is mixed as a plain number with no wrap, so hues 350 and 10 at factor 0.5 give 180.
        // ColorLab.LerpLch takes the shorter arc for the same inputs and gives 360.
        lch.h = (1 - factor) * lch1.h + lch2.h * factor;
        return lch;
    }
}
