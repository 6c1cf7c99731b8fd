/*
 * On-screen debug panel with a smoothed FPS counter that toggles a settings area. From there
 * quality level, antialiasing, fog, the listed lens flares and lights, light shadows and the main
 * camera's far clip plane are changed at runtime. Layout sizes come from the screen size read once
 * in Start.
 */
using UnityEngine;

public class GameEngineRuntimeDebug : MonoBehaviour
{
	private float deltaTime;
	private Rect screenRect;
	private GUIStyle style;

	private string[] qualityLabels = new string[] { "Low", "Medium", "High" };
	private string[] antialiasingLabels = new string[] { "Off", "2x", "4x", "8x" };
	private string[] shadowLabels = new string[] { "Off", "Hard", "Soft" };

	public LensFlare[] lensFlares;
	public Light[] lights;

	private bool showMenu = false;
	private Rect rectFPS;

	private float fontSize;

	private void Start()
	{
		int w = Screen.width, h = Screen.height;

		// Integer division: a 1080-pixel-high screen gives 27, and multiples of it place the FPS
		// toggle and the settings area below the top edge.
		fontSize = h/40;

		screenRect = new Rect(20, fontSize * 4f, w / 3, h / 3);
		rectFPS = new Rect(20, fontSize * 2f, w / 3, fontSize);

		style = new GUIStyle();
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = (int)fontSize;
		style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}

	private void OnGUI()
	{
		// deltaTime starts at 0, making fps infinite on the first frames; the cap holds it to 99.
		float fps = 1.0f / deltaTime;
		if (fps > 99)
		{
			fps = 99;
		}

		string text = "FPS: " + (int)fps;

		showMenu = GUI.Toggle(rectFPS, showMenu, text);

		if (!showMenu)
		{
			return;
		}
		GUILayout.BeginArea(screenRect);
		GUILayout.BeginVertical();

		GUILayout.BeginHorizontal();
		GUILayout.Label("Quality:");
		// The toolbar has three buttons, so only quality levels 0 to 2 can be chosen here.
		int qualitytarget = GUILayout.Toolbar(QualitySettings.GetQualityLevel(), qualityLabels);
		if (qualitytarget != QualitySettings.GetQualityLevel())
		{
			QualitySettings.SetQualityLevel(qualitytarget);
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("Antialiasing:");
		int aatarget;
		// Maps the sample count to a toolbar index and back: 4 samples gives index 2, which maps
		// back to 4; unlisted counts show as Off.
		switch (QualitySettings.antiAliasing)
		{
			case 0:
				aatarget = 0;
				break;
			case 2:
				aatarget = 1;
				break;
			case 4:
				aatarget = 2;
				break;
			case 8:
				aatarget = 3;
				break;
			default:
				aatarget = 0;
				break;
		}
		aatarget = GUILayout.Toolbar(aatarget, antialiasingLabels);
		switch (aatarget)
		{
			case 0:
				aatarget = 0;
				break;
			case 1:
				aatarget = 2;
				break;
			case 2:
				aatarget = 4;
				break;
			case 3:
				aatarget = 8;
				break;
		}
		if (aatarget != QualitySettings.antiAliasing)
		{
			QualitySettings.antiAliasing = aatarget;
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		RenderSettings.fog = GUILayout.Toggle(RenderSettings.fog, "Fog");
		GUILayout.EndHorizontal();

		if (lensFlares != null && lensFlares.Length > 0)
		{
			foreach (LensFlare flare in lensFlares)
			{
				GUILayout.BeginHorizontal();
				flare.enabled = GUILayout.Toggle(flare.enabled, "Lensflare");
				GUILayout.EndHorizontal();
			}
		}

		if (lights != null && lights.Length > 0)
		{
			foreach (Light light in lights)
			{
				GUILayout.BeginHorizontal();
				light.enabled = GUILayout.Toggle(light.enabled, "Light");
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				GUILayout.Label("Lightshadow:");
				// LightShadows None, Hard and Soft are 0, 1 and 2, matching shadowLabels.
				light.shadows = (LightShadows)GUILayout.Toolbar((int)light.shadows, shadowLabels);
				GUILayout.EndHorizontal();
			}
		}

		GUILayout.BeginHorizontal();
		GUILayout.Label("farClipPlane:");
		Camera.main.farClipPlane = GUILayout.HorizontalSlider(Camera.main.farClipPlane, 0.01f, 250f);
		GUILayout.EndHorizontal();

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	private void Update()
	{
		// Moving average taking 10% of each new frame time: from 0.020 s a 0.030 s frame gives
		// 0.021 s, which steadies the FPS readout.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}
}
