using System;

namespace VertPaint
{
    /// <summary>
    /// Event data holding whether previewing is on after a preview-state change.
    /// </summary>
    public class PreviewStateChangedEventArgs : EventArgs
    {
        public PreviewStateChangedEventArgs(bool nowPreviewing)
        {
            Previewing = nowPreviewing;
        }

        public bool Previewing { get; protected set; }
    }
}
