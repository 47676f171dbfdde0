/*
 * Holds a color as CIE Lab components and converts to and from Unity's Color with the same
 * formulas ColorLab uses in its private converters. Lerp mixes in Lab, so callers can convert
 * endpoints once, mix, then cast back.
 */
using UnityEngine;

//Color-space conversion wrapper between RGB and CIE Lab
public struct LabColor {
	/// <summary>
	/// Lightness L and the opponent axes a and b; no range is enforced on any of them.
	/// </summary>
	public float L, a, b;

	public LabColor(float _L, float _a, float _b) {
		L = _L;
		a = _a;
		b = _b;
	}

	//	from RGB to Lab
	public static implicit operator LabColor(Color c) {
		// Alpha is dropped here, so converting to Lab and back yields alpha 1.
		float R, G, B;
		R = c.r; G = c.g; B = c.b;

		//http://en.wikipedia.org/wiki/SRGB#Specification_of_the_transformation
		float r, g, b;
		r = (R > 0.04045f) ? Mathf.Pow((R + 0.055f) / 1.055f, 2.4f) : R / 12.92f;
		g = (G > 0.04045f) ? Mathf.Pow((G + 0.055f) / 1.055f, 2.4f) : G / 12.92f;
		b = (B > 0.04045f) ? Mathf.Pow((B + 0.055f) / 1.055f, 2.4f) : B / 12.92f;

		//http://en.wikipedia.org/wiki/CIE_1931_color_space#Construction_of_the_CIE_XYZ_color_space_from_the_Wright.E2.80.93Guild_data
		float X = (r * 41.24f + g * 35.76f + b * 18.05f) / 95.047f;
		float Y = (r * 21.26f + g * 71.52f + b * 7.22f) / 100f;
		float Z = (r * 1.93f + g * 11.92f + b * 95.05f) / 108.883f;

		X = (X > 0.008856f) ? Mathf.Pow(X, 1f / 3f) : (7.787f * X) + 0.1379f;
		Y = (Y > 0.008856f) ? Mathf.Pow(Y, 1f / 3f) : (7.787f * Y) + 0.1379f;
		Z = (Z > 0.008856f) ? Mathf.Pow(Z, 1f / 3f) : (7.787f * Z) + 0.1379f;

		return new LabColor(116f * Y - 16f,
							500f * (X - Y),
							200f * (Y - Z));
	}

	//	from Lab to RGB
	public static explicit operator Color(LabColor lab) {
		// Unlike ColorLab's Lab_to_RGB, the result is not clamped, so Lab values outside the sRGB
		// gamut give channels below 0 or above 1.
		float X, Y, Z;
		Y = (lab.L + 16f) / 116f;
		X = (lab.a / 500f) + Y;
		Z = Y - (lab.b / 200f);

		X = ((X * X * X) > 0.008856f) ? (X * X * X) : (X - 0.1379f) / 7.787f;
		Y = ((Y * Y * Y) > 0.008856f) ? (Y * Y * Y) : (Y - 0.1379f) / 7.787f;
		Z = ((Z * Z * Z) > 0.008856f) ? (Z * Z * Z) : (Z - 0.1379f) / 7.787f;

		X = X * 0.95047f;       //ref_X = 95.047   Observer= 2°, Illuminant= D65
		Z = Z * 1.08883f;       //ref_Z = 108.883

		//http://en.wikipedia.org/wiki/SRGB#Specification_of_the_transformation
		float R = (X * 3.2406f + Y * -1.5372f + Z * -0.4986f);
		float G = (X * -0.9689f + Y * 1.8758f + Z * 0.0415f);
		float B = (X * 0.0557f + Y * -0.2040f + Z * 1.0570f);

		R = (R > 0.0031308f) ? (1.055f * Mathf.Pow(R, 0.4166f)) - 0.055f : 12.92f * R;
		G = (G > 0.0031308f) ? (1.055f * Mathf.Pow(G, 0.4166f)) - 0.055f : 12.92f * G;
		B = (B > 0.0031308f) ? (1.055f * Mathf.Pow(B, 0.4166f)) - 0.055f : 12.92f * B;

		// The three-argument Color constructor sets alpha to 1.
		return new Color(R, G, B);
	}

	//	Lerp two Lab colors
	public static LabColor Lerp(LabColor lab1, LabColor lab2, float factor) {
		LabColor lab;
		// Each component is mixed linearly and factor is not clamped, so 1.5 extrapolates past
		// lab2.
		lab.L = (1 - factor) * lab1.L + lab2.L * factor;
		lab.a = (1 - factor) * lab1.a + lab2.a * factor;
		lab.b = (1 - factor) * lab1.b + lab2.b * factor;
		return lab;
	}
}
