/*
 * Shows a device frame over the screen and records a matching screen inset. Because of
 * ExecuteInEditMode, Update also runs in the editor. Update compares deviceSimulation with the
 * last applied mode and, on a change, hides every image and then shows the frame for the chosen
 * device. The safeArea vectors change only while playing. Awake destroys this object's GameObject
 * as soon as it wakes.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode()]
[PrefabAttribute("GameEngineDeviceSimulation")]
public class GameEngineDeviceSimulation : GameEngineSingleton<GameEngineDeviceSimulation>
{
	public enum DeviceSimulation
	{
		None,
		iPhoneX
	};

	public Image[] images;

	[Header("iPhoneX")]
	public Image imageDeviceIPhoneX;
	public Rect safeAreaIPhoneX;

	[HideInInspector]
	public Vector2 safeAreaTopLeft;
	[HideInInspector]
	public Vector2 safeAreaBottomRight;

	public DeviceSimulation deviceSimulation = DeviceSimulation.None;
	/// <summary>
	/// Last applied mode. Because it starts at None, a deviceSimulation of None causes no update,
	/// and the images keep whatever active state they had.
	/// </summary>
	DeviceSimulation currentDeviceSimulation = DeviceSimulation.None;

	public void Awake()
	{
		Object.Destroy(gameObject);
	}

	private void UpdateDeviceSimulation()
	{
		// Every listed image is hidden first, so at most the chosen device's frame is left
		// visible.
		foreach (Image image in images)
		{
			image.gameObject.SetActive(false);
		}

		switch(deviceSimulation)
		{
			case DeviceSimulation.None:
				{
					if (Application.isPlaying)
					{
						safeAreaTopLeft = Vector2.zero;
						safeAreaBottomRight = Vector2.zero;
					}
					break;
				}
			case DeviceSimulation.iPhoneX:
				{
					imageDeviceIPhoneX.gameObject.SetActive(true);
					if (Application.isPlaying)
					{
						safeAreaTopLeft = new Vector2(safeAreaIPhoneX.x, safeAreaIPhoneX.y);
						// Stores the Rect's width and height as they are, not its far corner.
						safeAreaBottomRight = new Vector2(safeAreaIPhoneX.width, safeAreaIPhoneX.height);
					}
					break;
				}
		}

		// Recording the applied mode stops Update from reapplying it every frame.
		currentDeviceSimulation = deviceSimulation;
	}

	public void Update()
	{
		if (currentDeviceSimulation != deviceSimulation)
		{
			UpdateDeviceSimulation();
		}
	}
}
