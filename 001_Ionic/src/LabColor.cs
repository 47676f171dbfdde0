/*
 * Holds a color as CIE Lab components, with conversions to and from Unity's Color and a
 * component-wise blend. Converting from Color is implicit and repeats ColorLab's sRGB-to-Lab
 * steps. Converting back is explicit and does no clamping, so out-of-gamut Lab values can give
 * channels below 0 or above 1. The returned color always has alpha 1.
 */
using UnityEngine;

public struct LabColor
{
    public float L;
    public float a;
    public float b;

    public LabColor(float _L, float _a, float _b)
    {
        L = _L;
        a = _a;
        b = _b;
    }

    /// <summary>
    /// Input alpha is dropped. For pure red (1,0,0), every linear term is 1, giving xr ≈ 0.434, yr
    /// = 0.2126 and zr ≈ 0.0177 before the cube root.
    /// </summary>
    public static implicit operator LabColor(Color c)
    {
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
        return new LabColor(116.0f*yr - 16f, 500.0f*(xr - yr), 200.0f*(yr - zr));
    }

    /// <summary>
    /// This conversion is explicit because channels are not clamped: a Lab value outside the sRGB
    /// gamut yields channels beyond 0..1. The three-argument Color constructor sets alpha to 1.
    /// </summary>
    public static explicit operator Color(LabColor lab)
    {
        float cy = (lab.L + 16f) / 116f;
        float cx = lab.a / 500f + cy;
        float cz = cy - lab.b / 200f;
        cx = cx * cx * cx > 0.008856f ? cx * cx * cx : (cx - 0.1379f) / 7.787f;
        cy = cy * cy * cy > 0.008856f ? cy * cy * cy : (cy - 0.1379f) / 7.787f;
        cz = cz * cz * cz > 0.008856f ? cz * cz * cz : (cz - 0.1379f) / 7.787f;
        cx *= 0.95047f;
        cz *= 1.08883f;
        float r = cx * 3.2406f + cy * -1.5372f + cz * -0.4986f;
        float g = cx * -0.9689f + cy * 1.8758f + cz * 0.0415f;
        float b = cx * 0.0557f + cy * -0.204f + cz * 1.057f;
        float rLin = r > 0.0031308f ? 1.055f * Mathf.Pow(r, 0.4166f) - 0.055f : 12.92f*r;
        float gLin = g > 0.0031308f ? 1.055f * Mathf.Pow(g, 0.4166f) - 0.055f : 12.92f*g;
        float bLin = b > 0.0031308f ? 1.055f * Mathf.Pow(b, 0.4166f) - 0.055f : 12.92f*b;
        return new Color(rLin, gLin, bLin);
    }

    /// <summary>
    /// Each component is mixed linearly and the factor is not clamped. At factor 0.25 the result
    /// takes 75% of lab1 and 25% of lab2.
    /// </summary>
    public static LabColor Lerp(LabColor lab1, LabColor lab2, float factor)
    {
        LabColor lab;
        lab.L = (1 - factor) * lab1.L + lab2.L*factor;
        lab.a = (1 - factor) * lab1.a + lab2.a * factor;
        lab.b = (1 - factor) * lab1.b + lab2.b * factor;
        return lab;
    }
}
