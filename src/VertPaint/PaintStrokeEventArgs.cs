/*
 * Event data for a paint stroke: the brush raycast hit and the time it was painted, settable only
 * by subclasses.
 */
using System;
using UnityEngine;

namespace VertPaint
{
    public class PaintStrokeEventArgs : EventArgs
    {
        public PaintStrokeEventArgs(RaycastHit brushRaycastHit, DateTime paintTime)
        {
            BrushRaycastHit = brushRaycastHit;
            PaintTime = paintTime;
        }

        public RaycastHit BrushRaycastHit { get; protected set; }
        public DateTime PaintTime { get; protected set; }
    }
}
