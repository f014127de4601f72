/*
 * Holds one synset's words, pointers, frames, gloss and examples, and resolves its part of speech
 * and pointers once WordNet.Initialize calls Initialize. Relation lookups such as Hypernym depend
 * on that pass having run, since pointer relations are set there.
 */
using System;
using UnityEngine;

/// <summary>
/// Core class of WordNet object representing synset being the basic structure in WordNet database.
/// </summary>
[Serializable]
public class SynSet
{
    public int offset;
    public string pos;
    public string[] word;
    public Pointer[] pointer;
    public Frame[] frame;
    public string gloss;
    public Example[] example;

    public POS PartOfSpeech { get; private set; }

    public void PrintRelations(Pointer synSetPointer)
    {
        // A target other than -1 is used directly as an index into the target's word array; -1
        // with a single word prints that word, otherwise every word is logged between braces as
        // separate entries.
        if (synSetPointer.target != -1)
        {
            Debug.Log(synSetPointer.SynSetRelation + " : " + synSetPointer.TargetSynSet.word[synSetPointer.target]);
        }
        else if (synSetPointer.target == -1 && synSetPointer.TargetSynSet.word.Length == 1)
        {
            Debug.Log(synSetPointer.SynSetRelation + " : " + synSetPointer.TargetSynSet.word[0]);
        }
        else
        {
            Debug.Log(synSetPointer.SynSetRelation + " : {");
            foreach (var word in synSetPointer.TargetSynSet.word)
            {
                Debug.Log(word);
            }
            Debug.Log("}");
        }
    }

    /// <summary>
    /// Returns the first pointer that is a hypernym or instance hypernym, in array order.
    /// </summary>
    public SynSet Hypernym()
    {
        foreach (Pointer synSetPointer in pointer)
        {
            if (synSetPointer.SynSetRelation == SynsetRelation.Hypernym ||
                synSetPointer.SynSetRelation == SynsetRelation.InstanceHypernym)
            {
                return synSetPointer.TargetSynSet;
            }
        }

        // Returning itself rather than null lets a caller walking up the hierarchy stop when the
        // result equals its input.
        return this;
    }

    public void Initialize(WordNet wordNet)
    {
        // Must precede the pointer loop, because each Pointer.Initialize reads PartOfSpeech to
        // decode its symbol.
        PartOfSpeech = GetPos();
        foreach (Pointer synSetPointer in pointer)
        {
            synSetPointer.Initialize(this, wordNet);
        }
    }

    private POS GetPos()
    {
        switch (pos)
        {
            case "n":
                return POS.Noun;
            case "v":
                return POS.Verb;
            case "a":
            // Satellite adjectives share the Adjective part of speech, so they use the adjective
            // symbol table in Pointer.
            case "s":
                return POS.Adjective;
            case "r":
                return POS.Adverb;
            default:
                return POS.None;
        }
    }
}
