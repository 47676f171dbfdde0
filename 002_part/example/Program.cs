using System;
using UnityEngine;

// Lerps two colours in Lab, Lch and RGB mode and converts a colour to LabColor and LchColor and back.
public static class Program
{
    public static void Main()
    {
        Color red = new Color(1f, 0f, 0f);
        Color blue = new Color(0f, 0f, 1f);
        foreach (ColorLab.LerpMode mode in new[] { ColorLab.LerpMode.Lab, ColorLab.LerpMode.Lch, ColorLab.LerpMode.RGB })
        {
            Console.WriteLine(mode + " lerp red->blue at 0.5: " + ColorLab.Lerp(red, blue, 0.5f, mode));
        }

        Color orange = new Color(1f, 0.5f, 0.25f);
        LabColor lab = orange;
        LchColor lch = orange;
        Console.WriteLine("orange " + orange + " -> Lab (" + lab.L + ", " + lab.a + ", " + lab.b + ") -> " + (Color)lab);
        Console.WriteLine("orange " + orange + " -> Lch (" + lch.L + ", " + lch.c + ", " + lch.h + ") -> " + (Color)lch);
    }
}
