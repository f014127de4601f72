using System;

/// <summary>
/// Class defines sentance frame of speech to facilitate creation of syntactically correct sentences.
/// </summary>
[Serializable]
public class Example
{
    /// <summary>
    /// Filled from serialized data. Initialize leaves every field unchanged.
    /// </summary>
    public int wordNumber;
    public int templateNumber;

    public void Initialize()
    {
    }
}
