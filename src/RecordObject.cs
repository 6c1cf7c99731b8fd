using UnityEngine;

/// <summary>
/// One recorded transform: its state per frame in a ring of frames, and the state saved before a
/// playback so the live scene can be put back afterwards. Positions, rotations and scales are
/// local, so recorded children follow their recorded parents.
/// </summary>
public class RecordObject
{
	[System.Flags]
	public enum RecordFlags
	{
		RecordVisible = 1,
		RecordPosition = 2,
		RecordRotation = 4,
		RecordScale = 8,
		Record2DRotation = 16,		// heading around the up axis only
		RecordDefaults = RecordPosition | RecordRotation
	}

	public Transform target;
	public RecordFlags flags;

	private Renderer targetRenderer;
	private Vector3[] positions;
	private Quaternion[] rotations;
	private Vector3[] scales;
	private float[] headings;
	private bool[] visible;

	private Vector3 savedPosition;
	private Quaternion savedRotation;
	private Vector3 savedScale;
	private bool savedVisible;

	public RecordObject(Transform target, RecordFlags flags, int frames)
	{
		this.target = target;
		this.flags = flags;
		targetRenderer = target.GetComponent<Renderer>();

		if (Has(RecordFlags.RecordPosition)) positions = new Vector3[frames];
		if (Has(RecordFlags.RecordRotation)) rotations = new Quaternion[frames];
		if (Has(RecordFlags.RecordScale)) scales = new Vector3[frames];
		if (Has(RecordFlags.Record2DRotation)) headings = new float[frames];
		if (Has(RecordFlags.RecordVisible)) visible = new bool[frames];
	}

	public bool Has(RecordFlags flag)
	{
		return (flags & flag) != 0;
	}

	bool IsVisible()
	{
		return targetRenderer != null ? targetRenderer.enabled : target.gameObject.activeSelf;
	}

	void SetVisible(bool show)
	{
		if (targetRenderer != null)
		{
			targetRenderer.enabled = show;
		}
		else
		{
			target.gameObject.SetActive(show);
		}
	}

	public void Record(int frame)
	{
		if (target == null)
		{
			return;
		}

		if (positions != null) positions[frame] = target.localPosition;
		if (rotations != null) rotations[frame] = target.localRotation;
		if (scales != null) scales[frame] = target.localScale;
		if (headings != null) headings[frame] = target.rotation.eulerAngles.y;
		if (visible != null) visible[frame] = IsVisible();
	}

	public void Save()
	{
		if (target == null)
		{
			return;
		}

		savedPosition = target.localPosition;
		savedRotation = target.localRotation;
		savedScale = target.localScale;
		savedVisible = IsVisible();
	}

	public void Restore()
	{
		if (target == null)
		{
			return;
		}

		target.localPosition = savedPosition;
		target.localRotation = savedRotation;
		target.localScale = savedScale;
		if (visible != null) SetVisible(savedVisible);
	}
}
