/*
 * Blends two Unity colors in a chosen color space. Lerp reads the LerpMode and sends the work to a
 * CIE Lab blend, an LCh blend or Unity's own RGB Color.Lerp. Both managed paths convert each input
 * from sRGB to Lab, mix the components with the same factor, convert back, and clamp each channel
 * to 0..1. Alpha is always mixed linearly, on its own. A separate path packs colors into 32-bit
 * RGBA integers and hands them to a native LerpLAB routine, and the class keeps no state.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public static class ColorLab
{
    /// <summary>
    /// The native routine takes two colors packed as LerpLab_Win32 builds them, with red in the top
    /// byte and alpha in the lowest byte, and its result is unpacked with the same layout.
    /// </summary>
    [DllImport("ColorLab", EntryPoint = "LerpLAB")]
    private static extern uint LerpDLL(uint a32, uint b32, float f);

    public enum LerpMode { Lab, Lch, RGB }

    /// <summary>
    /// Undoes the sRGB gamma on each channel and mixes the result into XYZ. It then applies the
    /// cube root above the 0.008856 knee and a linear segment below it. White (1,1,1) gives L near
    /// 100 with a and b near 0, and black gives L near 0. Input alpha is ignored.
    /// </summary>
    private static void RGB_to_Lab(Color c, out float _L, out float _a, out float _b)
    {
        float r = c.r;
        float g = c.g;
        float b = c.b;
        float rLin = r > 0.04045f ? Mathf.Pow((r + 0.055f) / 1.055f, 2.4f) : r / 12.92f;
        float gLin = g > 0.04045f ? Mathf.Pow((g + 0.055f) / 1.055f, 2.4f) : g / 12.92f;
        float bLin = b > 0.04045f ? Mathf.Pow((b + 0.055f) / 1.055f, 2.4f) : b / 12.92f;
        // The XYZ coefficients are in percent, and each row is divided by the reference white's
        // percent value, so white gives a ratio of about 1 on every axis.
        float xr = (rLin * 41.24f + gLin*35.76f + bLin * 18.05f) / 95.047f;
        float yr = (rLin * 21.26f + gLin * 71.52f + bLin * 7.22f) / 100.0f;
        float zr = (rLin * 1.93f + gLin * 11.92f + bLin * 95.05f) / 108.883f;
        xr = xr > 0.008856f ? Mathf.Pow(xr, 1.0f / 3.0f) : 7.787f * xr + 0.1379f;
        yr = yr > 0.008856f ? Mathf.Pow(yr, 1.0f / 3.0f) : 7.787f * yr + 0.1379f;
        zr = zr > 0.008856f ? Mathf.Pow(zr, 1.0f / 3.0f) : 7.787f * zr + 0.1379f;
        _L = 116.0f * yr - 16f;
        _a = 500.0f * (xr - yr);
        _b = 200.0f * (yr - zr);
    }

    /// <summary>
    /// Inverts RGB_to_Lab step by step. The 0.4166 exponent is close to 1/2.4. A Lab value outside
    /// the sRGB gamut gives linear channels below 0 or above 1, and the final clamp pins them. For
    /// example, a negative r becomes 12.92*r and then 0.
    /// </summary>
    private static void Lab_to_RGB(float _L, float _a, float _b, out float _R, out float _G, out float _B)
    {
        float cy = (_L + 16f) / 116f;
        float cx = _a / 500f + cy;
        float cz = cy - _b / 200f;

        // Each term is cubed back above the knee, and below it the linear segment is inverted
        // instead.
        cx = cx * cx * cx > 0.008856f ? cx * cx * cx : (cx - 0.1379f) / 7.787f;
        cy = cy * cy * cy > 0.008856f ? cy * cy * cy : (cy - 0.1379f) / 7.787f;
        cz = cz * cz * cz > 0.008856f ? cz * cz * cz : (cz - 0.1379f) / 7.787f;

        cx *= 0.95047f;
        cz *= 1.08883f;

        float r = cx * 3.2406f + cy * -1.5372f + cz * -0.4986f;
        float g = cx * -0.9689f + cy * 1.8758f + cz * 0.0415f;
        float b = cx * 0.0557f + cy * -0.204f + cz * 1.057f;
        float rLin = r > 0.0031308f ? 1.055f * Mathf.Pow(r, 0.4166f) - 0.055f : 12.92f * r;
        float gLin = g > 0.0031308f ? 1.055f * Mathf.Pow(g, 0.4166f) - 0.055f : 12.92f * g;
        float bLin = b > 0.0031308f ? 1.055f * Mathf.Pow(b, 0.4166f) - 0.055f : 12.92f * b;
        _R = Mathf.Clamp01(rLin);
        _G = Mathf.Clamp01(gLin);
        _B = Mathf.Clamp01(bLin);
    }

    /// <summary>
    /// Turns a and b into polar form. Chroma is the distance from the gray axis, and hue is in
    /// degrees within (0, 360]. Atan2 gives (-π, π], and non-positive angles are moved up by 360,
    /// so a=0, b=-1 gives 270. A hue of exactly 0, including a gray with a=b=0, comes out as 360.
    /// </summary>
    private static void ab_to_ch(float a, float b, out float _c, out float _h)
    {
        _c = Mathf.Sqrt(a * a + b * b);
        _h = Mathf.Atan2(b, a);
        if (_h > 0)
        {
            _h = _h / Mathf.PI * 180f;
        }
        else
        {
            _h = 360f - Mathf.Abs(_h) / Mathf.PI * 180f;
        }
    }

    /// <summary>
    /// Any h in degrees works here, because cos and sin repeat every 360.
    /// </summary>
    private static void ch_to_ab(float c, float h, out float _a, out float _b)
    {
        _a = Mathf.Cos(Mathf.Deg2Rad * h) * c;
        _b = Mathf.Sin(Mathf.Deg2Rad * h) * c;
    }


    /// <summary>
    /// The Lab and Lch modes pass the factor through unclamped. The default branch also handles RGB
    /// and goes to Color.Lerp, which clamps the factor to 0..1.
    /// </summary>
    public static Color Lerp(Color a, Color b, float factor, LerpMode lm = LerpMode.Lab)
    {
        switch (lm)
        {
            case LerpMode.Lab: return LerpLab(a, b, factor);
            case LerpMode.Lch: return LerpLch(a, b, factor);
            default: return Color.Lerp(a, b, factor);
        }
    }

    public static Color LerpLab(Color a, Color b, float factor)
    {
        float aL, aa, ab;
        RGB_to_Lab(a, out aL, out aa, out ab);

        float bL, ba, bb;
        RGB_to_Lab(b, out bL, out ba, out bb);

        // Factor 0 returns a's components and factor 1 returns b's. Values outside 0..1
        // extrapolate, and Lab_to_RGB then clamps the channels.
        float L = (1 - factor) * aL + bL * factor;
        float aa_ = (1 - factor) * aa + ba * factor;
        float ab_ = (1 - factor) * ab + bb * factor;

        float aR, aG, aB;
        Lab_to_RGB(L, aa_, ab_, out aR, out aG, out aB);

        // alpha, yup
        float al = (1 - factor) * a.a + b.a * factor;

        return new Color(aR, aG, aB, al);
    }

    /// <summary>
    /// Mixes chroma and hue separately, instead of a and b. Two opposite hues with equal chroma
    /// keep that chroma at 0.5, where the plain Lab blend would pass through gray.
    /// </summary>
    public static Color LerpLch(Color a, Color b, float factor)
    {
        float L, aa, ab;
        RGB_to_Lab(a, out L, out aa, out ab);

        float bL, ba, bb;
        RGB_to_Lab(b, out bL, out ba, out bb);

        float ac, ah;
        ab_to_ch(aa, ab, out ac, out ah);

        float bc, bh;
        ab_to_ch(ba, bb, out bc, out bh);

        // lerp
        float newL = (1 - factor) * L + bL * factor;
        float newc = (1 - factor) * ac + bc * factor;
        // Hue goes along the shorter arc, so hues 350 and 10 at factor 0.5 give 0, not 180.
        float dh = bh - ah;
        if (dh > 180f) dh -= 360f;
        else if (dh < -180f) dh += 360f;
        // newh can fall outside 0..360: 350 toward 10 at 0.5 gives 360. No wrap is needed, because
        // ch_to_ab uses cos and sin.
        float newh = ah + dh * factor;

        float nta, ntb;
        ch_to_ab(newc, newh, out nta, out ntb);

        float aR, aG, aB;
        Lab_to_RGB(newL, nta, ntb, out aR, out aG, out aB);

        // alpha, yup
        float al = (1 - factor) * a.a + b.a * factor;

        return new Color(aR, aG, aB, al);
    }

    /// <summary>
    /// Runs the same blend through the native routine. Each channel is scaled by 255 and truncated,
    /// so 0.5 becomes 127. The four bytes are packed with red highest, and the result is unpacked
    /// the same way and divided by 255.
    /// </summary>
    private static Color LerpLab_Win32(Color a, Color b, float factor)
    {
        uint c_a = ((uint)(a.r * 255) << 24) | ((uint)(a.g * 255) << 16) | ((uint)(a.b * 255) << 8) | (uint)(a.a * 255);
        uint c_b = ((uint)(b.r * 255) << 24) | ((uint)(b.g * 255) << 16) | ((uint)(b.b * 255) << 8) | (uint)(b.a * 255);
        uint c_r = LerpDLL(c_a, c_b, factor);
        float r = ((c_r & 0xFF000000) >> 24) / 255f;
        float g = ((c_r & 0x00FF0000) >> 16) / 255f;
        float b_ = ((c_r & 0x0000FF00) >> 8) / 255f;
        float a_ = ((c_r & 0x000000FF) >> 0) / 255f;
        return new Color(r, g, b_, a_);
    }
}
