/*
 * Holds a color as CIE LCh, the polar form of Lab with chroma c and hue h in degrees, and converts
 * to and from Unity's Color by running the Lab formulas and the ab/ch conversion inline. Lerp
 * mixes the three components without any conversion.
 */
using UnityEngine;

//Color-space conversion wrapper between RGB and CIE LCh
public struct LchColor {
	/// <summary>
	/// h is in degrees, in (0, 360] when produced from a Color, and c is never negative on that
	/// path since it comes from a square root.
	/// </summary>
	public float L, c, h;

	public LchColor(float _L, float _c, float _h) {
		L = _L;
		c = _c;
		h = _h;
	}

	//	from RGB to Lab, straight on to lch
	public static implicit operator LchColor(Color c) {
		// Alpha is dropped here, so a round trip through LchColor gives alpha 1.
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

		float L = 116f * Y - 16f;
		float _a = 500f * (X - Y);
		float _b = 200f * (Y - Z);

		//Lab to lch
        float h = Mathf.Atan2(_b, _a);
		// Same mapping as ColorLab.ab_to_ch: radians in (-π, π] become degrees in (0, 360], so
		// a=0, b=-1 gives 270 and a hue on the positive a axis gives 360.
		if (h > 0) h = (h / Mathf.PI) * 180; 
		else h = 360 - (Mathf.Abs(h) / Mathf.PI) * 180; 

		float _c = Mathf.Sqrt(_a * _a + _b * _b);
		
		return new LchColor(L, _c, h);
	}

	//	from Lch to RGB through ab and XYZ
	public static explicit operator Color(LchColor lch) {
		//lch to ab
		float a = Mathf.Cos(Mathf.Deg2Rad * lch.h) * lch.c;
		// Cosine and sine repeat every 360 degrees, so hues outside 0..360 convert the same as
		// their wrapped values.
		float b = Mathf.Sin(Mathf.Deg2Rad * lch.h) * lch.c;
		
		//ab to XYZ
		float X, Y, Z;
		Y = (lch.L + 16f) / 116f;
		X = (a / 500f) + Y;
		Z = Y - (b / 200f);

		X = ((X * X * X) > 0.008856f) ? (X * X * X) : (X - 0.1379f) / 7.787f;
		Y = ((Y * Y * Y) > 0.008856f) ? (Y * Y * Y) : (Y - 0.1379f) / 7.787f;
		Z = ((Z * Z * Z) > 0.008856f) ? (Z * Z * Z) : (Z - 0.1379f) / 7.787f;

		X = X * 0.95047f;       //ref_X = 95.047   Observer= 2°, Illuminant= D65
		Z = Z * 1.08883f;       //ref_Z = 108.883

		//General XYZ to RGB transformation
		float R = (X * 3.2406f + Y * -1.5372f + Z * -0.4986f);
		float G = (X * -0.9689f + Y * 1.8758f + Z * 0.0415f);
		float B = (X * 0.0557f + Y * -0.2040f + Z * 1.0570f);

		// No clamp follows, so out-of-gamut LCh values give channels below 0 or above 1, and the
		// three-argument constructor sets alpha to 1.
		R = (R > 0.0031308f) ? (1.055f * Mathf.Pow(R, 0.4166f)) - 0.055f : 12.92f * R;
		G = (G > 0.0031308f) ? (1.055f * Mathf.Pow(G, 0.4166f)) - 0.055f : 12.92f * G;
		B = (B > 0.0031308f) ? (1.055f * Mathf.Pow(B, 0.4166f)) - 0.055f : 12.92f * B;

		return new Color(R, G, B);
	}

	//	Lerp two LCh colors
	public static LchColor Lerp(LchColor lch1, LchColor lch2, float factor) {
		LchColor lch;
		// All three components are mixed linearly and factor is not clamped.
		lch.L = (1 - factor) * lch1.L + lch2.L * factor;
		lch.c = (1 - factor) * lch1.c + lch2.c * factor;
		lch.h = (1 - factor) * lch1.h + lch2.h * factor;
		return lch;
	}
}
