using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Lexical queries over the WordNet database, which is loaded once, when the container creates
/// this shared instance.
/// </summary>
public class WordNetBehaviour
{
    private readonly WordNet _wordNet;

    public WordNetBehaviour()
    {
        _wordNet = JsonConvert.DeserializeObject<WordNet>(Resources.Load<TextAsset>("wordnet").text);
        _wordNet.Initialize();
    }

    /// <summary>
    /// A random lemma of that part of speech, without its "n." style prefix.
    /// </summary>
    public string GetRandomWord(POS pos)
    {
        var prefix = Prefix(pos);
        return _wordNet.lemma.Keys.Where(x => x.StartsWith(prefix)).ToList().GetRandom().Substring(prefix.Length);
    }

    /// <summary>
    /// Wu-Palmer similarity of the best pair of the two words' synsets: twice the depth of their
    /// least common synset over the sum of their depths, the root being at depth 1. A word with no
    /// synset gives 0 and null.
    /// </summary>
    public float Similarity(string word1, string word2, POS pos, out SynSet leastCommonSynSet)
    {
        leastCommonSynSet = null;
        var best = 0f;
        foreach (var chain1 in SynSets(word1, pos).Select(Chain))
        {
            foreach (var chain2 in SynSets(word2, pos).Select(Chain))
            {
                var common = chain1.FirstOrDefault(chain2.Contains);
                if (common == null) continue;
                // Chains run from the synset up to the root, so the common part is the LCS's depth.
                var similarity = 2f * (chain1.Count - chain1.IndexOf(common)) / (chain1.Count + chain2.Count);
                if (similarity <= best) continue;
                best = similarity;
                leastCommonSynSet = common;
            }
        }

        return best;
    }

    /// <summary>
    /// True when other is synSet itself or lies on its hypernym chain.
    /// </summary>
    public bool IsHyponymOf(SynSet synSet, SynSet other) => Chain(synSet).Contains(other);

    private IEnumerable<SynSet> SynSets(string word, POS pos) =>
        _wordNet.lemma.TryGetValue(Prefix(pos) + word, out var ids)
            ? ids.Select(x => _wordNet.synset[x])
            : Enumerable.Empty<SynSet>();

    /// <summary>
    /// The synset and its hypernyms up to the root, which is its own hypernym.
    /// </summary>
    private static List<SynSet> Chain(SynSet synSet)
    {
        var chain = new List<SynSet> { synSet };
        for (var next = synSet.Hypernym(); next != chain[chain.Count - 1]; next = next.Hypernym())
        {
            chain.Add(next);
        }

        return chain;
    }

    private static string Prefix(POS pos)
    {
        switch (pos)
        {
            case POS.Noun:
                return "n.";
            case POS.Verb:
                return "v.";
            case POS.Adjective:
                return "a.";
            case POS.Adverb:
                return "r.";
            default:
                return "";
        }
    }
}
