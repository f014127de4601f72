using System;
using System.Collections.Generic;

/// <summary>
/// Class defines core class of WordNet IO operations and data access such as access to synsets, words and examples.
/// </summary>
[Serializable]
public class WordNet
{
    public Dictionary<string, SynSet> synset;
    public Dictionary<string, string[]> lemma;
    public Dictionary<string, string[]> lemmaRanked;
    public Dictionary<string, string[]> exception;
    public Dictionary<string, string> example;

    /// <summary>
    /// Call once after loading so every pointer resolves its target synset. An unknown target key
    /// throws.
    /// </summary>
    public void Initialize()
    {
        foreach (var element in synset)
        {
            element.Value.Initialize(this);
        }
    }
}
