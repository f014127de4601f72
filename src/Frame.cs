using System;

/// <summary>
/// Class defines verb frame or verb template to facilitate creation of syntactically correct sentences
/// </summary>
[Serializable]
public class Frame
{
    /// <summary>
    /// Filled from serialized data. Initialize leaves every field unchanged.
    /// </summary>
    public int wordNumber;
    public int frameNumber;

    public void Initialize()
    {
    }
}
