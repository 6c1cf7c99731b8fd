/*
 * Pairs each static car with a same-named copy under a parent whose name ends in NonStatic. The
 * copy's renderers and colliders are set up to match the original, and while a shake is active the
 * copy is shown rocking in place of the original's hidden renderers.
 */
using System.Collections.Generic;
using UnityEngine;

public class Car : MonoBehaviour
{
    private Vector3 orgRotation;

    private float timer;
    private float amplitude;

    private Transform nonStaticCopy;
    private MeshRenderer[] meshRenderers;
    private bool nonStaticCopyVisiblePrev;

    private void Awake()
    {
        // A copy disables its mesh colliders, hides collider-only parts and returns. It leaves
        // nonStaticCopy null, so its Update does nothing.
        if (transform.parent.name.EndsWith("NonStatic"))
        {
            MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer meshRenderer in meshRenderers)
            {
                MeshCollider meshCollider = meshRenderer.GetComponent<MeshCollider>();
                if (meshCollider != null)
                {
                    meshCollider.enabled = false;
                }
                if (meshRenderer.gameObject.name.StartsWith("carColliderOnly"))
                {
                    meshRenderer.enabled = false;
                }

            }
            return;
        }

        MeshRenderer[] orgMeshRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer meshRenderer in orgMeshRenderers)
        {
            if (meshRenderer.gameObject.name.StartsWith("carColliderOnly"))
            {
                meshRenderer.enabled = false;
            }
        }

        Car[] allCars = FindObjectsOfType<Car>();
        foreach (Car car in allCars)
        {
            if (car.name == this.name && car.transform.parent.name.EndsWith("NonStatic"))
            {
                this.nonStaticCopy = car.transform;
                // Renaming the copy stops any later car with the same name from matching it.
                car.transform.name += " - Clone";
            }
        }
        MeshRenderer[] nonStaticMeshRenderers = nonStaticCopy.GetComponentsInChildren<MeshRenderer>();

        this.orgRotation = transform.rotation.eulerAngles;
        this.nonStaticCopy.position = transform.position;
        this.nonStaticCopy.rotation = transform.rotation;

        this.meshRenderers = GetComponentsInChildren<MeshRenderer>();

        var actualRenderers = new List<MeshRenderer>();
        // Renderers are paired by index, so both hierarchies must list them in the same order and
        // number.
        for (int i = 0; i < nonStaticMeshRenderers.Length; i++)
        {
            if (!meshRenderers[i].gameObject.name.StartsWith("carColliderOnly") && !meshRenderers[i].gameObject.name.StartsWith("Wheels"))
            {
                actualRenderers.Add(meshRenderers[i]);
                // Copying lightmap data makes the copy lit the same as the baked original.
                nonStaticMeshRenderers[i].lightmapIndex = meshRenderers[i].lightmapIndex;
                nonStaticMeshRenderers[i].lightmapScaleOffset = meshRenderers[i].lightmapScaleOffset;
            }
            else
            {
                // Collider-only and wheel parts stay hidden on the copy and are left out of the
                // swap list.
                nonStaticMeshRenderers[i].enabled = false;
            }
        }

        this.meshRenderers = actualRenderers.ToArray();
        // Starting as true makes the first Update, with amplitude 0, hide the copy and show the
        // original.
        nonStaticCopyVisiblePrev = true;
    }

    private void Update()
    {
        if (nonStaticCopy == null)
            return;

        // The renderers are swapped only when visibility changes, not every frame.
        bool nonStaticCopyVisibleInCurrentFrame = amplitude > 0.1f;
        if (nonStaticCopyVisiblePrev != nonStaticCopyVisibleInCurrentFrame)
        {
            nonStaticCopyVisiblePrev = nonStaticCopyVisibleInCurrentFrame;
            foreach (MeshRenderer meshRenderer in meshRenderers)
            {
                meshRenderer.GetComponent<MeshRenderer>().enabled = !nonStaticCopyVisibleInCurrentFrame;
            }
            nonStaticCopy.gameObject.SetActive(nonStaticCopyVisibleInCurrentFrame);
        }

        if (nonStaticCopyVisibleInCurrentFrame)
        {
            // The copy rocks about its original pitch by up to amplitude degrees.
            nonStaticCopy.transform.rotation = Quaternion.Euler(orgRotation.x + Mathf.Sin(timer) * amplitude, orgRotation.y, orgRotation.z);
        }

        timer += Game.deltaTime * 8;
        // Decaying 5% per frame, an amplitude of 10 falls below 0.1 after about 90 frames, and the
        // original then reappears.
        amplitude *= .95f;
    }

    public void Shake()
    {
        // The phase resets only when the car is at rest, so a repeated shake does not jump
        // mid-swing.
        if (amplitude < 0.1f)
            timer = 0;
        amplitude = 10;
    }
}
