/*
 * When Space is pressed, renders the attached camera into a 256x256 texture and turns each pure
 * black pixel transparent. It then writes the result as a PNG into the application data folder. A
 * Camera on the same GameObject is required.
 */
using UnityEngine;

public class RenderTextureSave : MonoBehaviour
{
	private void Start()
	{

	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			MakeSquarePngFromOurVirtualThingy();
		}
	}

	public void MakeSquarePngFromOurVirtualThingy()
	{
		int resWidth = 256;
		// The aspect is forced to 1 so the square target is not stretched, and it stays 1
		// afterwards.
		GetComponent<Camera>().aspect = 1;
		RenderTexture rt = new RenderTexture(resWidth, resWidth, 24);
		GetComponent<Camera>().targetTexture = rt;
		GetComponent<Camera>().Render();
		// ReadPixels reads from the active render texture, so it is set just before the read and
		// cleared right after.
		RenderTexture.active = rt;
		Texture2D screenShot = new Texture2D(resWidth, resWidth, TextureFormat.RGBA32, false);
		screenShot.ReadPixels(new Rect(0, 0, resWidth, resWidth), 0, 0);
		RenderTexture.active = null;
		GetComponent<Camera>().targetTexture = null;
		Destroy(rt);

		Color[] pixels = screenShot.GetPixels(0, 0, screenShot.width, screenShot.height,0);
		for(int i = 0; i < pixels.Length; i++)
		{
			// Only exact zero RGB becomes transparent, so near-black pixels keep their colour.
			if(pixels[i].r == 0 && pixels[i].g == 0 && pixels[i].b == 0)
			{
				pixels[i] = new Color(1, 1, 1, 0);
			}
		}

		screenShot.SetPixels(0, 0, screenShot.width, screenShot.height, pixels,0);
		screenShot.Apply();

		byte[] bytes = screenShot.EncodeToPNG();
		System.IO.File.WriteAllBytes(OurTempSquareImageLocation(), bytes);
		Destroy(screenShot);
	}

	private string OurTempSquareImageLocation()
	{
		// Every capture overwrites the same file.
		return Application.dataPath + "/p.png";
	}
}
