/*
 * Checks ColorLab's colour blending and the LabColor and LchColor conversions on fixed colours,
 * with the Near helper comparing each channel within a tolerance. The assembly attribute below
 * turns off parallel runs for every test class in the assembly, so tests that reset shared statics
 * such as PlayerPrefs and GlobalManager.Instance never run at the same time.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ColorLabTests
{
    /// <summary>
    /// Alpha is checked as well as the colour channels, and the default tolerance of 0.002 is small
    /// enough to tell apart results that differ only in the third decimal.
    /// </summary>
    static void Near(Color expected, Color actual, float tolerance = 0.002f)
    {
        Assert.InRange(actual.r, expected.r - tolerance, expected.r + tolerance);
        Assert.InRange(actual.g, expected.g - tolerance, expected.g + tolerance);
        Assert.InRange(actual.b, expected.b - tolerance, expected.b + tolerance);
        Assert.InRange(actual.a, expected.a - tolerance, expected.a + tolerance);
    }

    [Theory]
    [InlineData(ColorLab.LerpMode.Lab)]
    [InlineData(ColorLab.LerpMode.Lch)]
    [InlineData(ColorLab.LerpMode.RGB)]
    public void LerpEndsAtItsColoursAndBlendsAlphaLinearly(ColorLab.LerpMode mode)
    {
        Color a = new Color(0.9f, 0.2f, 0.1f, 1f);
        Color b = new Color(0.1f, 0.3f, 0.8f, 0f);
        Near(a, ColorLab.Lerp(a, b, 0f, mode));
        Near(b, ColorLab.Lerp(a, b, 1f, mode));
        // Alpha goes from 1 to 0, so every mode must give 0.5 at the halfway point, rounded to
        // three decimals, whatever it does to the colour channels.
        Assert.Equal(0.5f, ColorLab.Lerp(a, b, 0.5f, mode).a, 3);
    }

    [Fact]
    public void LabAndLchMidpointsDifferFromRgb()
    {
        Color red = new Color(1f, 0f, 0f);
        Color blue = new Color(0f, 0f, 1f);
        // In RGB the halfway point is the plain average of the channels: (1 + 0) / 2 for red and
        // blue, 0 for green.
        Near(new Color(0.5f, 0f, 0.5f), ColorLab.Lerp(red, blue, 0.5f, ColorLab.LerpMode.RGB));
        Color lab = ColorLab.Lerp(red, blue, 0.5f, ColorLab.LerpMode.Lab);
        Color lch = ColorLab.Lerp(red, blue, 0.5f, ColorLab.LerpMode.Lch);
        // Lab keeps the midpoint lighter than RGB's dark purple; Lch goes the shorter way round the
        // hue circle, so red to blue passes through magenta, not green.
        Assert.True(lab.r > 0.7f && lab.b > 0.5f && lab.g < 0.01f, lab.ToString());
        Assert.True(lch.r > 0.5f && lch.b > 0.5f && lch.g < 0.01f, lch.ToString());
        // A pink (hue 342) and a red (hue 37), either side of hue 0, stay red between them.
        Color pinkRed = ColorLab.Lerp(new Color(0.8f, 0.1f, 0.6f), new Color(0.9f, 0.1f, 0.1f), 0.5f, ColorLab.LerpMode.Lch);
        Assert.True(pinkRed.r > 0.7f && pinkRed.g < 0.3f, pinkRed.ToString());
    }

    [Fact]
    public void LabAndLchConversionsRoundTrip()
    {
        Color orange = new Color(1f, 0.5f, 0.25f);
        LabColor lab = orange;
        LchColor lch = orange;
        Assert.InRange(lab.L, 0f, 100f);
        // Lch is the polar form of the same Lab point, so the lightness must match and the chroma
        // c must be the length of the (a, b) vector.
        Assert.Equal(lab.L, lch.L, 3);
        Assert.Equal(Mathf.Sqrt(lab.a * lab.a + lab.b * lab.b), lch.c, 3);
        // Converting back must give the starting orange within 0.002 per channel, in both spaces.
        Near(orange, (Color)lab);
        Near(orange, (Color)lch);
        LabColor white = Color.white;
        // Lab lightness runs up to 100, so white must sit at the top of the range.
        Assert.InRange(white.L, 99.5f, 100.5f);
    }
}
