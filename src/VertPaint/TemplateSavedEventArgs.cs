using System;

namespace VertPaint
{
    /// <summary>
    /// Event data for a saved template, with the save time, file path and autosave flag, all fixed
    /// once constructed.
    /// </summary>
    public class TemplateSavedEventArgs : EventArgs
    {
        public TemplateSavedEventArgs(DateTime saveTime, string filePath, bool autosave)
        {
            SaveTime = saveTime;
            FilePath = filePath;
            Autosave = autosave;
        }

        public DateTime SaveTime { get; private set; }
        public string FilePath { get; private set; }
        public bool Autosave { get; private set; }
    }
}
